/*
 * Runs the start screen: it shows the stored best score and cycles a looping cat image from a
 * Chinese or English sprite list. The Event methods choose which sound to play by checking whether
 * the animator is in the start-to-game transition.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.U2D;

public class CanvasStartCon : MonoBehaviour
{
    public Animator animator;
    public Text scoreText;
    int catImageIndex = 0;
    public Image catImage;
    public Sprite[] listCat_cn;
    public Sprite[] listCat_en;
    
	void Start ()
    {
        scoreText.text = GlobleData.Instance().historyScore.ToString();
        catImageIndex = 0;
        // Starts at once and repeats every half second for as long as this component is alive.
        InvokeRepeating("PlayCatAni", 0.0f, 0.5f);
    }

    public void ShowStartCanvas()
    {
        scoreText.text = GlobleData.Instance().historyScore.ToString();
        gameObject.SetActive(true);
    }

    public void HideStartCanvas()
    {
        gameObject.SetActive(false);
    }

    public void EventPlayEffect1()
    {
        // The sound plays only during the "C_Star_To_Game" transition. Other states are silent.
        if(animator.GetCurrentAnimatorStateInfo(0).IsName("C_Star_To_Game"))
        {
            AudioManager.instance.PlayEffect("3");
        }
        else
        {

        }
        
    }

    public void EventPlayByeEffect()
    {
        // The reverse of the other checks: this sound plays in every state except the
        // start-to-game transition.
        if (animator.GetCurrentAnimatorStateInfo(0).IsName("C_Star_To_Game"))
        {

        }
        else
        {
            AudioManager.instance.PlayEffect("4");
        }
    }

    public void EventPlayEffect2()
    {
        if(animator.GetCurrentAnimatorStateInfo(0).IsName("C_Star_To_Game"))
        {
            AudioManager.instance.PlayEffect("2");
        }
        else
        {

        }
    }

    public void EventPlayEffect3()
    {

    }

    /// <summary>
    /// The index is incremented before it is used, so the first frame shown is index 1. With three
    /// sprites the order is 1, 2, 0, 1… The index is shared by both lists but checked against the
    /// current language's length.
    /// </summary>
    void PlayCatAni()
    {
        catImageIndex ++;
        if(GlobleData.Instance().isChinese)
        {
            if (catImageIndex >= listCat_cn.Length)
                catImageIndex = 0;
            catImage.sprite = listCat_cn[catImageIndex];
        }
        else
        {
            if (catImageIndex >= listCat_en.Length)
                catImageIndex = 0;
            catImage.sprite = listCat_en[catImageIndex];
        }
        
    }
}
