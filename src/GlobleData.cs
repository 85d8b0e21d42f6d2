/*
 * Holds process-wide player state in one lazily created instance: profile, scores, level, ad
 * counters, sound setting and a screen-fit scale, kept in PlayerPrefs under the key constants. The
 * first Instance call loads everything and creates a GameObject kept across scene loads, carrying
 * ServerData and IAPCustom. Leaderboard, submission and purchase methods forward to those
 * components. UpdateScore copies a new best into m_sumbitScore, which SumbitScore then sends.
 */
using UnityEngine;
using System;

public class GlobleData
{
    public const string key_score = "score";
    public const string key_username = "name";
    public const string key_avatarID = "avatar";
    public const string key_adsCount = "adsCount";

    public const string key_adsTodayNum = "adsTodayNum";
    public const string key_adsTotal = "adsTotal";

    public const string key_music = "musciOpen";

    public const string key_Day = "Day";
    public const string key_showEvaluteNum = "showEvaluteNum";

    public const string key_formerRank = "formerRank";
    public const string key_formerAvatar = "formerAvatar";
    public const string key_formerScore = "formerScore";
    public const string key_formerName = "formerName";

    public const string key_isGuid = "isGuid";

    public string game_channel = "AppStore";

    //玩家名称
    public string userName;
    //玩家头像ID
    public int avatarID = 0;
    //排行榜类型
    public const string rankType = "rank1";

    public string rankData;
    //当前单机游戏分数

    public MemoryInt m_nScore = new MemoryInt();
    public MemoryInt m_nCombo = new MemoryInt();
    //为了防止上传分数时加上新游戏分数，直接加上历史分数，增加一个变量存储需要上传的分数
    public MemoryInt m_sumbitScore = new MemoryInt(0);

    public int historyScore = 0;

    //当前游戏到达第几级上
    public int m_nLevel = 0;
    //历史最高级
    public int m_nLevelMax = 1000;

    //是否已经提交了分数
    public bool isSumbit = false;
    /// <summary>
    /// Set false in InitData; this class changes it nowhere else.
    /// </summary>
    public bool isSumbiting = false;

    //本局游戏是否成功
    public bool m_bIsPassGame = false;

    private static GlobleData singleInstance;

    private ServerData serverData;

    //广告
    public int adsCount = 0;
    public int adsTodayNum = 0;
    public int adsTotal = 0;

    public bool isMusic;
    IAPCustom iapCustom;

    public bool isMatchWith = false;
    public float matchScle;

    public RoleRankInfo formerInfo;

    /// <summary>
    /// 0 means the guide is still needed; SavaIsNeedGuid stores any other value.
    /// </summary>
    int isGuid = 0;

    public bool isChinese = false;

    public static GlobleData Instance()
    {
        if (singleInstance == null)
        {
            // InitData creates a DontDestroyOnLoad object that hosts ServerData and IAPCustom.
            // Destory destroys it, so Instance after Destory creates a new one in its place.
            singleInstance = new GlobleData();
            singleInstance.InitData();
        }
        return singleInstance;
    }
    public void Destory()
    {
        // Needs serverData, so Destory only works on an instance created through Instance.
        GameObject.Destroy(serverData.gameObject);
        singleInstance = null;
    }

    void InitData()
    {
        isSumbiting = false;
        isSumbit = false;

        GameObject gobj = new GameObject("GlobalObj");
        serverData = gobj.AddComponent<ServerData>();
        iapCustom = gobj.AddComponent<IAPCustom>();
        GameObject.DontDestroyOnLoad(gobj);

        isGuid = PlayerPrefs.GetInt(key_isGuid, 0);

        GetFormerDataForLocal();
        userName = PlayerPrefs.GetString(key_username, string.Empty);
        avatarID = PlayerPrefs.GetInt(key_avatarID, 1);
        historyScore = PlayerPrefs.GetInt(key_score, 0);
        adsCount = PlayerPrefs.GetInt(key_adsCount, 0);
        int musicInt = PlayerPrefs.GetInt(key_music, 1);
        isMusic = musicInt == 1;
        // Defaults are 10 ads a day and 50 in total.
        adsTodayNum = PlayerPrefs.GetInt(key_adsTodayNum, 10);
        adsTotal = PlayerPrefs.GetInt(key_adsTotal, 50);

        // Height over width minus 0.1. A 1080 by 2340 screen gives 2.1667 - 0.1 = 2.0667, above
        // 1.775, so matchScle = 1.775 / 2.0667 ≈ 0.859; 1080 by 1920 gives 1.678 and no scaling.
        float newScle = (Screen.height * 1.0f) / Screen.width - 0.1f;
        float totalScle = 1.775f;

        isMatchWith = false;
        if (newScle > totalScle)
        {
            isMatchWith = true;
            matchScle = totalScle / newScle;
        }

        //设置是否显示国服界面
        if (Application.systemLanguage == SystemLanguage.Chinese)
        {
            isChinese = true;
        }
        if (Application.systemLanguage == SystemLanguage.ChineseSimplified)
        {
            isChinese = true;
        }
        if (Application.systemLanguage == SystemLanguage.ChineseTraditional)
        {
            isChinese = true;
        }
    }

