/*
 * Tracks wedding readiness as the number of owned villa upgrades flagged for it against the total
 * flagged, and shows it as a whole percentage through the villa summary window or its own label.
 * Awake counts both from balance data and the profile, Start finds the summary only in scenes
 * whose name contains "villa", and AddNewUpgrade steps the count and, on reaching the total,
 * unlocks the wedding trophy and tells the villa GUI.
 */
using UnityEngine;
using System.Collections.Generic;

public class WeddingReadinessBar : MonoBehaviour
{
  #region PRIVATE_MEMBER_VARIABLES
  private int m_WeddingReadiness = 0;
  private int m_MaxWeddingReadiness = 0;

  private VillaSummary m_VillaSummary = null;
  #endregion

  public bool isWedding
  {
    get
    {
      // With no flagged entries both counts are 0, so this reports true.
      if (m_WeddingReadiness == m_MaxWeddingReadiness) return(true);
      return(false);
    }
  }

  #region UNITY_FUNCTIONS
  private void Awake()
  {
    Dictionary<string, BalanceManager.VillaData> dict = Singleton<BalanceManager>.Instance.Villa;

    SaveData pData = Singleton<SaveManager>.Instance.ProfileData;

    m_WeddingReadiness = 0;
    m_MaxWeddingReadiness = 0;
    
    foreach (KeyValuePair<string, BalanceManager.VillaData> pair in dict)
    {
      if (pair.Value.UpgradeWeddingReadiness)
      {
        m_MaxWeddingReadiness++;

        if (pData.HasUpgrade(pair.Key))
        {
          m_WeddingReadiness++;
        }
      }
    }
  }

  private void Start()
  {
    if (Application.loadedLevelName.Contains("villa"))
    {
      m_VillaSummary = GameObject.Find("villaSummaryWindow").GetComponent<VillaSummary>();
    }

    SetupText();
  }
  #endregion

  #region PRIVATE_FUNCTIONS
  #endregion

  #region PUBLIC_FUNCTIONS
  
  public void AddNewUpgrade()
  {
    // The counter is bumped directly rather than recounted from the profile.
    m_WeddingReadiness++;

    if (m_MaxWeddingReadiness == m_WeddingReadiness)
    {
      // trigger villa wedding - unlock
      Singleton<SaveManager>.Instance.ProfileData.UnlockTrophy("trophyRealWedding", 3);
      Singleton<SocialManager>.Instance.UnlockAchievement("trophyRealWedding", 3);
    }

    SetupText();

    if (m_WeddingReadiness == m_MaxWeddingReadiness)
    {
      GameObject go = GameObject.Find("villaGui");
      
      if (go != null)
      {
        VillaGui gui = go.GetComponent<VillaGui>();

        gui.TriggerMaxWedding();
      }
    }
  }

  private void SetupText()
  {
    // The percentage is truncated, not rounded: 3 of 8 gives 0.375, shown as 37.
    float ratio = (float)m_WeddingReadiness / (float)m_MaxWeddingReadiness;
    int percent = (int)(ratio * 100);

    // The summary window takes precedence; the label is used only when no summary was found.
    if (m_VillaSummary != null)
    {
      m_VillaSummary.Readiness = percent;
    }
    else if (m_Label != null)
    {
      m_Label.text = Singleton<LangManager>.Instance.GetText("readiness").Replace("[READINESSAMOUNT]", percent.ToString());
    }
  }
  #endregion

  public TextMesh m_Label;
}
