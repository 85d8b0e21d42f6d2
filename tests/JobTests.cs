/*
 * One test per feature a player sees. Each seeds saved preferences and, where the ranking server
 * matters, starts one and posts rivals, then launches the scene and drives it with the clicks,
 * keys and waits a player would give. Checks read what is on screen by object name and text, along
 * with saved preferences, GlobleData fields and the audio sources' last clips.
 */
using System.Globalization;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>One test for each thing the game does.</summary>
public class JobTests : GameTest
{
    [Fact]
    public void LaunchLoadsSavedDataAndReportsWakeUp()
    {
        // The server must exist before Launch, so the launch's wake-up request is counted in
        // wakeUps.
        Serve();
        PlayerPrefs.SetInt("score", 120);
        PlayerPrefs.SetString("name", "Ann");
        PlayerPrefs.SetInt("avatar", 2);
        // Keys are written as the game spells them; "musciOpen" at 0 is why music starts off
        // below.
        PlayerPrefs.SetInt("musciOpen", 0);
        PlayerPrefs.SetInt("adsCount", 1);
        Launch();
        var cat = gc.startCon.catImage.sprite;
        // The cat sprite is read before this extra wait, so the NotSame check shows the picture
        // changes on its own after launch.
        Do("wait 0.5");

        Assert.Equal("120", Text("BestScore"));
        Assert.NotSame(cat, gc.startCon.catImage.sprite);
        Assert.Equal("music_off", gc.imageMusic.sprite.name);
        Assert.False(AudioManager.instance.bgmSource.isPlaying);
        Assert.Equal(("Ann", 2, 1), (Data.userName, Data.avatarID, Data.adsCount));
        Assert.True(Shown("BtnRename"));
        Assert.Equal(1, server.wakeUps);
    }

    [Fact]
    public void PrivacyOkClearsBlurAndShowsFlag()
    {
        Launch();
        Assert.True(Shown("Privacy"));
        // The blur stays on for as long as the privacy dialog is up.
        Assert.True(gc.GetComponent<RapidBlurEffect>().enabled);

        Do("click PrivacyOK");

        Assert.False(Shown("Privacy"));
        Assert.False(gc.GetComponent<RapidBlurEffect>().enabled);
        Assert.True(Shown("Flag"));
    }

    [Fact]
    public void FirstPlayShowsGuideAndItsNoTipIsSaved()
    {
        Launch();
        Do("click PrivacyOK", "click BtnPlay");
        Assert.True(Shown("CanvasGuide"));
        Assert.True(gc.GetComponent<RapidBlurEffect>().enabled);

        // Restart keeps the saved no-tip choice, so the second launch goes straight from BtnPlay
        // to the game canvas.
        Do("CanvasGuid.OnClickNoTip true", "GameController.OnClickSureGuid");
        Assert.False(Shown("CanvasGuide"));
        Assert.True(Shown("CanvasGame"));

        Restart();
        Launch();
        Do("click PrivacyOK", "click BtnPlay");
        Assert.False(Shown("CanvasGuide"));
        Assert.True(Shown("CanvasGame"));
    }

    [Fact]
    public void StartPlaysCountdownThenRoundWithRivalBanner()
    {
        // The rival banner reads the rank and name saved by an earlier submission.
        PlayerPrefs.SetInt("formerRank", 4);
        PlayerPrefs.SetString("formerName", "Bob");
        Launch();
        // After 1.2 seconds the countdown shows with effect "11" and no animal yet; 3 seconds
        // later effect "12" plays and the first animal arrives.
        Do("click PrivacyOK", "click BtnPlay", "GameController.OnClickSureGuid", "wait 1.2");
        Assert.False(Shown("CanvasStart"));
        Assert.True(Shown("CDTime"));
        Assert.Equal(("4", "Bob"), (Text("RivalRank"), Text("RivalName")));
        Assert.Equal("11", Effect);
        Assert.Empty(Queue);

        Do("wait 3");
        Assert.Equal("12", Effect);
        Assert.Single(Queue);
        Do("wait 0.6");
        Assert.False(Shown("CDTime"));
    }

