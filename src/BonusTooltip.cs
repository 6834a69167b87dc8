using UnityEngine;

/// <summary>
/// Tooltip of the bonus buttons, a child of the bonus menu. It has no collider, so it never takes
/// the pointer from a button. Children: "bonusTooltipTitle" and "bonusTooltipDesc" (TextMesh),
/// plus any background renderer; it sits at m_Offset from the button.
/// </summary>
public class BonusTooltip : MonoBehaviour
{
	public Vector2 m_Offset = new Vector2(-150f, 0f);
	public float m_TextWidth = 220f;

	private void Awake()
	{
		hide();
	}

	public void show(BonusButton button)
	{
		transform.FindChild("bonusTooltipTitle").GetComponent<TextMesh>().text = button.BonusTitle;
		Utils.SetText(transform.FindChild("bonusTooltipDesc").GetComponent<TextMesh>(), button.BonusDesc, m_TextWidth);
		Vector3 position = button.transform.position + (Vector3)m_Offset;
		transform.position = new Vector3(position.x, position.y, transform.position.z);
		showComponents(true);
	}

	public void hide()
	{
		showComponents(false);
	}

	private void showComponents(bool isTrue)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) r.enabled = isTrue;
	}
}
