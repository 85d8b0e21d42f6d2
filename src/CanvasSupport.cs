/*
 * Handles the support/purchase panel. OnClickBuy shows a loading tip, calls GlobleData.BuySupport,
 * and maps the callback's result string to an icon and a language panel, or to a failure panel.
 * Each result hides the loader, shows tipObj, and hides it again after one second through
 * HideLoadTip.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class CanvasSupport : MonoBehaviour
{
    public GameObject tipObj;
    public Sprite[] tipIcons;
    public Image tipIcon_cn;
    public Image tipIcon_en;
    public GameObject tipObj_cn;
    public GameObject tipObj_en;
    public GameObject tip_fail;

    public GameObject tipLoad;

    /// <summary>
    /// Results "1" to "4" pick tipIcons[0] to [3] for both language icons, show the matching
    /// language panel and remove ads. Any other string, including null or empty, shows tip_fail and
    /// hides both language panels. tipIcons needs at least four sprites.
    /// </summary>
    public void OnClickBuy(int _id)
    {
        Debug.Log("buyid:"+_id);

        tipLoad.SetActive(true);
        GlobleData.Instance().BuySupport(_id, (_result)=> {
            if (_result == "1")
            {
                tipIcon_cn.sprite = tipIcons[0];
                tipIcon_en.sprite = tipIcons[0];

                ShowTipLanguageObj();
                GlobleData.Instance().RemoveAdsBySupport();
            }
            else if (_result == "2")
            {
                tipIcon_cn.sprite = tipIcons[1];
                tipIcon_en.sprite = tipIcons[1];

                ShowTipLanguageObj();
                GlobleData.Instance().RemoveAdsBySupport();
            }
            else if (_result == "3")
            {
                tipIcon_cn.sprite = tipIcons[2];
                tipIcon_en.sprite = tipIcons[2];

                ShowTipLanguageObj();
                GlobleData.Instance().RemoveAdsBySupport();
            }
            else if (_result == "4")
            {
                tipIcon_cn.sprite = tipIcons[3];
                tipIcon_en.sprite = tipIcons[3];

                ShowTipLanguageObj();
                GlobleData.Instance().RemoveAdsBySupport();
            }
            else
            {
                tip_fail.SetActive(true);
                tipObj_cn.SetActive(false);
                tipObj_en.SetActive(false);
            }
            tipLoad.SetActive(false);
            tipObj.SetActive(true);
            StartCoroutine("HideLoadTip");
        });
    }

    /// <summary>
    /// Exactly one of the two language panels ends up active, chosen by isChinese.
    /// </summary>
    void ShowTipLanguageObj()
    {
        if(GlobleData.Instance().isChinese)
        {
            tipObj_cn.SetActive(true);
            tipObj_en.SetActive(false);
        }
        else
        {
            tipObj_cn.SetActive(false);
            tipObj_en.SetActive(true);
        }
    }

    /// <summary>
    /// Started by name once per purchase result. It hides the whole tip container after one second.
    /// </summary>
    IEnumerator HideLoadTip()
    {
        yield return new WaitForSeconds(1);
        tipObj.SetActive(false);
    }

    public void ShowSelf()
    {
        gameObject.SetActive(true);
    }

    public void HideSelf()
    {
        gameObject.SetActive(false);
    }
}
