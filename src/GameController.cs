/*
 * Central scene controller: it wires the sprite controller's delegates to the game canvas, then
 * runs the flow from start screen to countdown, game, game over, and replay or home. Each
 * transition plays an animator state and uses a coroutine that waits until that state's
 * normalizedTime reaches 1 before the next step. obj_flag and the blur effect are switched
 * together around overlay panels (rank, guide, support, rename). Ads, music and the wake-up submit
 * go through GlobleData, AudioManager and UnityAdsHelper.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;

public class GameController : MonoBehaviour
{
    public FormerCon formerCon;
    public GameObject objCDTime;
	public GameObject canvas_game;
	public GameObject canvas_gameMove;
    public GameSpriteCon spriteCon;
    public CanvasGameCon gameCon;
    public CanvasStartCon startCon;
    public CanvasGameOver gameOverCon;
    public CanvasRankCon rankCon;
    public UnityAdsHelper unityAds;

    RapidBlurEffect _blurEffect;

    public Animator ani_logo;
    public Animator ani_btn_music;
    public Image imageMusic;
    public Sprite[] musicSprites;

    public Animator ani_btn_rename;
    public Animator ani_btn_rank;

    public Animator ani_canvasStart;

    public Text textCooker;

    public Animator ani_moveBg;
    public Animator ani_btn_home;
    public Animator ani_btn_replay;
    public Animator ani_btn_rank_over;
    public GameObject obj_flag;

    public Button btn_play;

    public CanvasSupport canvasSupport;

    public CanvasNameCon canvasNameCon;
    public Button btnRename;

    public GameObject obj_Guid;

	/// <summary>
	/// The delegates must be assigned before spriteCon starts a game, because game-over, scoring,
	/// team count and pass events only reach this class through them.
	/// </summary>
	void Start ()
    {
        _blurEffect = GetComponent<RapidBlurEffect>();
        spriteCon.InitMoveSpritePool();

        spriteCon.delegate_gameOver = GameOver;
        spriteCon.delegate_score = GameScore;
        spriteCon.delegate_teamNum = TeamNum;
        spriteCon.delegate_showPassGame = ShowPassGame;
        gameCon.delegate_pass_game = PassGame;

        // The music icon and the stopping of BGM are delayed by half a second rather than done
        // here in Start.
        Invoke("UpdateMusicState", 0.5f);


        // The rename button appears only when a name already exists and a rewarded video is ready.
        // WaitGameToStartAni repeats this check on each return home.
        if (GlobleData.Instance().userName.Length > 0 && unityAds.IsReadyRewardedVideo())
        {
            btnRename.gameObject.SetActive(true);
        }
        else
        {
            btnRename.gameObject.SetActive(false);
        }

        GlobleData.Instance().SumbitWakeUp();
    }

    public void FinishPrivacy()
    {
        obj_flag.SetActive(true);
        _blurEffect.enabled = false;
    }

    void UpdateMusicState()
    {
        if(GlobleData.Instance().isMusic)
        {
            imageMusic.sprite = musicSprites[0];
        }
        else
        {
            imageMusic.sprite = musicSprites[1];
            AudioManager.instance.StopBgm();
        }
    }

    /// <summary>
    /// Shares its steps with ShowPassGame, which runs them in a different order. Both end in
    /// WaitGameOverMoveAni.
    /// </summary>
    void GameOver()
    {
        gameOverCon.ShowGameOver();
        gameCon.GameOver();

        ani_moveBg.Play("MoveBg_GameOver", 0, 0);
        StartCoroutine("WaitGameOverMoveAni");
    }

    void PassGame()
    {
        spriteCon.PassGame();
    }

    void ShowPassGame()
    {
        gameCon.GameOver();

        ani_moveBg.Play("MoveBg_GameOver", 0, 0);
        gameOverCon.ShowGameOver();
        StartCoroutine("WaitGameOverMoveAni");
    }

    /// <summary>
    /// Switches back to the main BGM and then waits for the background's game-over animation. It
    /// brings in the three buttons 0.2 seconds apart and finally shows an ad if GlobleData allows.
    /// </summary>
    IEnumerator WaitGameOverMoveAni()
    {
        AudioManager.instance.ChangeBgmToMain();
        if (GlobleData.Instance().isMusic)
        {
            AudioManager.instance.PalyBgm();
        }

        yield return new WaitUntil(() =>
        {
            return IsGamevOverAniFinish();
        });

        ani_btn_home.Play("btn_replay_in", 0, 0);

        yield return new WaitForSeconds(0.2f);

        ani_btn_replay.Play("btn_replay_in", 0, 0);

        yield return new WaitForSeconds(0.2f);

        ani_btn_rank_over.Play("btn_replay_in", 0, 0);

        if (GlobleData.Instance().isShowAds())
        {
            ShowAds();
        }
    }

    /// <summary>
    /// A normalizedTime of 1 or more means one full pass of the clip. The name check stops a
    /// finished earlier state from passing the test in the frame before the new state starts.
    /// </summary>
    public bool IsGamevOverAniFinish()
    {
        AnimatorStateInfo stateInfo = ani_moveBg.GetCurrentAnimatorStateInfo(0);
        return (stateInfo.normalizedTime >= 1 && stateInfo.IsName("MoveBg_GameOver"));
    }

    void TeamNum(int _num)
    {
        gameCon.UpdateTeamTipNum(_num);
    }

    void GameScore(GradeType _type)
    {
        gameCon.GameScore(_type);
    }

    /// <summary>
    /// If the guide is needed, it is shown under blur and StartGame is deferred until
    /// OnClickSureGuid.
    /// </summary>
    public void OnClickStartGame()
    {
        if (GlobleData.Instance().isNeedGuid())
        {
            obj_Guid.SetActive(true);
            _blurEffect.enabled = true;
            obj_flag.SetActive(false);
        }
        else
        {
            StartGame();
        }
    }

    public void OnClickSureGuid()
    {
        obj_Guid.SetActive(false);
        _blurEffect.enabled = false;
        obj_flag.SetActive(true);

        StartGame();
    }

    /// <summary>
    /// The play button is disabled until WaitGameToStartAni turns it back on, so repeated taps
    /// cannot start the transition twice.
    /// </summary>
    void StartGame()
    {
        btn_play.interactable = false;
        AudioManager.instance.PlayEffect("5");
        ani_btn_rank.Play("btn_rank_out", 0, 0);
        ani_btn_music.Play("btn_set_out", 0, 0);

        // Playing on an animator that is not initialized would do nothing useful, so the rename
        // animation is skipped when that animator is inactive.
        if (ani_btn_rename.isInitialized)
        {
            ani_btn_rename.Play("out", 0, 0);
        }

        textCooker.text = "Hi!~";
        ani_canvasStart.Play("C_Star_To_Game", 0, 0);
        canvas_game.SetActive(true);
        canvas_gameMove.SetActive(true);

        StartCoroutine("WaitStartToGameAni");
    }

    IEnumerator WaitStartToGameAni()
    {
        // Waiting for the end of the frame lets the newly activated game canvases take effect
        // before spriteCon.InitData runs.
        yield return new WaitForEndOfFrame();

        spriteCon.InitData();

        ani_moveBg.Play("MoveBg_out", 0, 0);

        yield return new WaitUntil(() =>
        {
            return IsAniFinish();
        });

        startCon.HideStartCanvas();
        ani_moveBg.Play("MoveBg_in", 0, 0);

        StartCountDown();
    }

    public bool IsAniFinish()
    {
        AnimatorStateInfo stateInfo = ani_canvasStart.GetCurrentAnimatorStateInfo(0);
        return (stateInfo.normalizedTime >= 1 && stateInfo.IsName("C_Star_To_Game"));
    }

    /// <summary>
    /// Starts the sprite game at once and removes the countdown object half a second later.
    /// </summary>
    public void GameGoEvent()
    {
        spriteCon.StartGame();
        Invoke("HideCDTime", 0.5f);
    }

    void HideCDTime()
    {
        objCDTime.SetActive(false);
    }

    /// <summary>
    /// Shared by the first start and by replay. It switches BGM, shows or hides the ahead-player
    /// card, shows the countdown and starts the game canvas.
    /// </summary>
    void StartCountDown()
    {
        AudioManager.instance.ChangeBgmToGame();
        if (GlobleData.Instance().isMusic)
        {
            AudioManager.instance.PalyBgm();
        }
            

        if(GlobleData.Instance().IsShowFormer())
        {
            formerCon.UpdateFormerInfo();
            formerCon.ShowSelf();
        }
        else
        {
            formerCon.HideSelf();
        }
        

        objCDTime.SetActive(true);

        gameCon.StartGame();
    }

    /// <summary>
    /// _isStart tells which rank button was pressed, on the start screen or on the game-over
    /// screen, so the matching one is animated.
    /// </summary>
    public void OnClickRank(bool _isStart)
    {
        AudioManager.instance.PlayEffect("5");
        rankCon.ShowSelf();
        _blurEffect.enabled = true;

        if(_isStart)
        {
            ani_btn_rank.Play("btn_rank_click", 0, 0f);
        }
        else
        {
            ani_btn_rank_over.Play("btn_replay_click", 0, 0f);
        }

        obj_flag.SetActive(false);
    }

    public void OnClickHideRank()
    {
        AudioManager.instance.PlayEffect("5");
        rankCon.HideSelf();
        _blurEffect.enabled = false;
        obj_flag.SetActive(true);
    }

    public void OnClickUpdateRank()
    {
        AudioManager.instance.PlayEffect("5");
        rankCon.UpdateRankData();
    }

    public void OnClickSupport()
    {
        AudioManager.instance.PlayEffect("5");
        obj_flag.SetActive(false);
        canvasSupport.ShowSelf();
    }

    public void OnClickHideSupport()
    {
        AudioManager.instance.PlayEffect("5");
        obj_flag.SetActive(true);
        canvasSupport.HideSelf();
    }

    /// <summary>
    /// MusicSet runs before the check, so the branch reads the new setting and updates the icon and
    /// BGM to match it.
    /// </summary>
    public void OnClickMusic()
    {
        ani_btn_music.Play("btn_set_click", 0, 0f);
        AudioManager.instance.PlayEffect("5");
        GlobleData.Instance().MusicSet();
        if (GlobleData.Instance().isMusic == true)
        {
            imageMusic.sprite = musicSprites[0];

            AudioManager.instance.PalyBgm();
        }
        else
        {
            imageMusic.sprite = musicSprites[1];

            AudioManager.instance.StopBgm();
        }
    }

    /// <summary>
    /// Plays the "out" animations that WaitReplayAni and WaitGameToStartAni wait on, so it must run
    /// before either coroutine starts.
    /// </summary>
    void HideGameOver()
    {
        gameOverCon.HideGameOver();
        ani_btn_home.Play("btn_replay_out", 0, 0);
        ani_btn_replay.Play("btn_replay_out", 0, 0);
        ani_btn_rank_over.Play("btn_replay_out", 0, 0);

        ani_moveBg.Play("MoveBg_GameOver_Out", 0, 0);


        spriteCon.HideCooker();
    }

    public void OnClickReplay()
    {
        AudioManager.instance.PlayEffect("5");
        HideGameOver();
        StartCoroutine("WaitReplayAni");
    }

    /// <summary>
    /// Waits for the background to finish leaving the game-over layout, resets it to idle, then
    /// restarts the countdown without passing through the start screen.
    /// </summary>
    IEnumerator WaitReplayAni()
    {
        yield return new WaitUntil(()=> {
            return IsReplayAniFinish();
        });

        ani_moveBg.Play("idle", 0, 0);
        StartCountDown();
    }

    public bool IsReplayAniFinish()
    {
        AnimatorStateInfo stateInfo = ani_moveBg.GetCurrentAnimatorStateInfo(0);
        return (stateInfo.normalizedTime >= 1 && stateInfo.IsName("MoveBg_GameOver_Out"));
    }

    public void OnClickHome()
    {
        AudioManager.instance.PlayEffect("5");
        HideGameOver();

        startCon.ShowStartCanvas();
        StartCoroutine("WaitGameToStartAni");
    }

    /// <summary>
    /// The start canvas was only just activated, so the coroutine first waits for its animator to
    /// initialize before playing the return animation. Both the canvas and background animations
    /// must finish before the game canvases are switched off and the start buttons come back.
    /// </summary>
    IEnumerator WaitGameToStartAni()
    {
        yield return new WaitUntil(()=> {
            return ani_canvasStart.isInitialized;
        });

        textCooker.text = "ByeBye!";
        ani_canvasStart.Play("C_Game_To_Start", 0, 0);

        yield return new WaitUntil(() =>
        {
            return IsGame2StartAniFinish();
        });

        yield return new WaitUntil(() =>
        {
            return IsMoveBgGameOverOutAniFinish();
        });

        canvas_game.SetActive(false);
		canvas_gameMove.SetActive(false);
        ani_btn_rank.Play("btn_rank_in", 0, 0);
        ani_btn_music.Play("btn_set_in", 0, 0);

        if (ani_btn_rename.isInitialized)
        {
            ani_btn_rename.Play("in", 0, 0);
        }

        btn_play.interactable = true;

        if (GlobleData.Instance().userName.Length > 0 && unityAds.IsReadyRewardedVideo())
        {
            btnRename.gameObject.SetActive(true);
        }
        else
        {
            btnRename.gameObject.SetActive(false);
        }
    }

    public bool IsGame2StartAniFinish()
    {
        AnimatorStateInfo stateInfo = ani_canvasStart.GetCurrentAnimatorStateInfo(0);
        return (stateInfo.normalizedTime >= 1 && stateInfo.IsName("C_Game_To_Start"));
    }

    public bool IsMoveBgGameOverOutAniFinish()
    {
        AnimatorStateInfo stateInfo = ani_moveBg.GetCurrentAnimatorStateInfo(0);
        return (stateInfo.normalizedTime >= 1 && stateInfo.IsName("MoveBg_GameOver_Out"));
    }

    /// <summary>
    /// The button stays non-interactable until the rewarded video reports back. Only a successful
    /// view opens the name panel.
    /// </summary>
    public void OnClickRename()
    {
        AudioManager.instance.PlayEffect("5");
        ani_btn_rename.Play("btn_evalute_click", 0, 0f);
        btnRename.interactable = false;
        unityAds.ShowRewardedVideo((result)=> {
            if(result)
            {
                canvasNameCon.ShowSelf(true);
                obj_flag.SetActive(false);
            }
            else
            {

            }
            btnRename.interactable = true;
        });
    }

    public void FinishRenname()
    {
        obj_flag.SetActive(true);
    }
    
    void ShowAds()
    {
        Debug.Log("显示广告～");

        unityAds.ShowAd((result)=> {
            if(result)
            {
                Debug.Log("播放广告成功～");
                GlobleData.Instance().PlayAdsFinish();
            }
            else
            {
                Debug.Log("播放广告失败～");
            }
        });
    }

    /// <summary>
    /// Unity calls this when application focus changes. Each call refreshes the ad counter and
    /// resubmits the wake-up.
    /// </summary>
    void OnApplicationFocus()
    {
        GlobleData.Instance().UpdateAdsNum();

        GlobleData.Instance().SumbitWakeUp();
    }

    void OnApplicationPause()
    {

    }

    void OnApplicationQuit()
    {

    }
}
