using UnityEngine;

/// <summary>
/// The scene's sound player: one source for the music, one for the effects.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public static AudioManager instance;

    public AudioSource bgmSource;
    public AudioSource effectSource;

    public AudioClip bgmMain;
    public AudioClip bgmGame;
    public AudioClip bgmGame1;
    //音效，按名字播放
    public AudioClip[] effectClips;

    void Awake()
    {
        instance = this;
    }

    void Start()
    {
        // The main theme starts with the game; GameController.UpdateMusicState stops it when music
        // is off.
        bgmSource.clip = bgmMain;
        bgmSource.Play();
    }

    public void PalyBgm()
    {
        bgmSource.Play();
    }

    public void StopBgm()
    {
        bgmSource.Stop();
    }

    public void ChangeBgmToMain()
    {
        bgmSource.clip = bgmMain;
    }

    public void ChangeBgmToGame()
    {
        bgmSource.clip = bgmGame;
    }

    //15级后的音乐
    public void ChangeGameBgm1()
    {
        bgmSource.clip = bgmGame1;
    }

    public void PlayEffect(string _name)
    {
        for (int i = 0; i < effectClips.Length; i++)
        {
            if (effectClips[i].name == _name)
            {
                GlobleData.Instance().PlayEffect(effectSource, effectClips[i]);
                return;
            }
        }
    }
}
