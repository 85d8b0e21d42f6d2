/*
 * Shared harness for the game's tests. The constructor points PlayerPrefs at a fresh temporary
 * file and the rank server URL at a port where nothing listens, then Restart clears the game's
 * singleton and engine. Each test seeds preferences, starts a RankServer with Serve where it needs
 * one, calls Launch, and steers the game with Commands lines and whole frames of Engine.Run.
 * PlayerPrefs.path, ServerData.serverUrl, the engine and the console are all static, so the
 * assembly attribute runs tests one at a time. Dispose stops the server and deletes the
 * preferences file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts the game as example/ does: the scene it builds, driven by the frame loop and
/// the same commands, with PlayerPrefs in a file of its own.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected GameController gc;
    protected RankServer server;
    readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid() + ".json");

    protected GameTest()
    {
        PlayerPrefs.path = prefs;
        // FreePort hands back a port that has already been released, so requests fail until Serve
        // starts a server; FailedSubmissionShowsTipAndIsRetried depends on that failure.
        ServerData.serverUrl = $"http://127.0.0.1:{FreePort()}/";
        // Launch is left to each test, so a test can write preferences before the game reads them.
        Restart();
    }

    protected static GlobleData Data => GlobleData.Instance();

    protected List<RankItemCon> Rows => gc.rankCon.viewContent.children.Select(t => t.gameObject.GetComponent<RankItemCon>()).ToList();

    protected List<AnimalSpriteCon> Queue => Field<List<AnimalSpriteCon>>(gc.spriteCon, "targetSpriteList");

    // A restart of the game: saved data stays.
    protected void Restart()
    {
        // Only in-memory state is dropped; the preferences file stays, so a following Launch
        // starts from whatever the earlier run saved.
        GlobleData.Instance().Destory();
        Engine.Reset();
        gc = null;
    }

    protected void Launch()
    {
        gc = Scene.Build();
        // The half second runs the start-up frames, so the first screen is in place before the
        // test asserts.
        Do("wait 0.5");
    }

    protected void Serve()
    {
        // Serve may run twice in one test: the old server is stopped and the new one starts with
        // an empty board, as LeaderboardRowsFollowReloadsAndShareTheFourthBackground uses.
        server?.Stop();
        int port = FreePort();
        server = new RankServer();
        server.Start(port);
        ServerData.serverUrl = $"http://127.0.0.1:{port}/";
    }

    protected void Rival(string uid, string name, int score)
    {
        // The icon is always "3", which is why SubmissionStoresRankAndRival expects avatar "3" for
        // its rival.
        var form = new FormUrlEncodedContent(new Dictionary<string, string> { ["type"] = "rank1", ["uid"] = uid, ["name"] = name, ["icon"] = "3", ["score"] = score.ToString() });
        // The call blocks until the post is done, and EnsureSuccessStatusCode throws on a rejected
        // post, so a bad rival stops the test before the game is involved.
        new HttpClient().PostAsync(ServerData.serverUrl + "submit", form).Result.EnsureSuccessStatusCode();
    }

    protected static void Do(params string[] lines)
    {
        foreach (var line in lines)
        {
            Commands.Run(line);
        }
    }

    protected static bool Shown(string name) => Engine.Objects.Any(g => g.name == name && g.activeInHierarchy);

    /// <summary>
    /// First throws when no active object has the name, so reading a hidden label fails the test
    /// rather than returning old text.
    /// </summary>
    protected static string Text(string name) => Engine.Objects.First(g => g.name == name && g.activeInHierarchy).GetComponent<Text>().text;

    /// <summary>
    /// GetField returns null for a missing name, so a misspelt field ends in a
    /// NullReferenceException on GetValue.
    /// </summary>
    protected static T Field<T>(object target, string name) =>
        (T)target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);

    // What the game prints while these commands run.
    protected static string Printed(params string[] lines)
    {
        var console = Console.Out;
        var output = new StringWriter();
        Console.SetOut(output);
        try
        {
            Do(lines);
        }
        finally
        {
            // Restoring in finally keeps a throwing command from leaving the console captured for
            // later tests.
            Console.SetOut(console);
        }
        return output.ToString();
    }

    /// <summary>
    /// Null when no one-shot clip has been recorded on the effect source since the engine was
    /// reset.
    /// </summary>
    protected static string Effect => AudioManager.instance.effectSource.lastOneShot?.name;

    protected void StartRound()
    {
        Do("click PrivacyOK", "click BtnPlay");
        // The guide appears only until its no-tip choice is saved, so later rounds skip this
        // click.
        if (Shown("CanvasGuide"))
        {
            Do("GameController.OnClickSureGuid");
        }
        // This wait matches StartPlaysCountdownThenRoundWithRivalBanner's 1.2 plus 3 seconds,
        // after which one animal is in the queue.
        Do("wait 4.2");
    }

    /// <summary>
    /// Waits until the front animal stands ready with a dish in the hit window that is its own (or
    /// not), within the distance range from it, and taps.
    /// </summary>
    protected void Tap(bool match = true, float from = 0, float to = 0.07f, string tap = "key Space")
    {
        // At most 2400 steps of Engine.deltaTime are run; if no fitting dish comes by then, the
        // test fails with the exception below.
        for (int frame = 0; frame < 60 * 40; frame++)
        {
            // The hit window is x strictly between 1.2 and 1.8.
            var food = Field<List<MoveSpriteCon>>(gc.spriteCon, "moveSpriteList").FirstOrDefault(f => f.transform.position.x > 1.2f && f.transform.position.x < 1.8f);
            // With match false the loop waits for a dish of another type, which is how tests force
            // a loss.
            if (food != null && Queue.Count > 0 && Queue[0].isCouldGetFood() && (food.m_nType == Queue[0].m_nType) == match)
            {
                // Only horizontal distance counts: a dish at x 1.50 and an animal at x 1.45 are
                // 0.05 apart, inside the default 0 to 0.07.
                float distance = Math.Abs(food.transform.position.x - Queue[0].transform.position.x);
                if (distance >= from && distance <= to)
                {
                    Do(tap);
                    // One frame runs after the tap, so its score and grade are on screen when the
                    // caller asserts.
                    Engine.Run(Engine.deltaTime);
                    return;
                }
            }
            Engine.Run(Engine.deltaTime);
        }
        throw new Exception("no dish came to tap");
    }

    // Two perfect taps (21 points), then a wrong dish: the count-up runs.
    protected void PlayAndLose()
    {
        StartRound();
        Tap();
        Tap();
        // The wrong dish may be up to 0.3 away so that it is found quickly, and the 8-second wait
        // lets the game-over count-up finish.
        Tap(match: false, to: 0.3f);
        Do("wait 8");
    }

    static int FreePort()
    {
        // Port 0 lets the system choose an unused port, which is read back and then freed for the
        // caller.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        server?.Stop();
        // File.Delete does not throw when the file was never written.
        File.Delete(prefs);
    }
}
