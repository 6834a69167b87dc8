using UnityEngine;

/// <summary>
/// Fill bar: Value (0 to 1) scales the child "bar" in x from its authored scale, so the bar sprite
/// needs its pivot on its left edge.
/// </summary>
public class GuiProgressbar : MonoBehaviour
{
	private Transform m_Bar;
	private float m_FullScaleX;
	private float m_Value;

	public float Value
	{
		get { return m_Value; }
		set
		{
			if (m_Bar == null)
			{
				m_Bar = transform.FindChild("bar");
				m_FullScaleX = m_Bar.localScale.x;
			}
			m_Value = Mathf.Clamp01(value);
			Vector3 scale = m_Bar.localScale;
			scale.x = m_FullScaleX * m_Value;
			m_Bar.localScale = scale;
		}
	}
}
