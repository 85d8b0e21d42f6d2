/*
 * Shows the player ranked just ahead of the local player, read from GlobleData.formerInfo, which
 * CanvasRankCon fills in after the self-rank request.
 */
using UnityEngine;
using UnityEngine.U2D;
using UnityEngine.UI;

public class FormerCon : MonoBehaviour
{
    public SpriteAtlas avatarAtlas;
    public Text rank;
    public Image avatarImage;
    public Text rolename;
    public Text score;
    
    /// <summary>
    /// The avatar sprite name is built as "H_" plus the stored avatar id, the same scheme the rank
    /// panel uses. Rank shows 0 when the stored info came from a missing preUser.
    /// </summary>
    public void UpdateFormerInfo()
    {
        rank.text = GlobleData.Instance().formerInfo.rank.ToString();
        string avatarName = string.Format("H_{0}", GlobleData.Instance().formerInfo.avatar);
        avatarImage.sprite = avatarAtlas.GetSprite(avatarName);
        rolename.text = GlobleData.Instance().formerInfo.name;
        score.text = GlobleData.Instance().formerInfo.score;
    }

    public void ShowSelf()
    {
        gameObject.SetActive(true);
    }
    public void HideSelf()
    {
        gameObject.SetActive(false);
    }
}
