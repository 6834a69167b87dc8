using UnityEngine;

/// <summary>
/// Yes/no dialog. Prefab: this component with the children "confirmText" (TextMesh), "confirmYes"
/// and "confirmNo" (each a GuiBehavior with a collider, a FrameAssist and a TextMesh label).
/// Either button hides the dialog, then runs its action. Renderers and colliders are toggled
/// directly, so it works while time is stopped.
/// </summary>
public class ConfirmMenu : MonoBehaviour
{
	public float m_TextWidth = 400f;

	private TextMesh m_Text;
	private GuiBehavior m_YesBehavior;
	private GuiBehavior m_NoBehavior;
	private GuiBehavior.MouseDelegate m_OnCancel;
	private bool m_Visible;

	public bool Visible { get { return m_Visible; } }

	private void Awake()
	{
		LangManager lang = Singleton<LangManager>.Instance;

		foreach (Transform child in transform)
		{
			switch (child.name)
			{
				case "confirmText":
					m_Text = child.GetComponentInChildren<TextMesh>();
					break;
				case "confirmYes":
					child.GetComponentInChildren<TextMesh>().text = lang.GetText("confirmYes");
					m_YesBehavior = child.GetComponentInChildren<GuiBehavior>();
					break;
				case "confirmNo":
					child.GetComponentInChildren<TextMesh>().text = lang.GetText("confirmNo");
					m_NoBehavior = child.GetComponentInChildren<GuiBehavior>();
					break;
			}
		}

		showComponents(false);
	}

	public void setConfirmMenu(string text, GuiBehavior.MouseDelegate onConfirm, GuiBehavior.MouseDelegate onCancel)
	{
		Utils.SetText(m_Text, text, m_TextWidth);
		m_OnCancel = onCancel;
		m_YesBehavior.OnMouseClick = (o) => { hide(); onConfirm(o); };
		m_NoBehavior.OnMouseClick = (o) => { hide(); onCancel(o); };
	}

	public void show()
	{
		showComponents(true);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
	}

	/// <summary>
	/// Does nothing once hidden, since actions may hide the dialog again.
	/// </summary>
	public void hide()
	{
		if (!m_Visible) return;
		showComponents(false);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1.0f);
	}

	/// <summary>
	/// The Escape path: hides and runs the cancel action.
	/// </summary>
	public void hideWithAction()
	{
		hide();
		m_OnCancel(m_NoBehavior);
	}

	private void showComponents(bool isTrue)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) r.enabled = isTrue;
		foreach (Collider2D c in GetComponentsInChildren<Collider2D>()) c.enabled = isTrue;
		m_Visible = isTrue;
	}
}
