/*
 * Represents one villa upgrade slot whose children are numbered variants, tracks which variant the
 * profile owns as a level, and switches sprite renderers so either the bare base or the owned or
 * previewed variant shows. Level 0 means nothing bought and level n selects child n-1. Awake
 * builds the variant array and reads the level from the save, RefreshData re-reads it later, and
 * showUpgrade and the fade methods only toggle renderers from that state.
 */
using UnityEngine;

public class VillaUpgradeElement : MonoBehaviour
{
  #region PRIVATE_MEMBER_VARIABLES
  private const float FADE_TIME = 0.2f;

  private BalanceManager.VillaData m_VillaData;
  private VillaSubupgradeElement m_CurrentUpgrade;
  private VillaSubupgradeElement[] m_Upgrades;
  private int m_UpgradeLevel;
  private string m_ControlledBy;

  private static VillaUpgradeElement[] s_Elements = null;
  #endregion

  public static VillaUpgradeElement[] AllUpgrades
  {
    get
    {
      // Searches the whole scene on every read; nothing is cached.
      return(GameObject.FindObjectsOfType<VillaUpgradeElement>());
    }
  }

  public string ControlledBy
  {
    get
    {
      return(m_ControlledBy);
    }
    set
    {
      m_ControlledBy = value;
    }
  }

  public bool IsControlled
  {
    get
    {
      // Counts as controlled whenever ControlledBy is neither null nor empty.
      return(!string.IsNullOrEmpty(m_ControlledBy));
    }
  }

  public string FixWindowName { get; set; }

  // 1 : base upgrade
  // 2 : first add-on upgrade
  public int UpgradeLevel
  {
    get
    {
      return(m_UpgradeLevel);
    }
    set
    {
      m_UpgradeLevel = value;

      // Level n maps to slot n-1, e.g. level 2 picks m_Upgrades[1]; 0 or below clears the current
      // variant, and a level above the child count throws.
      if (value > 0)
      {
        m_CurrentUpgrade = m_Upgrades[value-1];
      }
      else
      {
        m_CurrentUpgrade = null;
      }
    }
  }

  public VillaSubupgradeElement Upgrade
  {
    get
    {
      return(m_CurrentUpgrade);
    }
  }

  public bool IsBought
  {
    get
    {
      return(UpgradeLevel > 0);
    }
  }

  public bool HasChoice
  {
    get
    {
      return(m_Upgrades.Length > 1);
    }
  }

  public bool IsChangeable
  {
    get
    {
      return(HasChoice && IsBought);
    }
  }

  public VillaSubupgradeElement[] Upgrades
  {
    get
    {
      return(m_Upgrades);
    }
  }

  public BalanceManager.VillaData Data
  {
    get
    {
      return(m_VillaData);
    }
  }

  public bool HideLayer { get; private set; }

  #region UNITY_FUNCTIONS
  /// <summary>
  /// gets necessary information
  /// </summary>
  private void Awake()
  {
    SaveData pData = Singleton<SaveManager>.Instance.ProfileData;

    m_VillaData = Singleton<BalanceManager>.Instance.GetVillaData(gameObject);

    m_Upgrades = new VillaSubupgradeElement[transform.childCount];

    foreach (Transform t in transform)
    {
      // The last character of each child name is its level, e.g. a name ending in 2 fills slot 1;
      // names must end in digits from 1 to the child count or the slot index falls outside the
      // array.
      int level = Utils.ToInt(t.name.Substring(t.name.Length-1), 0);

      m_Upgrades[level-1] = t.GetComponent<VillaSubupgradeElement>();
    
      // With no profile the level is 0; otherwise the first owned child in transform order sets
      // the level, and later owned children are ignored because m_CurrentUpgrade is already set.
      if (pData == null)
      {
        UpgradeLevel = 0;
      }
      else if ( (m_CurrentUpgrade == null) && (pData.HasUpgrade(t.name)) )
      {
        UpgradeLevel = level;
      }
    }

    if (m_VillaData != null)
    {
      // True unless the field is exactly the empty string; left false when there is no balance
      // entry.
      HideLayer = (string.Empty != m_VillaData.UpgradeHideLayers );
    }

    showUpgrade();
  }

  #endregion

  #region PRIVATE_FUNCTIONS
  #endregion

  #region PUBLIC_FUNCTIONS
  public void showUpgrade()
  {
    // no current upgrade, only base is visible
    if (m_CurrentUpgrade != null)
    {
      foreach (VillaSubupgradeElement upgrade in m_Upgrades)
      {
        upgrade.renderer.enabled = (upgrade == m_CurrentUpgrade);
      }

      // If the variant does not hide its parent, the base renderer is left in whatever state it
      // already had.
      if (m_CurrentUpgrade.HideParent)
      {
        this.renderer.enabled = false;
      }
    }
    else
    {
      foreach (VillaSubupgradeElement upgrade in m_Upgrades)
      {
        upgrade.renderer.enabled = false;
      }

      this.renderer.enabled = true;
    }

  }

  public void fadeInUpgrade(int level = 0)
  {
    // hide all
    foreach (VillaSubupgradeElement upgrade in m_Upgrades)
    {
      upgrade.renderer.enabled = false;
    }

    VillaSubupgradeElement upgradeToPlay = null;

    // for preview
    if (level > 0)
    {
      // Preview shows the given variant without changing UpgradeLevel.
      upgradeToPlay = m_Upgrades[level-1];
    }
    else
    {
      upgradeToPlay = m_CurrentUpgrade;
    }

    // show only current upgrade
    if (upgradeToPlay != null)
    {
      upgradeToPlay.renderer.enabled = true;
      // The base sprite shows under the variant only when that variant does not hide its parent.
      this.renderer.enabled = !upgradeToPlay.HideParent;
    }
    else
    {
      this.renderer.enabled = true;
    }
  }

  public void fadeOutUpgrade()
  {
    // hide all
    foreach (VillaSubupgradeElement upgrade in m_Upgrades)
    {
      upgrade.renderer.enabled = false;
    }

    // show only current upgrade
    if (m_CurrentUpgrade)
    {
      m_CurrentUpgrade.renderer.enabled = true;
      this.renderer.enabled = !m_CurrentUpgrade.HideParent;
    }
    else
    {
      this.renderer.enabled = true;
    }
  }

  public void RefreshData()
  {
    SaveData pData = Singleton<SaveManager>.Instance.ProfileData;

    // Reset first so a profile with none of these variants ends at level 0; array order is level
    // order, so the lowest owned level wins.
    UpgradeLevel = 0;

    foreach (VillaSubupgradeElement upgrade in m_Upgrades)
    {
      if (pData.HasUpgrade(upgrade.name) )
      {
        UpgradeLevel = Utils.ToInt(upgrade.name.Substring(upgrade.name.Length-1), 0);
        break;
      }
    }
  }
  #endregion
}
