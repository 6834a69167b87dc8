/*
 * Fills the villa summary window's child text meshes from localized templates in Awake, then keeps
 * the cash and readiness lines current whenever their properties are set. Children are matched by
 * exact name, and the setters and show use the meshes stored in Awake, so they need Awake to have
 * run and the matching children to exist.
 */
using UnityEngine;

public class VillaSummary : MonoBehaviour
{
  #region PRIVATE_MEMBER_VARIABLES
  private string m_VillaCashTemplate;
  private string m_VillaReadinessTemplate;

  private TextMesh m_CashTextMesh;
  private TextMesh m_ReadinessText;
  private TextMesh m_NameText;

  private int m_Cash;
  private int m_Readiness;
  #endregion

  #region UNITY_FUNCTIONS

  /// <summary>
  /// assigns/obtains necessary information
  /// </summary>
  private void Awake()
  {
    LangManager langManager = Singleton<LangManager>.Instance;
    SaveData pData = Singleton<SaveManager>.Instance.ProfileData;
    string playerName = Singleton<SaveManager>.Instance.CurrentPlayer;

    // Cash comes from the profile here, but readiness stays at its default of 0 until something
    // assigns Readiness.
    m_Cash = pData.VillaMoneyAmount;

    m_VillaCashTemplate = langManager.GetText("villaCash");
    m_VillaReadinessTemplate = langManager.GetText("readiness");

    foreach (Transform t in transform)
    {
      switch (t.name)
      {
        case "villaMoney":
          t.GetComponent<TextMesh>().text = langManager.GetText("money");
          break;
        case "villaPlayerReadiness":
          m_ReadinessText = t.GetComponent<TextMesh>();
          // On first display this shows 0, because nothing has set m_Readiness before Awake.
          m_ReadinessText.text = m_VillaReadinessTemplate.Replace("[READINESSAMOUNT]", m_Readiness.ToString());
          break;
        case "villaPlayerMoney":
          m_CashTextMesh = t.GetComponent<TextMesh>();
          m_CashTextMesh.text = m_VillaCashTemplate.Replace("[MONEYAMOUNT]", m_Cash.ToString());
          break;
        case "villaPlayerName":
          m_NameText = t.GetComponent<TextMesh>();
          // The player-name line is built once; the stored mesh is kept only so show can toggle
          // it.
          t.GetComponent<TextMesh>().text = langManager.GetText("villaJillsVilla").Replace("[PLAYERNAME]", playerName);
          break;
      }
    }
  }

  #endregion

  #region PRIVATE_FUNCTIONS
  #endregion

  #region PUBLIC_FUNCTIONS
  #endregion

  #region PROPERTIES
  public int Cash
  {
    get
    {
      return(m_Cash);
    }
    set
    {
      m_Cash = value;

      // Each set rebuilds the text from the untouched template, so the placeholder is always there
      // to replace; e.g. Cash = 950 turns [MONEYAMOUNT] into 950.
      m_CashTextMesh.text = m_VillaCashTemplate.Replace("[MONEYAMOUNT]", m_Cash.ToString());
    }
  }

  public int Readiness
  {
    get
    {
      return(m_Readiness);
    }
    set
    {
      m_Readiness = value;

      m_ReadinessText.text = m_VillaReadinessTemplate.Replace("[READINESSAMOUNT]", m_Readiness.ToString());
    }
  }
  #endregion

  /// <summary>
  /// Toggles this object's renderer and the three stored texts; the plain money label child is not
  /// stored, so it keeps its own state.
  /// </summary>
  public void show(bool isTrue)
  {
    m_CashTextMesh.renderer.enabled = isTrue;
    m_ReadinessText.renderer.enabled = isTrue;
    m_NameText.renderer.enabled = isTrue;
    this.renderer.enabled = isTrue;
  }
}
