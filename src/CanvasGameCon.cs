/*
 * Runs the in-game HUD. A new game resets the shared score, combo and level data, and each graded
 * hit becomes score and combo. The level rises after a fixed count of hits. Score, best combo and
 * level live on GlobleData, while the running combo stays local in comboNumer. When the level
 * reaches m_nLevelMax the code sets the pass flag and calls delegate_pass_game.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasGameCon : MonoBehaviour
{
	public delegate void PassGame();
	public PassGame delegate_pass_game;


	public Text levelText;
	public Text comboText;
	public Text comboBigText;
	public Text scoreText;

	public int levelUpNumber = 5;
	private int curUpNumber;
	private MemoryInt comboNumer = new MemoryInt();

	public GameObject[] teamNumTip1;
	public GameObject[] teamNumTip2;


	public Animator ani_imageBg;
	public Animator ani_combo;
	public Animator ani_bigCombo;
	public Animator ani_score;

	void Start () 
	{
		UpdateTeamTipNum(0);
	}

	public void StartGame()
	{
		ResetData();
		this.curUpNumber = 0;

		ani_imageBg.Play("gameDesk_in", 0, 0f);
		ani_score.Play("Score_in", 0, 0f);
		Debug.Log("开始游戏～～～～");
	}

	public void GameOver()
	{
		ani_imageBg.Play("gameDesk_out", 0, 0f);
		ani_score.Play("Score_out", 0, 0f);
		ani_combo.SetBool("in", false);
		ani_combo.SetBool("out", true);
	}

	public void ResetData()
	{
		GlobleData.Instance().m_nLevel = 1;
		GlobleData.Instance().m_nScore.SetValue(0);
		GlobleData.Instance().m_nCombo.SetValue(0);
		GlobleData.Instance().m_bIsPassGame = false;
		// Starting at -1 means the first good hit brings the combo to 0, which UpdateCombo keeps
		// hidden.
		this.comboNumer.SetValue(-1);

		UpdateLevel();
		UpdateScore();
		UpdateTeamTipNum(0);
	}

	private void UpdateLevel()
	{
		this.levelText.text = "lv" + GlobleData.Instance().m_nLevel.ToString();
	}

	private void UpdateScore()
	{
		this.scoreText.text = GlobleData.Instance().m_nScore.GetValue().ToString();
	}

	private void UpdateCombo()
	{
		// Zero or less hides the combo display; a positive value shows it and replays the
		// big-combo animation.
		if(comboNumer.GetValue() <= 0)
		{
			ani_combo.SetBool("in", false);
			ani_combo.SetBool("out", true);

		}
		else
		{
			comboText.text = comboNumer.GetValue().ToString();
			comboBigText.text = comboNumer.GetValue().ToString();
			ani_combo.SetBool("in", true);
			ani_combo.SetBool("out", false);
			ani_bigCombo.Play("comboBig", 0, 0f);
		}
	}

	private void LostCombo()
	{
		this.comboNumer.SetValue(-1);
		UpdateCombo();
	}


	public void UpdateTeamTipNum(int _num)
	{
		for (int i = 0; i < teamNumTip1.Length; ++i)
		{
			// Shows the first _num tips in each array, so _num 2 lights indices 0 and 1;
			// teamNumTip2 must be at least as long as teamNumTip1.
			bool isActive = ((i + 1) <= _num);
			teamNumTip1[i].SetActive(isActive);
			teamNumTip2[i].SetActive(isActive);
		}
	}

	public void GameScore(GradeType _type)
	{
		if(_type == GradeType.perfect)
		{
			this.comboNumer.AddValue(1);
			UpdateCombo();
			// The bonus tracks the combo: from a reset, perfect hits score 10, 11, 12 as the combo
			// goes 0, 1, 2.
			GlobleData.Instance().m_nScore.AddValue(10 + this.comboNumer.GetValue());
			if(this.comboNumer.GetValue() > GlobleData.Instance().m_nCombo.GetValue())
			{
				GlobleData.Instance().m_nCombo.SetValue(this.comboNumer.GetValue());
			}

		}
		else if(_type == GradeType.best)
		{
			this.comboNumer.AddValue(1);
			UpdateCombo();
			GlobleData.Instance().m_nScore.AddValue(8 + this.comboNumer.GetValue());
			if(this.comboNumer.GetValue() > GlobleData.Instance().m_nCombo.GetValue())
			{
				GlobleData.Instance().m_nCombo.SetValue(this.comboNumer.GetValue());
			}
		}
		else
		{
			// Any other grade resets the combo to -1 yet still adds 5 points.
			LostCombo();
			GlobleData.Instance().m_nScore.AddValue(5);
		}
		UpdateScore();

		this.curUpNumber ++;

		// Every graded call counts, misses included, so with levelUpNumber 5 the level rises on
		// every fifth call.
		if(this.curUpNumber >= this.levelUpNumber)
		{
			this.curUpNumber = 0;
			GlobleData.Instance().m_nLevel ++;

			if(GlobleData.Instance().m_nLevel == 15)
			{
				AudioManager.instance.ChangeGameBgm1();
				if(GlobleData.Instance().isMusic)
				{
					AudioManager.instance.PalyBgm();
				}
			}

            // On reaching the cap the level text keeps its previous value.
            if (GlobleData.Instance().m_nLevel >= GlobleData.Instance().m_nLevelMax)
			{
                GlobleData.Instance().m_bIsPassGame = true;
				if(this.delegate_pass_game != null)
				{
                    this.delegate_pass_game();
				}
			}
			else
			{
				UpdateLevel();
			}
		}
	}
}
