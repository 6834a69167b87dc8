using System;
using System.Collections.Generic;

/// <summary>
/// The game's texts (data/text_en.tsv), looked up by key without regard to case. A missing key
/// gives the key itself, never null. In the data, "\n" stands for a line break.
/// </summary>
public class LangManager : Singleton<LangManager>
{
	private Dictionary<string, string> m_Texts;

	public string GetText(string key)
	{
		if (key == null)
		{
			return string.Empty;
		}
		if (m_Texts == null)
		{
			m_Texts = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
			foreach (DataLoader.Row row in DataLoader.Load("text_en.tsv"))
			{
				m_Texts[row["Key"]] = row["Text"];
			}
		}
		string text;
		return m_Texts.TryGetValue(key, out text) ? text : key;
	}

	/// <summary>
	/// The text with its "\n" escapes turned into line breaks.
	/// </summary>
	public string GetTextWithNewLines(string key)
	{
		return GetText(key).Replace("\\n", "\n");
	}

	/// <summary>
	/// The HUD line of a goal: the text "goal_&lt;type&gt;_&lt;subtype&gt;", else
	/// "goal_&lt;type&gt;", with [AMOUNT], [REQUIRED] and [SUBTYPE] filled in. withProgress
	/// appends " amount/required".
	/// </summary>
	public string GetGoalText(string type, string subtype, int amount, int amountRequired, bool withNewLines, bool withProgress)
	{
		string key = "goal_" + type + "_" + subtype;
		if (GetText(key) == key)
		{
			key = "goal_" + type;
		}
		string text = withNewLines ? GetTextWithNewLines(key) : GetText(key);
		text = text.Replace("[AMOUNT]", amount.ToString()).Replace("[REQUIRED]", amountRequired.ToString()).Replace("[SUBTYPE]", subtype);
		if (withProgress)
		{
			text += " " + amount + "/" + amountRequired;
		}
		return text;
	}

	/// <summary>
	/// The text of a level's bonus goal, whose key is the level's BonusDesignGoal.
	/// </summary>
	public string GetGoalText(string bonusDesignGoal)
	{
		return GetTextWithNewLines(bonusDesignGoal);
	}
}
