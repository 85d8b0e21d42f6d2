/*
 * Wraps the Unity Ads API: Start initializes it when the platform supports ads, and the show
 * methods report success or failure through one caller-supplied Action<bool>. The callback is kept
 * in showResult. It is called at once when ads are not initialized or not ready, or later from
 * HandleShowResult. A second show request made before the first finishes replaces the earlier
 * callback.
 */
using UnityEngine;
using System;

public class UnityAdsHelper : MonoBehaviour
{
    //游戏id，android和ios的id不一样
    private string gameId = "YOUR_UNITY_ADS_GAME_ID";
    [HideInInspector]
    public string placementId = "rewardedVideo"; //视频广告id

    private Action<bool> showResult;

	void Start()
	{
		//检查平台是否支持广告
		if (UnityEngine.Advertisements.Advertisement.isSupported)
		{
			//初始化
			UnityEngine.Advertisements.Advertisement.Initialize(gameId);
        }
		else
		{
			Debug.Log("广告不支持！！");

        }
	}

    //显示广告 
    public void ShowAd(Action<bool> resultAction)
    {
        // Stored before any check, so every exit path, including the early failures, reports
        // through it.
        showResult = resultAction;

        //等待广告系统启动
        if (!UnityEngine.Advertisements.Advertisement.isInitialized)
        {
            Debug.Log("初始化未完成～～～");
            showResult(false);
            return;
        }

        UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions();
        //跳过才叫失败
        options.resultCallback = HandleShowResult;

        //播放广告
        if (UnityEngine.Advertisements.Advertisement.IsReady())
        {
            // The default placement is shown without options, so no result callback runs and
            // success is reported as soon as Show is called, whether or not the ad is watched.
            UnityEngine.Advertisements.Advertisement.Show();
            showResult(true);

        }
        else if (UnityEngine.Advertisements.Advertisement.IsReady(placementId))//带ID的广告
        {
            UnityEngine.Advertisements.Advertisement.Show(placementId, options);
        }
        else
        {
            Debug.Log("广告还没准备好～～");
            showResult(false);
        }
    }

    //视频广告是否准备好
    public bool IsReadyRewardedVideo()
    {
        if (!UnityEngine.Advertisements.Advertisement.isInitialized)
        {
            return false;
        }

        // Returns false until initialization finishes.
        return UnityEngine.Advertisements.Advertisement.IsReady(placementId);
    }

    public void ShowRewardedVideo(Action<bool> resultAction)
    {
        showResult = resultAction;

        //等待广告系统启动
        if (!UnityEngine.Advertisements.Advertisement.isInitialized)
        {
            Debug.Log("初始化未完成～～～");
            showResult(false);
            return;
        }

        UnityEngine.Advertisements.ShowOptions options = new UnityEngine.Advertisements.ShowOptions();
        //跳过才叫失败
        options.resultCallback = HandleShowResult;


        // Unlike ShowAd, only the rewarded placement is tried, so the outcome comes either from
        // HandleShowResult or from an immediate false.
        if (UnityEngine.Advertisements.Advertisement.IsReady(placementId))
        {
            UnityEngine.Advertisements.Advertisement.Show(placementId, options);
        }
        else
        {
            Debug.Log("广告还没准备好～～");
            showResult(false);
        }
    }

    //广告播放完成后做什么
    private void HandleShowResult(UnityEngine.Advertisements.ShowResult result)
    {
        //跳过才叫失败
        if (result == UnityEngine.Advertisements.ShowResult.Finished)
		{
			Debug.Log("广告播放完成～给予奖励");
            showResult(true);
        }
		else if (result == UnityEngine.Advertisements.ShowResult.Skipped)
		{
			Debug.LogWarning("广告被跳过～～～");
            showResult(false);
        }
		else if (result == UnityEngine.Advertisements.ShowResult.Failed)
		{
			Debug.LogError("广告播放失败～～");
            showResult(false);
        }
	}


}
