using UnityEngine;

/// <summary>
/// Keeps a GUI object at a point of the GUI camera's view (an edge, a corner or the centre) plus
/// Offset, so the layout follows the aspect ratio. Offset x grows to the right and y downward.
/// </summary>
public class GuiResponsive : MonoBehaviour
{
	public enum Anchor { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	public Anchor m_Anchor = Anchor.Center;
	public Vector2 m_Offset;

	private float m_AppliedHalfWidth;

	public Vector2 Offset
	{
		get { return m_Offset; }
		set { m_Offset = value; Apply(); }
	}

	/// <summary>
	/// Half the visible width of the GUI camera.
	/// </summary>
	public float HalfViewWidth
	{
		get
		{
			Camera cam = GuiCamera();
			return cam.orthographicSize * cam.aspect;
		}
	}

	private void Start()
	{
		Apply();
	}

	private void Update()
	{
		// The view width changes with the resolution.
		if (HalfViewWidth != m_AppliedHalfWidth) Apply();
	}

	private void Apply()
	{
		Camera cam = GuiCamera();
		m_AppliedHalfWidth = cam.orthographicSize * cam.aspect;

		int column = (int)m_Anchor % 3;
		int row = (int)m_Anchor / 3;
		Vector3 position = cam.transform.position;
		position.x += (column - 1) * m_AppliedHalfWidth + m_Offset.x;
		position.y += (1 - row) * cam.orthographicSize - m_Offset.y;
		position.z = transform.position.z;
		transform.position = position;
	}

	private static Camera GuiCamera()
	{
		GameObject cam = GameObject.FindWithTag("GuiCamera");
		return (cam != null) ? cam.GetComponent<Camera>() : Camera.main;
	}
}
