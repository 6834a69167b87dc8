/*
 * Looks up the balance entry for its own game object once in Awake and exposes it; HideParent is
 * false when no entry was found and otherwise true only when that entry names hide layers, which
 * tells the owning upgrade to turn off its base sprite while this variant shows.
 */
using UnityEngine;

public class VillaSubupgradeElement : MonoBehaviour
{
  #region PRIVATE_MEMBER_VARIABLES
  private BalanceManager.VillaData m_VillaData;
  #endregion

  #region UNITY_FUNCTIONS

  /// <summary>
  /// gets necessary information
  /// </summary>
  private void Awake()
  {
    m_VillaData = Singleton<BalanceManager>.Instance.GetVillaData(gameObject);
  }
  #endregion

  #region PROPERTIES
  public BalanceManager.VillaData Data
  {
    get
    {
      return(m_VillaData);
    }
  }

  private BalanceManager.VillaData VillaData
  {
    get
    {
      return(m_VillaData);
    }
  }

  public bool HideParent
  {
    get
    {
      if (m_VillaData == null)
      {
        return(false);
      }
      else
      {
        return(!string.IsNullOrEmpty(m_VillaData.UpgradeHideLayers));
      }
    }
  }
  #endregion
}
