/*
 * Holds static checks that decide whether to send the player to the villa and whether any upgrade
 * is affordable, plus RefreshUpgradeScreen, which re-reads every upgrade element under this object
 * from the profile and syncs the scene effects tied to particular upgrades. Effects are found by
 * fixed scene object names, and wedding decorations and workers are shown or hidden by the married
 * trophy level.
 */
using UnityEngine;

public class VillaMenu : MonoBehaviour
{
  #region UNITY_FUNCTION
  #endregion

  #region PUBLIC_FUNCTIONS
  public static bool IsGotoVilla()
  {
    SaveData pData = Singleton<SaveManager>.Instance.ProfileData;

    // Once the first-visit flag is set this returns false, so the automatic trip happens at most
    // once.
    if (pData.VillaFirstTime)
    {
      return(false);
    }
    else
    {
      BalanceManager.VillaData villaData = Singleton<BalanceManager>.Instance.GetVillaById("villaUpHouseBase");
      // If the base house entry is missing, a cost of 800 is used in its place.
      int cost = (villaData == null) ? 800 : villaData.UpgradeCost;

      // Example: with 900 villa money and a cost of 800 this sets the flag, saves the profile and
      // returns true; with 700 nothing changes.
      if (cost <= pData.VillaMoneyAmount)
      {
        // auto trigger villa if can upgrade
        pData.VillaFirstTime = true;
        Singleton<SaveManager>.Instance.SaveProfile();
        return(true);
      }
      else
      {
        return(false);
      }
    }
  }

  public static bool HasEnoughMoneyForUpgrades()
  {
    SaveData pData = Singleton<SaveManager>.Instance.ProfileData;

    foreach (VillaUpgradeElement upgradeElement in VillaUpgradeElement.AllUpgrades)
    {
      BalanceManager.VillaData villaData  =
        Singleton<BalanceManager>.Instance.GetVillaData(upgradeElement.gameObject);

      if (villaData == null)
      {
        continue;
      }

      // Zero-cost entries do not count as affordable; the check ignores whether the upgrade is
      // already bought.
      if (villaData.UpgradeCost <= pData.VillaMoneyAmount && villaData.UpgradeCost != 0)
      {
        // one or more upgrades suits the criteria
        return(true);
      }
    }

    // no upgrades found for the criteria
    return(false);
  }

  public void RefreshUpgradeScreen()
  {
    foreach (Transform upgradeTransform in transform)
    {
      // Each direct child must hold an upgrade element on itself or a descendant, otherwise the
      // next call fails.
      VillaUpgradeElement element = upgradeTransform.GetComponentInChildren<VillaUpgradeElement>();

      // Refresh from the profile before the level is read below.
      element.RefreshData();

      if (element.UpgradeLevel > 0)
      {
        element.fadeInUpgrade();

        if (upgradeTransform.name == "villaUpRockeryA")
        {
          // Fountains run only at level 2; a lower owned level stops the sound and hides the
          // water.
          if (element.UpgradeLevel == 2) // full upgrade
          {
            VillaGui.PlayWaterSFX("villaFountainWaterA");

            GameObject.Find("villaFountainWaterA").renderer.enabled = true;
          }
          else
          {
            VillaGui.StopWaterSFx("villaFountainWaterA");

            GameObject.Find("villaFountainWaterA").renderer.enabled = false;
          }
        }

        if (upgradeTransform.name == "villaUpChimney")
        {
          GameObject go = GameObject.Find("villaFumarole");

          // Smoke plays whenever any chimney level is owned.
          go.particleSystem.Play();
        }

        if (upgradeTransform.name == "villaUpRockeryB")
        {
          if (element.UpgradeLevel == 2) // full upgrade
          {
            VillaGui.PlayWaterSFX("villaFountainWaterB");

            GameObject.Find("villaFountainWaterB").renderer.enabled = true;
          }
          else
          {
            VillaGui.StopWaterSFx("villaFountainWaterB");

            GameObject.Find("villaFountainWaterB").renderer.enabled = false;
          }
        }

        if (upgradeTransform.name == "villaUpPond")
        {
          // The waterfall runs only at level 1; any other owned level stops it.
          if (element.UpgradeLevel == 1)
          {
            GameObject.Find("villaWaterfall").renderer.enabled = true;
            VillaGui.PlayWaterSFX("villaWaterfall");
          }
          else
          {
            VillaGui.StopWaterSFx("villaWaterfall");
            GameObject.Find("villaWaterfall").renderer.enabled = false;
          }
        }
      }
      else
      {
        if (upgradeTransform.name == "villaUpRockeryA")
        {
          VillaGui.StopWaterSFx("villaFountainWaterA");

          GameObject.Find("villaFountainWaterA").renderer.enabled = false;
        }
        else if (upgradeTransform.name == "villaUpRockeryB")
        {
          VillaGui.StopWaterSFx("villaFountainWaterB");

          GameObject.Find("villaFountainWaterB").renderer.enabled = false;
        }
        else if (upgradeTransform.name == "villaUpPond")
        {
          GameObject.Find("villaWaterfall").renderer.enabled = false;
          VillaGui.StopWaterSFx("villaWaterfall");
        }
        else if (upgradeTransform.name == "villaUpChimney")
        {
          GameObject go = GameObject.Find("villaFumarole");

          // Clear then Pause removes live particles instead of freezing them on screen.
          go.particleSystem.Clear();
          go.particleSystem.Pause();
        }
        element.fadeOutUpgrade();
      }
    }

    GameObject villaWeddingStuff = GameObject.Find("villaWeddingStuff");
    GameObject villaWorkers = GameObject.Find("villaWorkers");

    // Married means trophy level 3: wedding items are shown and workers hidden, the reverse
    // otherwise; children without a renderer are skipped.
    bool isMarried = Singleton<SaveManager>.Instance.ProfileData.GetTrophyLevel("trophyRealMarried") == 3;

    foreach (Transform t in villaWeddingStuff.transform)
    {
      if (t.renderer != null)
      {
        t.renderer.enabled = isMarried;
      }
    }

    foreach (Transform t in villaWorkers.transform)
    {
      if (t.renderer != null)
      {
        t.renderer.enabled = !isMarried;
      }
    }
  }

  #endregion
}
