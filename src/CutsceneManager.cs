using System.Collections.Generic;

/// <summary>
/// The cutscenes played after levels (data/cutscenes.tsv).
/// </summary>
public class CutsceneManager : Singleton<CutsceneManager>
{
	private Dictionary<string, string> m_LevelCutscenes;

	/// <summary>
	/// The cutscene to play after finishing the level, or "" for none.
	/// </summary>
	public string GetLevelCutscene(string levelId)
	{
		if (m_LevelCutscenes == null)
		{
			m_LevelCutscenes = new Dictionary<string, string>();
			foreach (DataLoader.Row row in DataLoader.Load("cutscenes.tsv"))
			{
				m_LevelCutscenes[row["LevelId"]] = row["Cutscene"];
			}
		}
		string cutscene;
		if (levelId == null || !m_LevelCutscenes.TryGetValue(levelId, out cutscene))
		{
			return string.Empty;
		}
		return cutscene;
	}
}