    [Fact]
    public void RightDishTappedInWindowScores()
    {
        Launch();
        StartRound();
        // A touch grades the same way as the Space key.
        Tap(tap: "touch");

        Assert.Equal("10", Text("Score"));
        Assert.Equal("grade_perfect", Engine.Objects.First(g => g.name == "Grade" && g.activeInHierarchy).GetComponent<UnityEngine.UI.Image>().sprite.name);
        // One queue indicator is active for each animal waiting.
        Assert.Equal(Queue.Count, gc.gameCon.teamNumTip1.Count(t => t.activeSelf));
    }

    [Fact]
    public void WrongDishLosesWithGameOverScreen()
    {
        Launch();
        PlayAndLose();

        Assert.True(Shown("GameOverTitle"));
        Assert.False(Shown("PassTitle"));
        // Best still shows the record from before this round (":0") while NewRecord marks that 21
        // beat it.
        Assert.Equal(("21", ":0", "1", "1"), (Text("FinalScore"), Text("Best"), Text("MaxCombo"), Text("ReachedLevel")));
        Assert.True(Shown("NewRecord"));
        Assert.True(gc.spriteCon.ani_cook.GetCurrentAnimatorStateInfo(0).IsName("Cooker_happy_in"));
    }

    [Fact]
    public void TopLevelPassesWithLevel15Music()
    {
        Launch();
        StartRound();
        // Five graded taps raise the level by one, as LevelRisesEveryFiveGradesAndSpeedsUpToTheMin
        // shows, taking 14 up to the maximum 15.
        Data.m_nLevel = 14;
        Data.m_nLevelMax = 15;
        for (int i = 0; i < 5; i++)
        {
            Tap();
        }
        Assert.Equal("bgm_game_level15", AudioManager.instance.bgmSource.clip.name);
        // Six seconds lets the round end after the top level, so the pass title shows rather than
        // the game-over title.
        Do("wait 6");

        Assert.True(Shown("PassTitle"));
        Assert.False(Shown("GameOverTitle"));
    }

    [Fact]
    public void NameEntryAtFirstGameOverSavesAndSubmits()
    {
        // No name is saved, so the first game over opens the name dialog, and the server lets the
        // submission succeed.
        Serve();
        Launch();
        PlayAndLose();
        Assert.True(Shown("CanvasName"));

        // Save is disabled until privacy is agreed, as NameDialogGatesSaveAndRefusesEmptyName
        // checks; the 0.1-second wait lets the server's reply arrive.
        Do("CanvasNameCon.OnClickAvatar 3", "type Zoe", "CanvasNameCon.OnClickAgreePrivacy true", "click BtnSave", "wait 0.1");

        Assert.False(Shown("CanvasName"));
        Assert.Equal(("Zoe", 3), (PlayerPrefs.GetString("name", ""), PlayerPrefs.GetInt("avatar", 0)));
        Assert.Equal("Submit success!", Text("TipText"));
    }

    [Fact]
    public void SubmissionStoresRankAndRival()
    {
        Serve();
        // Bob's 500 outranks the player's 21, so Bob, at rank 1, becomes the stored rival.
        Rival("bob", "Bob", 500);
        PlayerPrefs.SetString("name", "Ann");
        Launch();
        PlayAndLose();

        Assert.Equal((1, "Bob", "500", "3"), (Data.formerInfo.rank, Data.formerInfo.name, Data.formerInfo.score, Data.formerInfo.avatar));
        Assert.Equal("Bob", PlayerPrefs.GetString("formerName", ""));
    }

