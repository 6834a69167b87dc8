using UnityEngine;

/// <summary>
/// Button and frame component under every menu element: a sprite with a FrameAssist, an optional
/// TextMesh label and an optional collider. Hover and clicks arrive as the OnSortedMouse* messages
/// of SortedRaycastManager; the frame shown follows the state (normal, hover, pressed, disabled).
/// Everything works without Awake, since VillaUpgradeBuyButton overrides it without calling base.
/// </summary>
public class GuiBehavior : MonoBehaviour
{
	public delegate void MouseDelegate(GuiBehavior sender);

	public MouseDelegate OnMouseClick;
	public MouseDelegate OnMouseEnter;
	public MouseDelegate OnMouseExit;

	private bool m_Clickable = true;
	private int m_FrameNormal = 0;
	private int m_FrameMouseOver = 1;
	private int m_FrameMouseClick = 2;
	private int m_FrameDisabled = 3;

	private bool m_IsOver;
	private bool m_IsDown;
	private TextMesh m_Label;

	/// <summary>
	/// False ignores clicks and shows FrameDisabled; hover delegates still fire.
	/// </summary>
	public bool Clickable
	{
		get { return m_Clickable; }
		set
		{
			m_Clickable = value;
			m_IsDown = false;
			ShowFrame();
		}
	}

	public int FrameNormal
	{
		get { return m_FrameNormal; }
		set { m_FrameNormal = value; ShowFrame(); }
	}

	public int FrameMouseOver
	{
		get { return m_FrameMouseOver; }
		set { m_FrameMouseOver = value; ShowFrame(); }
	}

	public int FrameMouseClick
	{
		get { return m_FrameMouseClick; }
		set { m_FrameMouseClick = value; ShowFrame(); }
	}

	public int FrameDisabled
	{
		get { return m_FrameDisabled; }
		set { m_FrameDisabled = value; ShowFrame(); }
	}

	/// <summary>
	/// One fixed look: every state shows this frame.
	/// </summary>
	public int FrameGlobal
	{
		set
		{
			m_FrameNormal = m_FrameMouseOver = m_FrameMouseClick = m_FrameDisabled = value;
			ShowFrame();
		}
	}

	/// <summary>
	/// The child named "label", else the first TextMesh on this object or below it.
	/// </summary>
	public TextMesh Label
	{
		get
		{
			if (m_Label == null)
			{
				GameObject label = FindChild("label");
				m_Label = (label != null) ? label.GetComponent<TextMesh>() : GetComponentInChildren<TextMesh>();
			}
			return m_Label;
		}
	}

	public virtual void Awake()
	{
	}

	public GameObject FindChild(string name)
	{
		Transform child = transform.FindChild(name);
		return (child != null) ? child.gameObject : null;
	}

	public void OnSortedMouseEnter()
	{
		if (!enabled) return;
		m_IsOver = true;
		ShowFrame();
		if (OnMouseEnter != null) OnMouseEnter(this);
	}

	public void OnSortedMouseExit()
	{
		m_IsOver = false;
		m_IsDown = false;
		ShowFrame();
		if (enabled && OnMouseExit != null) OnMouseExit(this);
	}

	public void OnSortedMouseDown()
	{
		if (!enabled || !m_Clickable) return;
		m_IsDown = true;
		ShowFrame();
	}

	public void OnSortedMouseUp()
	{
		m_IsDown = false;
		ShowFrame();
	}

	public void OnSortedMouseUpAsButton()
	{
		if (enabled && m_Clickable && OnMouseClick != null) OnMouseClick(this);
	}

	private void ShowFrame()
	{
		FrameAssist assist = GetComponent<FrameAssist>();
		if (assist == null) return;

		if (!m_Clickable) assist.Frame = m_FrameDisabled;
		else if (m_IsDown) assist.Frame = m_FrameMouseClick;
		else if (m_IsOver) assist.Frame = m_FrameMouseOver;
		else assist.Frame = m_FrameNormal;
	}
}
