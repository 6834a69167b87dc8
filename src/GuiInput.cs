using UnityEngine;

/// <summary>
/// Single-line typed text field drawn by the TextMesh on the same object. While Active it takes
/// the typed characters each frame: backspace deletes, Return raises OnTextEntered, and a
/// character outside AllowedChars, past MaxLength or wider than MaxWidth is dropped.
/// </summary>
public class GuiInput : MonoBehaviour
{
	public delegate void TextDelegate(GuiInput input);

	public TextDelegate OnTextEntered;

	private string m_Text = string.Empty;

	public bool Active { get; set; }

	/// <summary>
	/// Null accepts every character.
	/// </summary>
	public string AllowedChars { get; set; }

	/// <summary>
	/// 0 means no limit.
	/// </summary>
	public int MaxLength { get; set; }

	/// <summary>
	/// Widest rendered text, before the object's scale; 0 means no limit.
	/// </summary>
	public int MaxWidth { get; set; }

	public string Text
	{
		get { return m_Text; }
		set
		{
			m_Text = value ?? string.Empty;
			GetComponent<TextMesh>().text = m_Text;
		}
	}

	private void Update()
	{
		if (!Active) return;

		foreach (char c in Input.inputString)
		{
			if (c == '\b')
			{
				if (m_Text.Length > 0) Text = m_Text.Substring(0, m_Text.Length - 1);
			}
			else if (c == '\n' || c == '\r')
			{
				if (OnTextEntered != null) OnTextEntered(this);
			}
			else
			{
				Type(c);
			}
		}
	}

	private void Type(char c)
	{
		if (AllowedChars != null && AllowedChars.IndexOf(c) < 0) return;
		if (MaxLength > 0 && m_Text.Length >= MaxLength) return;

		string before = m_Text;
		Text = m_Text + c;
		if (MaxWidth > 0 && renderer.bounds.size.x > MaxWidth * transform.lossyScale.x) Text = before;
	}
}