    [Fact]
    public void LeaderboardListsRowsAndOwnRank()
    {
        Serve();
        Rival("bob", "Bob", 500);
        PlayerPrefs.SetString("name", "Ann");
        PlayerPrefs.SetInt("avatar", 4);
        Launch();
        PlayAndLose();
        // The board lists Bob first and the player second, and the player's own row uses the saved
        // avatar 4 as sprite H_4.
        Do("GameController.OnClickRank false", "wait 0.5");

        var rows = Rows;
        Assert.Equal(new[] { "Bob", "Ann" }, rows.Select(r => r.nameText.text));
        Assert.Equal(new[] { "500", "21" }, rows.Select(r => r.scoreText.text));
        Assert.Equal(("2", "Ann", "21", "H_4"), (Text("MyRank"), Text("MyName"), Text("MyScore"), gc.rankCon.me_avatar.sprite.name));
        Assert.Equal("Load success!", Text("TipText"));

        Do("GameController.OnClickUpdateRank", "wait 0.5");
        // A reload replaces the rows rather than adding to them, so the same two stay.
        Assert.Equal(2, rows[0].transform.parent.children.Count);
        // OpenURL prints the link instead of opening it, so the printed text shows the policy link
        // was followed.
        Assert.Contains("[open url] http", Printed("CanvasRankCon.OnClickPrivacyPolicy"));
    }

    [Fact]
    public void ReplayAndHomeLeaveNoGameOverScreen()
    {
        PlayerPrefs.SetString("name", "Ann");
        Launch();
        PlayAndLose();
        // A replay hides the game-over screen and starts a new countdown within 1.1 seconds.
        Do("GameController.OnClickReplay", "wait 1.1");
        Assert.False(Shown("CanvasGameOver"));
        Assert.True(Shown("CDTime"));

        // The second round ends on its wrong tap without scoring, so the start screen still shows
        // 21 as the best.
        Tap(match: false, to: 0.3f);
        Do("wait 8", "GameController.OnClickHome", "wait 2.2");
        Assert.False(Shown("CanvasGameOver"));
        Assert.False(Shown("CanvasGame"));
        Assert.True(Shown("CanvasStart"));
        Assert.Equal("21", Text("BestScore"));
    }

    [Fact]
    public void MusicToggleIsSavedAndSilencesEffects()
    {
        Launch();
        Do("GameController.OnClickMusic");
        Assert.False(AudioManager.instance.bgmSource.isPlaying);
        Assert.Equal("music_off", gc.imageMusic.sprite.name);
        Assert.Equal(0, PlayerPrefs.GetInt("musciOpen", 1));
        // Clearing the last one-shot here makes the Null check below prove that nothing played
        // while music was off.
        AudioManager.instance.effectSource.lastOneShot = null;
        Do("GameController.OnClickSupport");
        Assert.Null(Effect);

        Do("GameController.OnClickMusic");
        Assert.True(AudioManager.instance.bgmSource.isPlaying);
        Assert.Equal("music_on", gc.imageMusic.sprite.name);
        Do("GameController.OnClickHideSupport");
        Assert.Equal("5", Effect);
    }

    [Fact]
    public void RenameAfterRewardedVideoSubmitsNameAndAvatar()
    {
        Serve();
        PlayerPrefs.SetString("name", "Ann");
        Launch();
        PlayAndLose();
        // After Home and its 2.2-second transition, BtnRename on the start screen reopens the name
        // dialog.
        Do("GameController.OnClickHome", "wait 2.2", "click BtnRename");
        Assert.True(Shown("CanvasName"));

        Do("CanvasNameCon.OnClickAvatar 5", "type Anna", "CanvasNameCon.OnClickAgreePrivacy true", "click BtnSave", "wait 0.1");
        Assert.False(Shown("CanvasName"));
        Assert.True(Shown("Flag"));
        // This player's submission is the only entry on the board, so row 0 carries the new name
        // and avatar.
        Do("GameController.OnClickRank true", "wait 0.5");
        Assert.Equal(("Anna", "H_5"), (Rows[0].nameText.text, Rows[0].avatarImage.sprite.name));
    }

    [Fact]
    public void ThirdGameOverShowsAdTipThenPlaysAd()
    {
        PlayerPrefs.SetString("name", "Ann");
        // A saved count of 2 makes this game over the third, which shows the ad tip with 10 left
        // today and 50 in total.
        PlayerPrefs.SetInt("adsCount", 2);
        Launch();
        StartRound();
        Tap(match: false, to: 0.3f);
        Assert.Equal(("10", "50"), (Text("AdsToday"), Text("AdsTotal")));

        Assert.Contains("[ad] an ad played", Printed("wait 8"));
        // The ad used one of each allowance (10 to 9 and 50 to 49) and reset the game-over count
        // to 0.
        Assert.Equal((9, 49, 0), (PlayerPrefs.GetInt("adsTodayNum", 0), PlayerPrefs.GetInt("adsTotal", 0), PlayerPrefs.GetInt("adsCount", -1)));
    }

