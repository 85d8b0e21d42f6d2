/*
 * Drives the leaderboard panel: it shows the local player's name and avatar, then fetches the top
 * list and the player's own rank from GlobleData. LoadData picks between a network fetch and a "no
 * network" tip. BeginLoadData waits for any submission to finish and then sends both requests. The
 * list callback hands the JSON array to LoadRankData, which reuses, creates or destroys row
 * objects to match the data. The self-rank callback fills the "me" fields and stores the player
 * ranked just ahead in GlobleData. Every outcome shows a language-specific tip that HideLoadTip
 * hides one second later.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;
using UnityEngine.U2D;

public class CanvasRankCon : MonoBehaviour
{
    public GameObject pre_rankItem;
    public RectTransform viewContent;
    public RectTransform viewTran;
    public GameObject loadTip;
    public Sprite[] itemBGSprite;
    public Color[] platformSpriteColor;
    public SpriteAtlas avatarAtlas;
    public Text me_Number;
    public Text me_name;
    public Text me_score;
    public Image me_avatar;

    public float rankItemHeight = 100;

    /// <summary>
    /// Row controllers in display order; index i holds rank i + 1. Rows are kept between loads so a
    /// refresh reuses them rather than rebuilding.
    /// </summary>
    List<RankItemCon> list_rankItem = new List<RankItemCon>();

    public Animator ani_update;

    public GameObject objTip;
    public Text textTip;
    public Image imageTip;
    public Sprite[] tipSprites;
    
    void Start ()
    {
    }

    /// <summary>
    /// The name is only overwritten when one is stored, so an empty userName leaves whatever text
    /// the label already has. The panel is activated before LoadData because a coroutine cannot be
    /// started on an inactive GameObject.
    /// </summary>
    public void ShowSelf()
    {
        if(GlobleData.Instance().userName.Length > 0)
        {
            me_name.text = GlobleData.Instance().userName;
        }

        string avatarName = string.Format("H_{0}", GlobleData.Instance().avatarID);
        me_avatar.sprite = avatarAtlas.GetSprite(avatarName);

        gameObject.SetActive(true);

        LoadData();
    }

    /// <summary>
    /// Each branch ends in a visible result: either the load coroutine or an immediate tip. Chinese
    /// shows a sprite from tipSprites, and other languages show plain text.
    /// </summary>
    void LoadData()
    {
        if (GlobleData.Instance().isNetwork())
        {
            StartCoroutine("BeginLoadData");
        }
        else
        {
            if (GlobleData.Instance().isChinese)
            {
                imageTip.sprite = tipSprites[0];
                imageTip.gameObject.SetActive(true);
                textTip.gameObject.SetActive(false);
            }
            else
            {
                imageTip.gameObject.SetActive(false);
                textTip.gameObject.SetActive(true);
                textTip.text = "No network!";
            }
            objTip.SetActive(true);
            StartCoroutine("HideLoadTip");
        }
    }

    /// <summary>
    /// The spinner stays on until one of the list callback's paths turns it off, after either
    /// success or failure.
    /// </summary>
    IEnumerator BeginLoadData()
    {
        loadTip.SetActive(true);
        // Waiting until isSumbiting is false keeps the fetch from running while a score submission
        // is still in progress.
        yield return new WaitUntil(()=> {
            return GlobleData.Instance().isSumbiting == false;
        });

        // Sends the fixed arguments 100 and 0. On success the "data" array goes to LoadRankData as
        // a separate coroutine so the rows can be built over several frames.
        GlobleData.Instance().GetRankData(100, 0, (_result, _data) =>
        {
            if (_result)
            {
                JSONNode recvParams = JSON.Parse(_data);
                var _rankData = recvParams["data"].AsArray;

                StartCoroutine(LoadRankData(_rankData));
            }
            else
            {
                if (GlobleData.Instance().isChinese)
                {
                    imageTip.sprite = tipSprites[2];
                    imageTip.gameObject.SetActive(true);
                    textTip.gameObject.SetActive(false);
                }
                else
                {
                    imageTip.gameObject.SetActive(false);
                    textTip.gameObject.SetActive(true);
                    textTip.text = "Load failure!";
                }
                objTip.SetActive(true);
                StartCoroutine("HideLoadTip");
                loadTip.SetActive(false);
            }
        });

        // Sent right after the list request, without waiting for it, so the two callbacks can
        // arrive in either order. Failure here changes nothing on screen.
        GlobleData.Instance().RequestSelfRank((_result, _data) =>
        {
            if (_result)
            {
                JSONNode recvParams = JSON.Parse(_data);
                int _num = int.Parse(recvParams["rank"]);
                me_Number.text = recvParams["rank"];
                me_score.text = recvParams["user"]["score1"];

                // If the server's score differs from the stored history score, the stored value is
                // replaced with the server's, whether it is higher or lower.
                int selfScore = int.Parse(recvParams["user"]["score1"]);
                if(selfScore != GlobleData.Instance().historyScore)
                {
                    GlobleData.Instance().UpdateHistoryScore(selfScore);
                }

                RoleRankInfo info = new RoleRankInfo();

                // A missing preUser is detected by its text containing "null", which gives rank 0.
                // Otherwise the entry just ahead is stored: self rank 7 stores rank 6 with that
                // player's score, name and icon. FormerCon later displays this info.
                string checkPre = recvParams["preUser"];
                if(checkPre.Contains("null"))
                {
                    info.rank = 0;
                }
                else
                {
                    info.rank = _num - 1;
                    info.score = recvParams["preUser"]["score1"];
                    info.name = recvParams["preUser"]["name"];
                    info.avatar = recvParams["preUser"]["icon"];
                }

                GlobleData.Instance().UpdateFormerInfo(info);
            }
        });
    }

    /// <summary>
    /// Builds one row per frame. Extra rows from a longer previous list are destroyed from the end
    /// first. For example, 30 old rows and 25 entries removes rows 29 down to 25, then reuses rows
    /// 0 to 24.
    /// </summary>
    IEnumerator LoadRankData(JSONArray _rankData)
    {
        if (list_rankItem.Count > _rankData.Count)
        {
            for (int i = 0, iLen = list_rankItem.Count - _rankData.Count; i < iLen; i++)
            {
                int _itemIndex = list_rankItem.Count - 1;
                Destroy(list_rankItem[_itemIndex].gameObject);
                list_rankItem.RemoveAt(_itemIndex);
            }
        }

        for (int i = 0; i < _rankData.Count; i++)
        {
            RankItemCon _item;
            if (i < list_rankItem.Count)
            {
                _item = list_rankItem[i];
            }
            else
            {
                GameObject _itemObj = Instantiate(pre_rankItem, viewContent);
                _item = _itemObj.GetComponent<RankItemCon>();
                _item.transform.localScale = Vector3.one;
                list_rankItem.Add(_item);
            }

            int _number = i + 1;
            // Clamping gives the top three ranks their own background and color, and every lower
            // rank shares index 3. For example, i = 7 (rank 8) uses index 3, so itemBGSprite and
            // platformSpriteColor each need at least four entries.
            int _bgindex = Mathf.Clamp(i, 0, 3);
            _item.UpdateBGImage(itemBGSprite[_bgindex], _number);
            _item.UpdateNumber(_number.ToString());
            _item.UpdateName(_rankData[i]["name"]);
            _item.UpdateScore(_rankData[i]["score1"]);
            string _avatar = _rankData[i]["icon"];
            string avatarName = string.Format("H_{0}", _avatar);
            Sprite _avatarSprite = avatarAtlas.GetSprite(avatarName);
            Color _platColor = platformSpriteColor[_bgindex];
            _item.UpdateAvatar(_avatarSprite, _platColor);
            // Rows are stacked downward from y = 0 by rankItemHeight. With a height of 100, row i
            // = 2 sits at -200.
            _item.UpdatePosition(-i * rankItemHeight);
            yield return new WaitForEndOfFrame();
        }

        // The content is never shorter than the viewport. For example, 3 rows × 100 = 300 becomes
        // 800 inside an 800-tall view, so a short list still fills the scroll area.
        float contentHeight = _rankData.Count * rankItemHeight;
        contentHeight = Mathf.Max(contentHeight, viewTran.rect.size.y);
        viewContent.sizeDelta = new Vector2(viewContent.sizeDelta.x, contentHeight);

        if (GlobleData.Instance().isChinese)
        {
            imageTip.sprite = tipSprites[1];
            imageTip.gameObject.SetActive(true);
            textTip.gameObject.SetActive(false);
        }
        else
        {
            imageTip.gameObject.SetActive(false);
            textTip.gameObject.SetActive(true);
            textTip.text = "Load success!";
        }
        objTip.SetActive(true);
        StartCoroutine("HideLoadTip");
        loadTip.SetActive(false);
        yield return null;
    }

    /// <summary>
    /// Only hides the tip object. Each show starts a fresh copy, so overlapping calls can hide a
    /// newer tip early.
    /// </summary>
    IEnumerator HideLoadTip()
    {
        yield return new WaitForSeconds(1);
        objTip.SetActive(false);
    }

    public void HideSelf()
    {
        gameObject.SetActive(false);
    }

    /// <summary>
    /// Replays the refresh button animation from frame 0 and then repeats the same load path as
    /// opening the panel.
    /// </summary>
    public void UpdateRankData()
    {
        ani_update.Play("btn_set_click", 0, 0);
        LoadData();
    }
    
    public void OnClickPrivacyPolicy()
    {
        GlobleData.Instance().OpenPrivacyPolicyURL();
    }
}
