/*
 * Tests the rules beneath those features: tap grading by distance and combo, level speed-ups and
 * their floor, tween moves and their callbacks, queue warnings and the losing limit, ignored taps,
 * best-score and rival records, submission retries, leaderboard layout and reloads, offline tips,
 * ad allowances and the name dialog's guards. They use the same harness and often set GlobleData
 * fields directly to reach a state quickly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules, branches and error paths that the jobs rest on.</summary>
public class RuleTests : GameTest
{
    [Fact]
    public void GradesByDistanceWithComboBonusAndReset()
    {
        Launch();
        StartRound();
        // Scoring steps are +10 for the perfect tap, +9 for the next tap in range 0.08 to 0.14
        // with combo 1, and +5 for a tap in 0.16 to 0.29.
        Tap(to: 0.07f);
        Assert.Equal("10", Text("Score"));
        Tap(from: 0.08f, to: 0.14f);
        Assert.Equal(("19", "1"), (Text("Score"), Text("Combo")));
        Tap(from: 0.16f, to: 0.29f);
        Assert.Equal("24", Text("Score"));
        // The weaker third grade broke the run, so this perfect tap earns a plain 10 and leaves
        // the combo at 1.
        Tap();
        Assert.Equal("34", Text("Score"));
        Assert.Equal(1, Data.m_nCombo.GetValue());
    }

    [Fact]
    public void LevelRisesEveryFiveGradesAndSpeedsUpToTheMin()
    {
        Launch();
        StartRound();
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal("lv1", Text("Level"));
            // Key V also taps; a range up to 0.29 accepts any grade, so five taps count five
            // grades.
            Tap(to: 0.29f, tap: "key V");
        }
        Assert.Equal("lv2", Text("Level"));
        // Tuple order is dish move time, dish spacing and animal time, read from spriteCon's
        // fields under their own names.
        Assert.Equal((5.4f, 1.36f, 3.6f), Difficulty(), new Near());

        Data.m_nLevel = 12;
        // From level 12, one more rise reaches the floor of 3, 0.8 and 2, which no higher level
        // lowers further.
        Tap(to: 0.29f);
        Assert.Equal((3f, 0.8f, 2f), Difficulty(), new Near());
    }

    (float, float, float) Difficulty() =>
        (Field<float>(gc.spriteCon, "foofMoveTime"), Field<float>(gc.spriteCon, "spriteDistance"), Field<float>(gc.spriteCon, "animalTime"));

    /// <summary>
    /// Each element is compared within 0.001; the constant hash code is harmless because
    /// Assert.Equal calls Equals with a comparer.
    /// </summary>
    class Near : IEqualityComparer<(float, float, float)>
    {
        public bool Equals((float, float, float) a, (float, float, float) b) =>
            Math.Abs(a.Item1 - b.Item1) < 0.001f && Math.Abs(a.Item2 - b.Item2) < 0.001f && Math.Abs(a.Item3 - b.Item3) < 0.001f;

        public int GetHashCode((float, float, float) value) => 0;
    }

    [Fact]
    public void MovesEndOnTheirTargetAndCallbacksMayStartTheNextMove()
    {
        Launch();
        // The sprite controller is switched on without starting a round, and the short wait lets
        // it run a frame before its pools are read.
        gc.spriteCon.gameObject.SetActive(true);
        Do("wait 0.1");
        // A pooled plate and animal, each moved twice: the first move's callback starts the second.
        var plate = Field<List<ActionBezier>>(gc.spriteCon, "pool_plateSprite")[0];
        Vector3 start = new Vector3(-3, -1, 0), end = new Vector3(3, -1, 0);
        var reached = new List<Vector3>();
        // The first move's callback starts the second one, so reached must list end and then
        // start, each taken at the moment its move finishes.
        plate.StartBezier2Move(1.01f, start, start, end, () =>
        {
            reached.Add(plate.transform.position);
            plate.StartBezier3Move(1, end, end, end, start, () => reached.Add(plate.transform.position));
        });
        Vector3? arrived = null;
        var animal = Field<List<AnimalSpriteCon>>(gc.spriteCon, "targetSpritePool")[0];
        animal.isActive = true;
        animal.transform.position = new Vector2(-1, 1);
        // Vector3 compares fields exactly, so the animal must finish exactly on (1, 1); the
        // Vector2 target converts with z 0.
        animal.StartNewAnimalMove(new Vector2(0, 1), () => animal.StartNewAnimalMove(new Vector2(1, 1), () => arrived = animal.transform.position));
        Do("wait 3");
        Assert.Equal(new[] { end, start }, reached);
        Assert.Equal(new Vector3(1, 1, 0), arrived);
    }

    [Fact]
    public void QueueWarnsAtFourAndTheSixthAnimalLoses()
    {
        Launch();
        StartRound();
        // This dictionary is read live, so later reads show the warn flag's current state.
        var warn = gc.spriteCon.ani_tip.bools;
        Do("wait 9");
        Assert.Equal(3, gc.gameCon.teamNumTip1.Count(t => t.activeSelf));
        Assert.False(warn["warn"]);
        // At four waiting animals the warning turns on; by the sixth the round has stopped and the
        // warning is off again.
        Do("wait 4");
        Assert.Equal(4, Queue.Count);
        Assert.True(warn["warn"]);

        Do("wait 12");
        Assert.False(warn["warn"]);
        Assert.False(Field<bool>(gc.spriteCon, "m_bIsGame"));
        Do("wait 8");
        Assert.True(Shown("GameOverTitle"));
    }

    [Fact]
    public void TapWithMovingAnimalOrNoDishInWindowDoesNothing()
    {
        Launch();
        StartRound();
        // The first animal is still walking in, so Space does nothing.
        Assert.False(Queue[0].isCouldGetFood());
        Do("key Space", "wait 0.1");
        Do("wait 2");
        Assert.True(Queue[0].isCouldGetFood());
        Assert.DoesNotContain(Field<List<MoveSpriteCon>>(gc.spriteCon, "moveSpriteList"), f => f.transform.position.x > 1.2f);
        // The animal now stands ready, but no dish is past x 1.2, so key V is ignored too; score
        // stays 0 and the round goes on.
        Do("key V", "wait 0.1");

        Assert.Equal("0", Text("Score"));
        Assert.True(Field<bool>(gc.spriteCon, "m_bIsGame"));
    }

    [Fact]
    public void BestScoreOnlyRisesAndTheServerScoreReplacesIt()
    {
        PlayerPrefs.SetInt("score", 50);
        PlayerPrefs.SetString("name", "Ann");
        Launch();
        PlayAndLose();
        Assert.False(Shown("NewRecord"));
        // 21 does not beat the saved 50, so there is no new record, and isSumbit is false, unlike
        // after a failed new-best submission.
        Assert.Equal((":50", 50, false), (Text("Best"), PlayerPrefs.GetInt("score", 0), Data.isSumbit));

        Serve();
        // The server's score for this player's own uid replaces the local best even though 30 is
        // lower than 50.
        Rival(Data.GetUid(), "Ann", 30);
        Do("GameController.OnClickRank false", "wait 0.5");
        Assert.Equal(30, PlayerPrefs.GetInt("score", 0));
    }

    [Fact]
    public void TopPlayerHasNoRivalBanner()
    {
        Serve();
        PlayerPrefs.SetString("name", "Ann");
        PlayerPrefs.SetInt("formerRank", 2);
        Launch();
        PlayAndLose();
        // As the only player on the board this player ranks first, so the saved rival rank is
        // cleared to 0 and no banner shows.
        Assert.Equal(0, PlayerPrefs.GetInt("formerRank", -1));

        Do("GameController.OnClickReplay", "wait 1.1");
        Assert.False(Shown("Former"));
    }

    [Fact]
    public void FailedSubmissionShowsTipAndIsRetried()
    {
        PlayerPrefs.SetString("name", "Ann");
        Launch();
        StartRound();
        Tap();
        Tap();
        Tap(match: false, to: 0.3f);
        // Nothing listens at the base URL, so the submission fails and isSumbit stays true to mark
        // it for retry.
        Do("wait 5.8");
        Assert.Equal("Submit failure!", Text("TipText"));
        Assert.True(Data.isSumbit);

        Serve();
        // With a server running, the next game over sends the pending 21, clears isSumbit, and the
        // board then shows 21.
        Do("wait 3", "GameController.OnClickReplay", "wait 1.1");
        Tap(match: false, to: 0.3f);
        Do("wait 8");
        Assert.False(Data.isSumbit);
        Do("GameController.OnClickRank false", "wait 0.5");
        Assert.Equal("21", Text("MyScore"));
    }

    [Fact]
    public void LeaderboardRowsFollowReloadsAndShareTheFourthBackground()
    {
        Serve();
        for (int i = 1; i <= 6; i++)
        {
            // Scores run from 99 down to 94, so P1 to P6 are ranked in that order.
            Rival("p" + i, "P" + i, 100 - i);
        }
        Launch();
        Do("GameController.OnClickRank true", "wait 0.5");
        var rows = Rows;
        Assert.Equal(new[] { "rank_bg_1", "rank_bg_2", "rank_bg_3", "rank_bg_4", "rank_bg_4", "rank_bg_4" }, rows.Select(r => r.bgImage.sprite.name));
        // Rows are 100 apart (row 5 sits at -500), and the content height of 600 is six rows of
        // 100.
        Assert.Equal(new[] { 0f, -100f, -500f }, new[] { 0, 1, 5 }.Select(i => ((RectTransform)rows[i].transform).anchoredPosition.y));
        Assert.Equal(600, gc.rankCon.viewContent.sizeDelta.y);

        // A fresh server starts empty, so the reload shows only Q, and R's later 20 is placed
        // above Q's 10.
        Serve();
        Rival("q", "Q", 10);
        Do("GameController.OnClickUpdateRank", "wait 0.5");
        Assert.Equal("Q", Assert.Single(Rows).nameText.text);
        Rival("r", "R", 20);
        Do("GameController.OnClickUpdateRank", "wait 0.5");
        Assert.Equal(new[] { "R", "Q" }, Rows.Select(r => r.nameText.text));
    }

    [Fact]
    public void LeaderboardTipsOfflineAndOnServerFailure()
    {
        Launch();
        // While offline, the board only shows a tip, which hides itself after about a second.
        Application.reachability = NetworkReachability.NotReachable;
        Do("GameController.OnClickRank true");
        Assert.Equal("No network!", Text("TipText"));
        Do("wait 1.1");
        Assert.False(Shown("TipText"));

        // Carrier data counts as online, so the board does try to load, and with no server it
        // shows the load-failure tip and hides the loading panel.
        Application.reachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Do("GameController.OnClickUpdateRank", "wait 0.1");
        Assert.Equal("Load failure!", Text("TipText"));
        Assert.False(Shown("Loading"));
    }

    [Fact]
    public void AdCountersFollowDailyAndTotalAllowance()
    {
        // Day-of-month mod 28 plus 1 never equals today: day 5 gives 6, day 28 gives 1, day 31
        // gives 4. So the focus below sees a new day.
        PlayerPrefs.SetInt("Day", DateTime.Now.Day % 28 + 1);
        PlayerPrefs.SetInt("adsTodayNum", 0);
        PlayerPrefs.SetInt("adsTotal", 4);
        Launch();
        Data.AdsCount();
        Assert.Equal(0, Data.adsCount);

        Do("focus");
        // On a new day the daily allowance is topped up but not past the total: a total of 4 gives
        // 4 today, and a total of 40 gives the daily 10 below.
        Assert.Equal((4, 4), (Data.adsTodayNum, Data.adsTotal));
        for (int i = 0; i < 3; i++)
        {
            Assert.False(Data.isShowAds());
            Data.AdsCount();
        }
        Assert.True(Data.isShowAds());
        // The ad uses one of each allowance (4 to 3) and resets the count of game overs.
        Data.PlayAdsFinish();
        Assert.Equal((3, 3, 0), (Data.adsTodayNum, Data.adsTotal, Data.adsCount));

        PlayerPrefs.SetInt("adsTotal", 40);
        PlayerPrefs.SetInt("Day", 0);
        Restart();
        Launch();
        Do("focus");
        Assert.Equal(10, Data.adsTodayNum);

        Data.RemoveAdsBySupport();
        Data.AdsCount();
        PlayerPrefs.SetInt("Day", 0);
        Do("focus");
        // After a support purchase, a new day leaves both allowances and the count at zero.
        Assert.Equal((0, 0, 0), (Data.adsTodayNum, Data.adsTotal, Data.adsCount));
    }

    [Fact]
    public void NameDialogGatesSaveAndRefusesEmptyName()
    {
        Launch();
        gc.canvasNameCon.ShowSelf();
        var save = gc.canvasNameCon.btnSave;
        // Privacy is not yet agreed, so the Save button is disabled and the command only prints
        // that.
        Assert.Contains("BtnSave is disabled", Printed("type Bo", "click BtnSave"));
        Assert.Contains("BtnSave (button, disabled)", Commands.Screen());
        Assert.True(Shown("CanvasName"));
        Assert.Equal("", Data.userName);
        Do("CanvasNameCon.OnClickAgreePrivacy true", "type ", "CanvasNameCon.OnClickAvatar 6");
        // An empty name keeps Save disabled even with privacy agreed and avatar 6 chosen.
        Assert.False(save.interactable);

        // Its own check, behind the gated button.
        Do("CanvasNameCon.OnClickOk");
        Assert.True(Shown("CanvasName"));
        Assert.Equal("", Data.userName);
        // OnClickOk also refuses the empty name itself, and only the chosen avatar's marker is
        // active.
        Assert.Equal(new[] { "AvatarH_6" }, gc.canvasNameCon.avatarSelectObj.Where(o => o.activeSelf).Select(o => o.name));

        Do("type Bo", "click BtnSave");
        Assert.False(Shown("CanvasName"));
        Assert.Equal("Bo", Data.userName);
        Assert.Equal(6, PlayerPrefs.GetInt("avatar", 0));
    }
}
