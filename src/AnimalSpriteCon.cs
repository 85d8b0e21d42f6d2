/*
 * Walks one animal sprite toward a target point at a fixed speed and animates it by swapping atlas
 * frames on a timer. The Start methods and Update share targetPos and isMove. Update steps the
 * transform while isActive; on arrival it snaps, switches to the idle loop and runs the one-shot
 * move callback. Each In* method picks a frame range and period, then restarts PlayAniRepeat
 * through InvokeRepeating.
 */
using UnityEngine;
using UnityEngine.U2D;
using System;

public class AnimalSpriteCon : MonoBehaviour
{
	[HideInInspector] public int m_nType;
	[HideInInspector] public Vector2 targetPos;
	public float moveSpeed;
	[HideInInspector] public bool isMove;
	private bool isFoodPosition;
	[HideInInspector] public bool isActive;


	public SpriteRenderer _renderer;

	private Action action_move;
	private Action action_ani;

	[HideInInspector] public MoveSpriteCon _food;

	public SpriteAtlas spriteAtlas;

	private int aniType;
	private int curFrameNum;
	private int startFrameNum;
	private int aniFrameNum;
	private int aniPlayNum;
	private int curAniPlayNum;

	void Start ()
	{
		this.isFoodPosition = false;
		this.isMove = false;
	}

	void Update () 
	{
		if(!isActive)
		{
			return;
		}

		if(this.isMove)
		{
			// Reading into a Vector2 drops z, so the writes below put z at 0.
			Vector2 moveFirstPos = this.gameObject.transform.position;

			Vector2 moveDirVec = this.targetPos - moveFirstPos;
			moveDirVec.Normalize();

			float curMoveDis = this.moveSpeed * Time.deltaTime;
			Vector2 movePos = moveFirstPos + moveDirVec * curMoveDis;

			// Snaps once the next step lands within 1.1 steps of the target: speed 5 at 0.02 s a
			// frame gives 0.1 a step, so landing nearer than 0.11 finishes the move.
			if(Vector2.Distance(movePos, this.targetPos) < curMoveDis * 1.1f)
			{
				this.gameObject.transform.position = this.targetPos;
				this.isMove = false;
				InIdle();
				// Cleared before the call, so the callback runs once for each arrival and a move that
				// it starts keeps its own callback.
				Action ac = this.action_move;
				this.action_move = null;
				if(ac != null)
				{
					ac();
				}
			}
			else
			{
				this.gameObject.transform.position = movePos;
			}
		}
	}
	
	public void UpdateType(int _type)
	{
		this.m_nType = _type;

	}

	public void StartNewAnimalMove(Vector2 _tarPos, Action _ac)
	{
		this.isMove = true;
		this.targetPos = _tarPos;
		this.action_move = _ac;
		InMoveAni();
	}

	public void UpdateTargetPos(Vector2 _tarPos, int _positionNum)
	{
		this.isMove = true;

		// isCouldGetFood reports true only when the animal has stopped at position 6.
		if(_positionNum == 6)
		{
			this.isFoodPosition = true;
		}
		else
		{
			this.isFoodPosition = false;
		}

		// action_move is kept, so a pending StartNewAnimalMove callback still fires on this
		// arrival.
		this.targetPos = _tarPos;

		InMoveAni();
	}

	public bool isCouldGetFood()
	{
		return (!this.isMove && this.isFoodPosition);
	}


	public void StartFinishlMove(Vector2 _tarPos, Action _ac)
	{
		// The current animation keeps playing; no move loop starts.
		this.isMove = true;
		this.targetPos = _tarPos;
		this.action_move = _ac;
	}


	public void UpdateOrderInLayer(int _layer)
	{
		this._renderer.sortingOrder = _layer;
	}

	public void StopAnimation()
	{
		this.isFoodPosition = false;

		this.action_ani = null;
		this.CancelInvoke();
	}


	public void InMoveAni()
	{
		this.aniType = 1;
		this.curFrameNum = 0;
		this.startFrameNum = 1;
		this.aniFrameNum = 4;
		// -1 turns off the pass count, so the loop never stops itself.
		this.aniPlayNum = -1;

		this.CancelInvoke();
		InvokeRepeating("PlayAniRepeat", 0, 0.1f);
	}

	public void InIdle()
	{
		this.aniType = 2;
		this.curFrameNum = 0;
		this.startFrameNum = 1;
		this.aniFrameNum = 2;
		this.aniPlayNum = -1;
		
		this.CancelInvoke();
		InvokeRepeating("PlayAniRepeat", 0, 0.2f);
	}
	
	public void InGetFood(Action _ac)
	{
        string soundName = string.Format("7_{0}", this.m_nType);
        AudioManager.instance.PlayEffect(soundName);

		this.action_ani = _ac;
		this.aniType = 3;
		this.curFrameNum = 0;
		this.startFrameNum = 1;
		this.aniFrameNum = 2;
		// Ticks show 02, 01, 02, 01; the fourth tick, about 0.3 s in, ends the second pass,
		// cancels the timer and runs action_ani.
		this.aniPlayNum = 2;
		this.curAniPlayNum = 0;
		
		this.CancelInvoke();
		InvokeRepeating("PlayAniRepeat", 0, 0.1f);
	}

	public void InLeave()
	{
		this.aniType = 3;
		this.curFrameNum = 0;
		this.startFrameNum = 3;
		this.aniFrameNum = 4;
		this.aniPlayNum = -1;
		
		this.CancelInvoke();
		InvokeRepeating("PlayAniRepeat", 0, 0.2f);
	}

	public void InLose()
	{
		this.aniType = 4;
		this.curFrameNum = 0;
		this.startFrameNum = 1;
		this.aniFrameNum = 2;
		this.aniPlayNum = -1;
		
		this.CancelInvoke();
		InvokeRepeating("PlayAniRepeat", 0, 0.2f);
	}

	private void PlayAniRepeat()
	{
		this.curFrameNum ++;
		if(this.curFrameNum >= this.aniFrameNum && this.aniPlayNum > 0)
		{
			this.curAniPlayNum ++;

			if(this.curAniPlayNum >= this.aniPlayNum)
			{
				this.CancelInvoke();
				if(this.action_ani != null)
				{
					this.action_ani();
				}
				this.action_ani = null;
			}
		}

		// The increment comes first, so InLeave (start 3, four frames) shows 04, 05, 06, 03 in
		// turn.
		this.curFrameNum = (int)Mathf.Repeat(this.curFrameNum, this.aniFrameNum);

		string spriteName = string.Format("animal{0}_{1}_{2:D2}", this.m_nType, this.aniType, this.curFrameNum + this.startFrameNum);

		_renderer.sprite = spriteAtlas.GetSprite(spriteName);
	}
}
