/*
 * Plays sound effects through the shared AudioManager and, in EventGo, starts a second sound
 * before running every listener attached to eventGo.
 */
using UnityEngine;
using UnityEngine.Events;

public class CDTimeAni : MonoBehaviour
{
    public UnityEvent eventGo;
    public void EventEffect()
    {
        AudioManager.instance.PlayEffect("11");
    }
    public void EventGo()
    {
        AudioManager.instance.PlayEffect("12");
        eventGo.Invoke();
    }
}