    [Fact]
    public void SupportPurchaseFailsUnpaidAndCompletesOnlyForTest()
    {
        Launch();
        // Purchases fail by default: the loading panel shows, and 0.6 seconds later the failure
        // panel does, with the ad allowance untouched.
        Do("GameController.OnClickSupport", "CanvasSupport.OnClickBuy 2");
        Assert.True(Shown("Loading"));
        Do("wait 0.6");
        Assert.True(Shown("Failure"));
        Assert.Equal(50, Data.adsTotal);

        // This static flag lets the next purchase complete, and the wait lets the failure panel
        // clear before buying again.
        UnityEngine.Purchasing.UnityPurchasing.completePurchases = true;
        Do("wait 1", "CanvasSupport.OnClickBuy 2", "wait 0.6");
        Assert.True(Shown("ThanksEn"));
        Assert.Equal("support_thanks_2", gc.canvasSupport.tipIcon_en.sprite.name);
        // A completed support purchase sets both ad allowances to zero.
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("adsTodayNum", -1), PlayerPrefs.GetInt("adsTotal", -1)));
    }

    [Fact]
    public void ScoreOver1000AsksForReviewOnce()
    {
        PlayerPrefs.SetString("name", "Ann");
        Launch();
        StartRound();
        // The score is raised past 1000 before the losing tap, so the final score asks for a
        // review.
        Data.m_nScore.SetValue(1500);
        Tap(match: false, to: 0.3f);
        Assert.Contains("[review]", Printed("wait 8"));
        Assert.Equal(1, PlayerPrefs.GetInt("showEvaluteNum", 0));
        // The saved count of 1 is what stops IsShowEvalute from asking again.
        Assert.False(Data.IsShowEvalute());
    }

    [Fact]
    public void TallScreenMatchesWidthAndScalesPool()
    {
        // Screen size is static, so the finally block restores the default 1080 by 1920 for later
        // tests.
        Screen.SetResolution(1080, 2340, true);
        try
        {
            Launch();
            // On a screen taller than 1080 by 1920, the scaler matches width (0) instead of the
            // default 0.5.
            Assert.Equal(0, gc.startCon.GetComponent<UnityEngine.UI.CanvasScaler>().matchWidthOrHeight);
            StartRound();
            Assert.Contains($"scale {Data.matchScle:0.00}", Commands.Screen());
            Assert.True(Data.matchScle < 1);
            // Animal slots are divided by the scale, so a scale below 1 pushes the first slot
            // further left than -5.
            Assert.Equal(-5 / Data.matchScle, Field<Vector2[]>(gc.spriteCon, "animalPos")[0].x, 3);
        }
        finally
        {
            Screen.SetResolution(1080, 1920, true);
        }
    }

    [Fact]
    public void ChineseLanguageSwitchesTipsAndCats()
    {
        var culture = CultureInfo.CurrentUICulture;
        // zh-CN is neither Traditional nor bare "zh", so the game sees ChineseSimplified and picks
        // the _cn sprites.
        CultureInfo.CurrentUICulture = new CultureInfo("zh-CN");
        try
        {
            Launch();
            Assert.StartsWith("cat_cn_", gc.startCon.catImage.sprite.name);
            // Forcing the network to be unreachable makes the board show the Chinese no-network
            // tip image without contacting any server.
            Application.reachability = NetworkReachability.NotReachable;
            Do("GameController.OnClickRank true");
            Assert.Equal("tip_no_network_cn", gc.rankCon.imageTip.sprite.name);
            Assert.True(gc.rankCon.imageTip.gameObject.activeSelf);
        }
        finally
        {
            CultureInfo.CurrentUICulture = culture;
        }
    }
}
