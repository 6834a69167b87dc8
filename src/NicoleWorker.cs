/*
 * The worker figure on a NicoleBoat, which registers itself with its parent boat in Awake. The
 * boat then drives its show, hide, unpack and idle states. Rest time runs from Show or SetIdle
 * until Hide, adding up in TotalRestTime, which the boat checks at level end. The FastStand bonus
 * speeds up the unpack animation.
 */
using System;
using UnityEngine;

public class NicoleWorker : MonoBehaviour
{
	public string m_Direction;

	private Animator m_Animator;

	private float m_Speed;

	private bool m_Unpacking;

	private float m_StartRestTime;

	private float m_TotalRestTime;

	public float TotalRestTime
	{
		get
		{
			return this.m_TotalRestTime;
		}
	}

	protected void Awake()
	{
		this.m_Speed = 1f;
		this.m_Animator = base.GetComponent<Animator>();
		// The parent must carry a NicoleBoat; registering here gives the boat's Start its
		// m_NicoleWorker.
		base.transform.parent.GetComponent<NicoleBoat>().ConnectNicoleDummy(this);
	}

	protected void Start()
	{
		this.m_TotalRestTime = 0f;
		Singleton<EventManager>.Instance.Bind(GameEvent.BonusFastStand, this, delegate(object param)
		{
			this.OnBonusFastStand();
		});
		string directionName = this.m_Direction.ToLower().Trim();
		float direction = 0f;
		Animator animator = base.GetComponent<Animator>();
		// Sets the animator's "dir" value; an unknown name leaves it at 0, the same as "sw".
		switch (directionName)
		{
		case "sw":
			direction = 0f;
			break;
		case "se":
			direction = 3f;
			break;
		case "nw":
			direction = 1f;
			break;
		case "ne":
			direction = 2f;
			break;
		}
		animator.SetFloat("dir", direction);
	}

	public void UnpackResource()
	{
		this.m_Animator.speed = this.m_Speed;
		base.GetComponent<Animator>().Play("Unpack");
		this.m_Unpacking = true;
	}

	public void SetIdle()
	{
		this.m_StartRestTime = Time.time;
		this.m_Animator.speed = 1f;
		base.GetComponent<Animator>().Play("Idle");
		this.m_Unpacking = false;
	}

	public void Hide()
	{
		// A zero start time means the worker was never shown or set idle, so nothing is added.
		if (this.m_StartRestTime != 0f)
		{
			this.m_TotalRestTime += Time.time - this.m_StartRestTime;
		}
		base.renderer.enabled = false;
	}

	public void Show()
	{
		this.m_StartRestTime = Time.time;
		base.renderer.enabled = true;
	}

	private void OnBonusFastStand()
	{
		if (BonusMenu.FastStand)
		{
			// E.g. a modifier of 0.5 gives speed 2, so the unpack animation runs twice as fast as
			// the shortened timer.
			this.m_Speed = 1f / BonusMenu.Instance.GetModifier("fastStand");
		}
		else
		{
			this.m_Speed = 1f;
		}
		if (this.m_Unpacking && this.m_Animator != null)
		{
			this.m_Animator.speed = this.m_Speed;
		}
	}
}
