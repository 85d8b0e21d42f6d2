using UnityEngine;
using System;

/// <summary>
/// A dish on the belt. It rides the quadratic Bezier through the ActionBezier on its own object.
/// </summary>
public class MoveSpriteCon : MonoBehaviour
{
    [HideInInspector] public int m_nType;
    public SpriteRenderer _renderer;
    //食物图片，下标为类型-1
    public Sprite[] foodSprites;

    public void UpdateType(int _type)
    {
        m_nType = _type;
        _renderer.sprite = foodSprites[_type - 1];
    }

    public void StartMove(float _time, Vector2 _start, Vector2 _mid, Vector2 _end, Action _ac)
    {
        GetComponent<ActionBezier>().StartBezier2Move(_time, _start, _mid, _end, _ac);
    }

    public void StopActionMove()
    {
        GetComponent<ActionBezier>().StopAction();
    }
}
