using System;

using UnityEngine;

/// <summary>
/// Shows one sprite out of a list on the object's SpriteRenderer, and keeps one outline per
/// frame.
/// </summary>
public class FrameAssist : MonoBehaviour
{
	/// <summary>
	/// The outline of one frame, in local coordinates.
	/// </summary>
	[Serializable]
	public class FramePoints
	{
		public Vector2[] Verts = new Vector2[0];
	}

	[SerializeField]
	private int m_Frame;

	[SerializeField]
	private Sprite[] m_Frames = new Sprite[0];

	[SerializeField]
	private FramePoints[] m_Points = new FramePoints[0];

	/// <summary>
	/// The current frame. Setting it shows that frame's sprite; an index outside the list is kept
	/// but shows nothing new.
	/// </summary>
	public int Frame
	{
		get { return m_Frame; }
		set
		{
			m_Frame = value;
			ShowFrame();
		}
	}

	/// <summary>
	/// The sprite list. Setting it only stores the list.
	/// </summary>
	public Sprite[] Frames
	{
		get { return m_Frames; }
		set { m_Frames = value; }
	}

	public FramePoints[] Points
	{
		get { return m_Points; }
		set { m_Points = value; }
	}

	/// <summary>
	/// Swaps the sprite list and shows the current frame out of the new one.
	/// </summary>
	public void ReplaceFrames(Sprite[] frames)
	{
		m_Frames = frames;
		ShowFrame();
	}

	private void ShowFrame()
	{
		if (m_Frames == null || m_Frame < 0 || m_Frame >= m_Frames.Length)
		{
			return;
		}
		SpriteRenderer spriteRenderer = GetComponent<SpriteRenderer>();
		if (spriteRenderer != null)
		{
			spriteRenderer.sprite = m_Frames[m_Frame];
		}
	}
}
