/*
 * Fills a three-part level info panel with localized text. Start finds the TextMesh under the
 * "score", "title" and "subtitle" children. On non-tablet devices it also enlarges the title fonts
 * and gives the score text m_ScoreMobileFont with its own size, spacing and position. Both
 * SetLevelInfo overloads write through those references, so they need Start to have run first.
 */
using UnityEngine;

public class LevelInfo : MonoBehaviour
{    
	public Font m_ScoreMobileFont;
	private TextMesh m_ScoreText;
	private TextMesh m_TitleText;
	private TextMesh m_SubTitleText;
	
	void Start()
	{
		foreach(Transform child in gameObject.transform)
		{
			
			switch(child.name)
			{
			case "score":
				m_ScoreText = child.GetComponentInChildren<TextMesh>();
				break;
			case "title":
				m_TitleText = child.GetComponentInChildren<TextMesh>();
				break;
			case "subtitle":
				m_SubTitleText = child.GetComponentInChildren<TextMesh>();
				break;
			}
		}
		if(!MobileUtils.IsTablet)
		{
			m_TitleText.fontSize += 3;
			m_SubTitleText.fontSize += 3;
			m_ScoreText.font = m_ScoreMobileFont;
			// The renderer's material is swapped to the new font's material so the glyphs come
			// from the matching font texture.
			m_ScoreText.renderer.material = m_ScoreMobileFont.material;
			m_ScoreText.characterSize = 4.5f;
			m_ScoreText.lineSpacing = 0.8f;
			// Resetting to the parent's origin before subtracting puts the score exactly 27 units
			// below it, whatever its scene position was.
			m_ScoreText.transform.localPosition = new Vector3(0f, 0f);
			m_ScoreText.transform.localPosition -= new Vector3(0f, 27f);
		}
	}
	
    public void SetLevelInfo(string text)
    {
        m_ScoreText.text = string.Empty;
        m_TitleText.text = string.Empty;
        Utils.SetText(m_SubTitleText, Singleton<LangManager>.Instance.GetTextWithNewLines(text), 150f);
        Vector3 position = m_SubTitleText.transform.position;
        // Moves the subtitle 4 world units down from wherever it currently sits.
        m_SubTitleText.transform.position = new Vector3(position.x, position.y - 4f, position.z);
    }

    public void SetLevelInfo(string levelCodeName, LevelManager.LevelData levelData)
    {
        //Loading Localization text for "Chapter"
        LangManager languageManager = Singleton<LangManager>.Instance;
        string chapterTitle    = languageManager.GetText("levelMenuChapterTitle");
        // For a code name such as "levelBtn12", the key is "12" and the localization keys become
        // "12_number" and "12_title".
        string levelNumberKey  = levelCodeName.Replace("levelBtn", string.Empty);
        string levelNumberName = levelCodeName.Replace("levelBtn", string.Empty) + "_number";
        string levelTitleName  = levelCodeName.Replace("levelBtn", string.Empty) + "_title";

        // The [CHAPTER] placeholder gets the special or the regular chapter word, then [NUMBER]
        // gets the level's localized number.
        if (levelData.SpecialValue == "Special")
        {
            chapterTitle = chapterTitle.Replace("[CHAPTER]", languageManager.GetText("specialChapter"));
        }
        else
        {
            chapterTitle = chapterTitle.Replace("[CHAPTER]", languageManager.GetText("chapter"));            
        }
        chapterTitle = chapterTitle.Replace("[NUMBER]", languageManager.GetText(levelNumberName));
        m_TitleText.text = chapterTitle;
        m_SubTitleText.text = languageManager.GetText(levelTitleName);
        SaveData.ProfileLevelData profileLevelData = Singleton <SaveManager>.Instance.ProfileData.GetLevelData (levelNumberKey);
        if (profileLevelData.LevelCompleted)
        {
            string bestText = languageManager.GetText("levelBestTime") + "\n" + languageManager.GetText("levelBestScore");
            bestText = bestText.Replace("[TIME]", Utils.TimeToString(profileLevelData.BestCompletionTime));
            bestText = bestText.Replace("[SCORE]", profileLevelData.BestLevelScore.ToString());
            m_ScoreText.text = bestText;
        }
        else
        {
            m_ScoreText.text = languageManager.GetText("levelNotCompleted");
        }

        // This check comes last, so a locked special level shows the locked message in place of
        // any score text set above.
        if (!profileLevelData.LevelUnlocked && (levelData.SpecialValue == "Special"))
        {
            m_ScoreText.text = languageManager.GetTextWithNewLines("bonusLevelLocked");
        }
    }
}
