using UnityEngine;

/// <summary>
/// Credits panel of the main menu. Prefab: this component with the children "creditsText"
/// (TextMesh) and "creditsClose" (a GuiBehavior with a collider and a TextMesh label). The close
/// button or Escape hides it and hands control back to the main menu.
/// </summary>
public class CreditsMenu : MonoBehaviour
{
	public float m_TextWidth = 600f;

	private bool m_Visible;

	public MainMenu MainMenu { get; set; }
	public bool Visible { get { return m_Visible; } }

	private void Awake()
	{
		LangManager lang = Singleton<LangManager>.Instance;

		foreach (Transform child in transform)
		{
			switch (child.name)
			{
				case "creditsText":
					Utils.SetText(child.GetComponentInChildren<TextMesh>(), lang.GetTextWithNewLines("creditsText"), m_TextWidth);
					break;
				case "creditsClose":
					child.GetComponentInChildren<TextMesh>().text = lang.GetText("profileMenuButtonOK");
					child.GetComponentInChildren<GuiBehavior>().OnMouseClick = (o) => { OnCloseButtonClicked(); };
					break;
			}
		}

		showComponents(false);
	}

	private void Update()
	{
		if (m_Visible && Input.GetKeyUp(KeyCode.Escape)) OnCloseButtonClicked();
	}

	public void Show()
	{
		showComponents(true);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
	}

	private void OnCloseButtonClicked()
	{
		showComponents(false);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1.0f);
		MainMenu.OnCreditsClosed();
	}

	private void showComponents(bool isTrue)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) r.enabled = isTrue;
		foreach (Collider2D c in GetComponentsInChildren<Collider2D>()) c.enabled = isTrue;
		m_Visible = isTrue;
	}
}