    public bool isNeedGuid()
    {
        return isGuid == 0 ? true : false;
    }

    public void SavaIsNeedGuid(int _num)
    {
        isGuid = _num;
        PlayerPrefs.SetInt(key_isGuid, isGuid);
    }

    //获取是否展示昨天排行数据
    public bool IsShowFormer()
    {
        // A stored rank of 0 (the default) means there is no earlier ranking to show.
        if (formerInfo.rank > 0)
        {
            return true;
        }
        return false;
    }

    public void UpdateFormerInfo(RoleRankInfo _info)
    {
        formerInfo = _info;
        SaveFormerData();
    }

    //本地获取
    void GetFormerDataForLocal()
    {
        formerInfo = new RoleRankInfo();
        formerInfo.rank = PlayerPrefs.GetInt(key_formerRank, 0);
        formerInfo.avatar = PlayerPrefs.GetString(key_formerAvatar, "1");
        formerInfo.score = PlayerPrefs.GetString(key_formerScore, "0");
        formerInfo.name = PlayerPrefs.GetString(key_formerName, "--");
    }

    void SaveFormerData()
    {
        PlayerPrefs.SetInt(key_formerRank, formerInfo.rank);
        PlayerPrefs.SetString(key_formerAvatar, formerInfo.avatar);
        PlayerPrefs.SetString(key_formerScore, formerInfo.score);
        PlayerPrefs.SetString(key_formerName, formerInfo.name);
    }

    //是否展示评价
    public bool IsShowEvalute()
    {
        // The flag is written before the check, so this returns true only on the first call ever.
        int showEvaluteNum = PlayerPrefs.GetInt(key_showEvaluteNum, 0);
        PlayerPrefs.SetInt(key_showEvaluteNum, 1);
        if(showEvaluteNum<1)
        {
            return true;
        }
        return false;
    }
    public void SavaNameAndAvatar(string _name,int _avatar)
    {
        userName = _name;
        avatarID = _avatar;
        PlayerPrefs.SetString(key_username, userName);
        PlayerPrefs.SetInt(key_avatarID, avatarID);
    }

    public void MusicSet()
    {   
        isMusic = !isMusic;
        if(isMusic){
            PlayerPrefs.SetInt(key_music,1);
        }else{
            PlayerPrefs.SetInt(key_music,0);
        }
    }


    public void PlayEffect(AudioSource _souce, AudioClip _clip)
    {
        if (isMusic)
        {
            _souce.PlayOneShot(_clip);
        }
    }
    public void AdsCount()
    {
        // Losses count only while daily ads remain.
        if (adsTodayNum > 0)
        {
            adsCount++;
            PlayerPrefs.SetInt(key_adsCount, adsCount);
        }
      
    }
    public bool isShowAds()
    {
        // The ad tip shows from the third counted loss until PlayAdsFinish or RemoveAdsBySupport
        // resets the counter.
        return adsCount >= 3;
    }

