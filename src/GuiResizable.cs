using UnityEngine;

/// <summary>
/// Resizable framed background. Sizes are in sprite pixels, twice world units; the content size
/// is the whole size less a fixed border on each side. The sprite resized is the child
/// "background", or this object's own when there is no such child.
/// </summary>
public class GuiResizable : MonoBehaviour
{
	/// <summary>
	/// Zero takes the size the background is authored at.
	/// </summary>
	public Vector2 m_PixelSize;
	public Vector2 m_PixelBorder;

	private Transform m_Background;
	private Vector3 m_BaseScale;
	private Vector2 m_BasePixelSize;

	public Vector2 PixelSize
	{
		get { Init(); return m_PixelSize; }
		set { Init(); m_PixelSize = value; Layout(); }
	}

	public Vector2 PixelContentSize
	{
		get { return PixelSize - m_PixelBorder * 2; }
		set { PixelSize = value + m_PixelBorder * 2; }
	}

	private void Start()
	{
		Init();
	}

	private void Init()
	{
		if (m_Background != null) return;

		m_Background = transform.FindChild("background");
		if (m_Background == null) m_Background = transform;
		m_BaseScale = m_Background.localScale;
		if (m_Background.renderer != null) m_BasePixelSize = m_Background.renderer.bounds.size * 2;
		if (m_PixelSize == Vector2.zero) m_PixelSize = m_BasePixelSize;
		Layout();
	}

	private void Layout()
	{
		if (m_BasePixelSize.x <= 0 || m_BasePixelSize.y <= 0) return;

		m_Background.localScale = new Vector3(
			m_BaseScale.x * m_PixelSize.x / m_BasePixelSize.x,
			m_BaseScale.y * m_PixelSize.y / m_BasePixelSize.y,
			m_BaseScale.z);
	}
}
