/*
 * Fills and animates the game-over or level-passed panel from the results held in the GlobleData
 * singleton. ShowGameOver writes the texts, lines up the best-score image, and either submits the
 * score through EditNameFinish or first asks for a name. It then counts the score up with
 * ScoreJumpAni. EditNameFinish shows a one-second tip for the submit result, and on success
 * UpdateFormerInfo fetches the player's rank and stores the player ranked just above. isSumbiting
 * stays true from submit until the submit fails or the rank reply arrives.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CanvasGameOver : MonoBehaviour {
    public Text scoreText;				//分数文本
    public Text bestScore;              //最高分数文本
    public Text comboText;				//连击数文本
    public Text levelText;              //关卡文本
    public RectTransform bestImageRect; //图片位置
    public GameObject gameOver;         //结束UI
    public GameObject passState;        //过关
    public CanvasNameCon nameCon;
    
    private bool isNewScore;            
    public GameObject newScoreObj;
    private int tScore;                 //分数数值
    private float targetScorePre;       //动画过程

    public GameObject objTip;
    public Text textTip;
	public Image textTip_cn;
    public Sprite[] tipSprites;

    public void ShowGameOver() {
        gameObject.SetActive(true);
        isNewScore = GlobleData.Instance().IsNewScore();
        newScoreObj.SetActive(false);

        //分数初始化
        bestScore.text = ":"+GlobleData.Instance().historyScore.ToString();
        comboText.text = GlobleData.Instance().m_nCombo.GetValue().ToString();
        levelText.text = GlobleData.Instance().m_nLevel.ToString();
        
        passState.SetActive(GlobleData.Instance().m_bIsPassGame);
        gameOver.SetActive(!GlobleData.Instance().m_bIsPassGame);
        //修改best分数位置
        float left = -bestScore.preferredWidth * 0.5f;
        bestImageRect.anchoredPosition = new Vector2(left, bestImageRect.anchoredPosition.y);

        // Only a player with a stored name submits right away; otherwise the name panel is shown
        // first.
        if (GlobleData.Instance().userName.Length > 0) {
            EditNameFinish();
        } else {
            nameCon.ShowSelf(false);
        }

        tScore = GlobleData.Instance().m_nScore.GetValue();
        // Scores under 20 appear at once; larger ones count up from 0.
        if(tScore < 20) {
            scoreText.text = tScore.ToString();
        } else {
            scoreText.text = "0";
            targetScorePre = 0;

			// The first tick comes after 0.8 s, then one every 0.05 s, each adding 0.05 to the
			// progress, so the count takes about 20 ticks.
			InvokeRepeating ("ScoreJumpAni", 0.8f, 0.05f);
		}
	
    }

    public void EditNameFinish(){
        //更新排行榜分数(设置)
        GlobleData.Instance().UpdateScore();

        if(GlobleData.Instance().isSumbit){
            // Set before the async call and cleared either in the failure branch or in
            // UpdateFormerInfo's callback, so it also covers the rank request.
            GlobleData.Instance().isSumbiting = true;
            //提交分数
            GlobleData.Instance().SumbitScore((bool result)=>{
                if(result){
                    //提交成功
                    Debug.Log("提交成功");
                    GlobleData.Instance().isSumbit = false;

                    if (GlobleData.Instance().isChinese){
						// Chinese players see sprite 0 (success) or 1 (failure) instead of the
						// English text.
						textTip_cn.sprite = tipSprites[0];
						textTip_cn.gameObject.SetActive(true);
						textTip.gameObject.SetActive(false);
					} else {
						textTip.text = "Submit success!";
						textTip_cn.gameObject.SetActive(false);
						textTip.gameObject.SetActive(true);
					}

                    objTip.SetActive(true);
                    StartCoroutine("HideTip");
                    UpdateFormerInfo();
                }else{
                    //提交失败
                    Debug.Log("提交失败了");
                    if (GlobleData.Instance().isChinese){
						textTip_cn.sprite = tipSprites[1];
						textTip_cn.gameObject.SetActive(true);
						textTip.gameObject.SetActive(false);
					} else {
						textTip.text = "Submit failure!";
						textTip_cn.gameObject.SetActive(false);
						textTip.gameObject.SetActive(true);
					}
                    objTip.SetActive(true);
                    StartCoroutine("HideTip");
                    GlobleData.Instance().isSumbiting = false;
                }
            });
        }
    }

    IEnumerator HideTip(){
        yield return new WaitForSeconds(1.0f);
        objTip.SetActive(false);
    }

    //排行榜信息
    private void UpdateFormerInfo(){
        GlobleData.Instance().RequestSelfRank((bool _result,string _data)=>{
            GlobleData.Instance().isSumbiting = false;
            if(_result){
                SimpleJSON.JSONNode data = SimpleJSON.JSON.Parse(_data);
                // int.Parse throws if rank or score1 is not an integer, which ends this callback
                // before anything is stored.
                int selfRank = int.Parse(data["rank"]);

                int score = int.Parse(data["user"]["score1"]);
                // Keeps the local best in step with the server's score.
                if (score != GlobleData.Instance().historyScore) {
                    GlobleData.Instance().UpdateHistoryScore(score);
                }

                RoleRankInfo info= new RoleRankInfo();
                string _tStr = data["preUser"];
                // A preUser that reads as null means nobody ranks above, so rank is 0 and the
                // other fields keep their defaults; otherwise own rank 5 gives the preceding
                // player rank 4.
                if(_tStr.Contains("null")){
                    info.rank = 0;
                }else{
                    info.rank = selfRank - 1;
                    info.score = data["preUser"]["score1"];
                    info.name = data["preUser"]["name"];
                    info.avatar = data["preUser"]["icon"];
                }

                GlobleData.Instance().UpdateFormerInfo(info);
            }
        });
    }

    private void ScoreJumpAni () {
        targetScorePre += 0.05f;
        if(targetScorePre >= 1) {
            scoreText.text = tScore.ToString();
            // Stops every Invoke on this component, ending the repeat.
            CancelInvoke ();
            newScoreObj.SetActive (isNewScore);
            if(isNewScore){
                AudioManager.instance.PlayEffect ("10");
            }

            // Only scores over 1000 may lead to a store review.
            if (tScore > 1000) {
                ShowEvalute ();
            }
		} else {
            // Shows the truncated share, e.g. 300 at progress 0.5 shows 150, with a tick sound
            // each step.
            int showScore = (int)(tScore * targetScorePre);
            scoreText.text = showScore.ToString ();
			AudioManager.instance.PlayEffect ("6");
		}
	}

    public void HideGameOver() {
        // Stops a count that is still running when the panel closes.
        CancelInvoke ();
        gameObject.SetActive (false);
        objTip.SetActive (false);
    }

    private void ShowEvalute() {
        if (GlobleData.Instance().IsShowEvalute()) {
            // Calls the iOS store review prompt, and only when IsShowEvalute allows it.
            UnityEngine.iOS.Device.RequestStoreReview();
        }
    }
}
