/*
 * Stores the guide preference from a toggle: 1 when checked, otherwise 0.
 */
using UnityEngine;

public class CanvasGuid : MonoBehaviour {

	public void OnClickNoTip(bool _noTip)
	{
		if(_noTip)
		{
			GlobleData.Instance().SavaIsNeedGuid(1);
		}
		else
		{
			GlobleData.Instance().SavaIsNeedGuid(0);
		}
	}
}
