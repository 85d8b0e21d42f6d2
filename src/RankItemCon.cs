/*
 * One leaderboard row, filled field by field by its caller: number, name, score, background,
 * avatar with its platform tint, and a vertical position.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One leaderboard row.
/// </summary>
public class RankItemCon : MonoBehaviour
{
    public Image bgImage;
    public Text numberText;
    public Text nameText;
    public Text scoreText;
    public Image avatarImage;
    public Image platformImage;

    public void UpdateBGImage(Sprite _sprite, int _number)
    {
        bgImage.sprite = _sprite;
    }

    public void UpdateNumber(string _number)
    {
        numberText.text = _number;
    }

    public void UpdateName(string _name)
    {
        nameText.text = _name;
    }

    public void UpdateScore(string _score)
    {
        scoreText.text = _score;
    }

    public void UpdateAvatar(Sprite _avatar, Color _platformColor)
    {
        avatarImage.sprite = _avatar;
        platformImage.color = _platformColor;
    }

    public void UpdatePosition(float _y)
    {
        // Only the y of the anchored position changes, so rows keep their horizontal place when
        // stacked.
        RectTransform rect = (RectTransform)transform;
        rect.anchoredPosition = new Vector2(rect.anchoredPosition.x, _y);
    }
}
