/*
 * On Awake, switches the canvas scaler to width matching when GlobleData.isMatchWith is true.
 */
using UnityEngine;
using UnityEngine.UI;


public class CanvasMatch : MonoBehaviour
{

	void Awake () 
	{
		CanvasScaler cs = this.GetComponent<CanvasScaler>();
		if(GlobleData.Instance().isMatchWith == true)
		{
			cs.matchWidthOrHeight = 0;

		}

	}

}
