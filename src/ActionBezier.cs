/*
 * Moves this object's transform along a quadratic or cubic Bezier curve over a set duration, one
 * frame at a time. A Start method stores the control points, duration and callback and sets
 * isMove. Update then advances elapsed time, evaluates the curve at elapsed/duration and writes
 * the position. When the duration is reached it snaps to the last control point and fires the
 * callback. Only one move runs at a time, since each Start call overwrites the shared fields.
 */
using UnityEngine;
using System;

//贝塞尔曲线 

public class ActionBezier : MonoBehaviour 
{
	private enum MoveType
	{
		two,
		three,
	}

	/// <summary>
	/// Gates Update; StopAction clears it but keeps finishAc, which the next Start call replaces
	/// without running it.
	/// </summary>
	private bool isMove;
	private MoveType type;
	private float moveTime;
	private float curTime;

	private Vector3 controlVec_0;
	private Vector3 controlVec_1;
	private Vector3 controlVec_2;
	private Vector3 controlVec_3;

	private Action finishAc;

	public void StopAction()
	{
		this.isMove = false;
	}
	public void StartBezier2Move(float _time, 
	                             Vector3 p0, Vector3 p1, Vector3 p2, 
	                             Action _ac)
	{
		this.isMove = true;
		this.type = MoveType.two;
		this.curTime = 0;
		this.moveTime = _time;
		this.controlVec_0 = p0;
		this.controlVec_1 = p1;
		this.controlVec_2 = p2;  
		this.finishAc = _ac;
	}

	public void StartBezier3Move(float _time, 
	                             Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3, 
	                            Action _ac)
	{
		this.isMove = true;
		this.type = MoveType.three;
		this.curTime = 0;
		this.moveTime = _time;
		this.controlVec_0 = p0;
		this.controlVec_1 = p1;
		this.controlVec_2 = p2;  
		this.controlVec_3 = p3;
		this.finishAc = _ac;
	}

	private void Update () 
	{

		if(!this.isMove)
		{
			return;
		}

		this.curTime += Time.deltaTime;

		// A duration of zero or less ends the move on the first Update and skips the curve.
		if(this.curTime >= this.moveTime)
		{
			// Ends on p2 or p3, then runs the callback once; the callback may start the next move.
			this.transform.position = this.type == MoveType.two ? this.controlVec_2 : this.controlVec_3;
			this.isMove = false;
			Action ac = this.finishAc;
			this.finishAc = null;
			if(ac != null)
			{
				ac();
			}
		}
		else
		{
			// Stays below 1 in this branch, so the evaluated point never passes the end point.
			float moveRate = this.curTime / this.moveTime;

			Vector3 reV;
			if(this.type == MoveType.two)
			{
				reV = CalculateQuadraticBezierPoint(moveRate,  

				                                          controlVec_0,
				                                          controlVec_1,
				                                          controlVec_2);
			}
			else
			{
				reV = CalculateCubicBezier3Point(moveRate,  
					
					controlVec_0,
					controlVec_1,
					controlVec_2,
					controlVec_3);
			}

			this.transform.position = reV;
		}
	}


	
	private Vector3 CalculateQuadraticBezierPoint (float t, 
	                                           Vector3 p0, Vector3 p1, Vector3 p2) 
	{
		// These are the degree-two Bernstein weights: at t = 0.5 they are 0.25, 0.5 and 0.25, so
		// the point lies midway between p1 and the midpoint of p0 and p2.
		float u = 1-t;
		float tt = t*t;
		float uu = u*u;
		
		Vector3 p = (uu * p0);
		p += (2 * u * t * p1);
		p += (tt * p2);

		return p;
	}


	private Vector3 CalculateCubicBezier3Point (float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3) 
	{

		// At t = 0.5 the weights are 0.125, 0.375, 0.375 and 0.125; they always sum to 1, so for t
		// between 0 and 1 the point stays inside the hull of the four points.
		float u = 1-t;
		float tt = t*t;
		float uu = u*u;
		float uuu = uu*u;
		float ttt = tt*t;
		
		Vector3 p = uuu * p0;
		p += 3*uu*t*p1;
		p += 3*u*tt*p2;
		p += ttt*p3;
		
		return p;
	}

}
