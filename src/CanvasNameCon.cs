/*
 * Handles the name and avatar dialog. ShowSelf loads the stored avatar and highlights it. The save
 * button unlocks only when the name is non-empty and privacy consent is given. OnClickOk stores
 * the choice and fires one of two events before hiding the dialog.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.Purchasing;

public class CanvasNameCon : MonoBehaviour
{
	public UnityEvent eidtNameFinish;
	public UnityEvent editRenameFinish;

	public InputField inputName;
	public Text inputText;
	public Button btnSave;

	private int curAvatarID;

	public GameObject[] avatarSelectObj;

	private bool isVedio;
	private bool isAgreePrivacy;

	public void OnClickAvatar(int _id)
	{
		// Avatar IDs are 1-based, so ID 3 maps to avatarSelectObj[2]; curAvatarID must already
		// hold a valid ID, which ShowSelf sets.
		this.avatarSelectObj[curAvatarID - 1].SetActive(false);
		this.curAvatarID = _id;
		this.avatarSelectObj[curAvatarID - 1].SetActive(true);
	}

    
	public void OnClickOk()
	{
		if(inputName.text.Length > 0)
		{
			GlobleData.Instance().SavaNameAndAvatar(inputName.text, curAvatarID);

			// In this mode the name is also submitted, and editRenameFinish fires at once without
			// waiting for the submit result, which is only logged.
			if(isVedio)
			{
				Debug.Log("开始提交名字～");
                GlobleData.Instance().SumbitNameAvatar((bool _result) =>
				{
					if(_result)
					{
						Debug.Log("名字提交成功～～～～");
					}
				});
				editRenameFinish.Invoke();

			}
			else
			{
				eidtNameFinish.Invoke();

			}
			this.HideSelf();
		}
		else
		{
			Debug.Log("名字不能为空～");
		}
	}

	public void ShowSelf(bool _isVedio = false)
	{
		this.isVedio = _isVedio;

		this.curAvatarID = GlobleData.Instance().avatarID;
		for (int i = 0; i < this.avatarSelectObj.Length; ++i)
		{
			if(i + 1 == this.curAvatarID)
			{
				this.avatarSelectObj[i].SetActive(true);
			}
			else
			{
				this.avatarSelectObj[i].SetActive(false);
			}
		}
		// Starts disabled until CheckBtnSaveState sees both conditions met.
		this.btnSave.interactable = false;
		this.gameObject.SetActive(true);
	}

	public void HideSelf()
	{
		this.gameObject.SetActive(false);
	}

	public void InputOnValueChange(string _str)
	{
		CheckBtnSaveState();
	}

	private void CheckBtnSaveState()
	{
		if(inputName.text.Length  > 0 && isAgreePrivacy)
		{
			this.btnSave.interactable = true;
		}
		else
		{
			this.btnSave.interactable = false;
		}
	}

	public void OnClickAgreePrivacy(bool _isAgree)
	{
		this.isAgreePrivacy = _isAgree;
		CheckBtnSaveState();

	}

	public void OnClickPrivacyUrl()
	{
		GlobleData.Instance().OpenPrivacyPolicyURL();
	}
}
