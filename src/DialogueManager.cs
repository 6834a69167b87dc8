using System.Collections.Generic;

/// <summary>
/// The dialogues (data/dialogues.tsv): one row per line of a dialogue, numbered from 1.
/// </summary>
public class DialogueManager : Singleton<DialogueManager>
{
	public class DialogueData
	{
		/// <summary>True when the left character speaks.</summary>
		public bool Left;
		/// <summary>The portrait, Dial&lt;Character&gt;.</summary>
		public string Character;
		/// <summary>The speaker, shown as the text dial_&lt;Name&gt;.</summary>
		public string Name;
		public string Dialogue;
		/// <summary>The event this line starts; "" for none.</summary>
		public string DialSpecial;
	}

	private Dictionary<string, List<DialogueData>> m_Dialogues;

	/// <summary>
	/// Line number line (from 1) of the dialogue, or null past its last line.
	/// </summary>
	public DialogueData GetData(string dialogueId, int line)
	{
		if (m_Dialogues == null)
		{
			Load();
		}
		List<DialogueData> lines;
		if (dialogueId == null || !m_Dialogues.TryGetValue(dialogueId, out lines) || line < 1 || line > lines.Count)
		{
			return null;
		}
		return lines[line - 1];
	}

	private void Load()
	{
		m_Dialogues = new Dictionary<string, List<DialogueData>>();
		foreach (DataLoader.Row row in DataLoader.Load("dialogues.tsv"))
		{
			DialogueData data = new DialogueData();
			data.Left = row["Side"] != "R";
			data.Character = row["Character"];
			data.Name = row["Name"];
			data.Dialogue = row["Text"].Replace("\\n", "\n");
			data.DialSpecial = row["Special"];
			List<DialogueData> lines;
			if (!m_Dialogues.TryGetValue(row["DialogueId"], out lines))
			{
				lines = new List<DialogueData>();
				m_Dialogues[row["DialogueId"]] = lines;
			}
			lines.Add(data);
		}
	}
}
