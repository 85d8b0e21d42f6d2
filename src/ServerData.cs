/*
 * Each request's URL or form is built from serverUrl and the player's uid, which Awake loads or
 * creates, and is handed to the SendRequest coroutine. The GET calls pass the response body to
 * their callback. The POST calls pass only whether they succeeded.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// The game's client of its leaderboard server, over HTTP. Each request runs in a coroutine, so its
/// callback runs on the game's frame loop; every failure answers false.
/// </summary>
public class ServerData : MonoBehaviour
{
    /// <summary>
    /// The PlayerPrefs key under which the player's id is stored.
    /// </summary>
    public const string key_uid = "uid";

    //排行榜服务器地址，启动时可设置
    public static string serverUrl = "http://127.0.0.1:5080/";

    public string uid;

    void Awake()
    {
        // The player's id is made once and kept.
        uid = PlayerPrefs.GetString(key_uid, string.Empty);
        // An empty string means no id has been saved yet.
        if (uid.Length == 0)
        {
            // The "N" format gives 32 hex digits without hyphens.
            uid = Guid.NewGuid().ToString("N");
            PlayerPrefs.SetString(key_uid, uid);
        }
    }

    public void GetRankData(string _rankType, int _limit, int _offset, Action<bool, string> _ac)
    {
        // For example, GetRankData("all", 50, 0) requests serverUrl +
        // "rank?type=all&limit=50&offset=0".
        string url = serverUrl + "rank?type=" + _rankType + "&limit=" + _limit + "&offset=" + _offset;
        StartCoroutine(SendRequest(UnityWebRequest.Get(url), _ac));
    }

    public void GetSelfRankData(string _rankType, Action<bool, string> _ac)
    {
        string url = serverUrl + "self?type=" + _rankType + "&uid=" + uid;
        StartCoroutine(SendRequest(UnityWebRequest.Get(url), _ac));
    }

    public void SubmitToServer(string _rankType, int _score, int _level, string _extra, string _name, int _avatar, Action<bool> _ac)
    {
        WWWForm form = NewForm(_rankType);
        form.AddField("score", _score);
        form.AddField("level", _level);
        form.AddField("extra", _extra);
        form.AddField("name", _name);
        form.AddField("icon", _avatar);
        // The response body is dropped, so the caller learns only success or failure.
        StartCoroutine(SendRequest(UnityWebRequest.Post(serverUrl + "submit", form), (result, data) => _ac(result)));
    }

    public void SubmitNameAvatar(string _rankType, string _name, int _avatar, Action<bool> _ac)
    {
        WWWForm form = NewForm(_rankType);
        form.AddField("name", _name);
        form.AddField("icon", _avatar);
        StartCoroutine(SendRequest(UnityWebRequest.Post(serverUrl + "name", form), (result, data) => _ac(result)));
    }

    public void SubmitWakeUp(string _channel)
    {
        WWWForm form = NewForm(string.Empty);
        form.AddField("channel", _channel);
        // No callback is given, so the wake-up's result goes unseen.
        StartCoroutine(SendRequest(UnityWebRequest.Post(serverUrl + "wakeup", form), null));
    }

    WWWForm NewForm(string _rankType)
    {
        WWWForm form = new WWWForm();
        form.AddField("type", _rankType);
        form.AddField("uid", uid);
        return form;
    }

    IEnumerator SendRequest(UnityWebRequest _request, Action<bool, string> _ac)
    {
        // The using block disposes the request once the callback has run, on either path.
        using (_request)
        {
            // A request that takes more than 10 seconds ends as a failure.
            _request.timeout = 10;
            yield return _request.SendWebRequest();

            // Only Result.Success counts. An HTTP error status or a connection error gives the
            // callback false with the error text.
            if (_request.result == UnityWebRequest.Result.Success)
            {
                _ac?.Invoke(true, _request.downloadHandler.text);
            }
            else
            {
                Debug.Log("请求失败:" + _request.error);
                _ac?.Invoke(false, _request.error);
            }
        }
    }
}