    public void UpdateAdsNum()
    {
        // The year and the day of the year are stored, so a day is treated as new whenever the
        // date changes.
        int sum = DateTime.Now.Year * 1000 + DateTime.Now.DayOfYear;

        // When adsTotal is 0 the day is not stored and no refill happens. On a new day, a daily
        // count below 10 is raised to 10, or to adsTotal if fewer remain.
        if (adsTotal > 0)
        {
            int nowDay = PlayerPrefs.GetInt(key_Day, 0);
            if(sum!=nowDay)
            {
                if (adsTodayNum < 10)
                {
                    if(adsTotal>=10)
                    {
                        adsTodayNum = 10;
                    }
                    else
                    {
                        adsTodayNum = adsTotal;
                    }
                    PlayerPrefs.SetInt(key_adsTodayNum, adsTodayNum);
                }

                PlayerPrefs.SetInt(key_Day, sum);
            }

            
        }
    }

    public void PlayAdsFinish()
    {
        
        adsTodayNum--;
        adsTotal--;
        PlayerPrefs.SetInt(key_adsTodayNum, adsTodayNum);
        PlayerPrefs.SetInt(key_adsTotal, adsTotal);
        // Clearing the counter means three more losses are needed before the tip shows again.
        adsCount = 0;
        PlayerPrefs.SetInt(key_adsCount, adsCount);
    }
    //保存数据 检测数据
    public void UpdateScore()
    {
        int nowScore = m_nScore.GetValue();
        // Only a strictly higher score counts. The history is updated at once, so IsNewScore
        // returns false afterwards and must be checked before this call to see the new best.
        if (nowScore > historyScore)
        {
            m_sumbitScore.SetValue(nowScore);
            isSumbit = true;
            Debug.Log("有可以提交的分数:" + m_sumbitScore.GetValue() + ":::::历史分数:" + historyScore);
            UpdateHistoryScore(nowScore);
        }
    }

    public void UpdateHistoryScore(int _value)
    {
        historyScore = _value;
        PlayerPrefs.SetInt(key_score, historyScore);
    }
    public bool IsNewScore()
    {
        if (m_nScore.GetValue() > historyScore)
        {
            return true;
        }
        return false;
    }
    //获取uid
    public string GetUid()
    {
        return serverData.uid;
    }

    //请求自己排名
    public void RequestSelfRank(Action<bool, string> _ac)
    {
        serverData.GetSelfRankData(rankType, _ac);
    }
    //获取排行数据
    public void GetRankData(int _limit, int _offset, Action<bool, string> _ac)
    {
        serverData.GetRankData(rankType, _limit, _offset, _ac);
    }

    //提交最佳数据
    public void SumbitScore(Action<bool> _ac)
    {
        int nowScore = m_sumbitScore.GetValue();
        Debug.Log("提交分数:" + nowScore);
        // Sends m_sumbitScore, the last best stored by UpdateScore, not the live score.
        serverData.SubmitToServer(rankType, nowScore, m_nLevel, string.Empty, userName, avatarID, _ac);
    }

    //提交名字头像，无分提交
    public void SumbitNameAvatar(Action<bool> _ac)
    {
        serverData.SubmitNameAvatar(rankType, userName, avatarID, _ac);
    }

    //提交从后台唤醒游戏
    public void SumbitWakeUp()
    {
        serverData.SubmitWakeUp(game_channel);
    }

    //检测网络是否正常
    public bool isNetwork()
    {
        // Any reachability value other than the three listed falls through to false.
        if (Application.internetReachability == NetworkReachability.NotReachable) {
            Debug.Log ("没有联网！！！");
			return false;
		}else if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork) {
			Debug.Log ("使用Wi-Fi！！！");
			return true;
		}else if (Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork) {
			Debug.Log ("使用移动网络！！！");
			return true;
		}
		return false;
    }

    //点击道具购买
    public void BuySupport(int _index, Action<string> _ac)
    {
        iapCustom.BuyConsumable(_index, _ac);
    }

    public void RemoveAdsBySupport()
    {
        // Zeroing adsTotal also stops UpdateAdsNum from refilling the daily count.
        adsTodayNum = 0;
        adsTotal = 0;
        PlayerPrefs.SetInt(key_adsTodayNum, adsTodayNum);
        PlayerPrefs.SetInt(key_adsTotal, adsTotal);
        adsCount = 0;
        PlayerPrefs.SetInt(key_adsCount, adsCount);
    }

    public void OpenPrivacyPolicyURL()
    {
        Application.OpenURL("http://www.game-studio.example/agreement/privacy");
    }
}
