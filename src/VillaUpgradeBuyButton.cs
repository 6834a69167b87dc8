/*
 * Drives the buy or change icon that sits over a villa upgrade: assigning Upgrade parents it to
 * that upgrade, places it and picks which sprite frames to animate, while show, fadeIn, fadeOut
 * and showDisabled tween its alpha with iTween and switch its 2D collider. It starts fully
 * transparent with no collision, so it is inert until show(true). freeze stops fadeIn and fadeOut
 * from tweening, and show(true) lifts the freeze.
 */
using UnityEngine;

public class VillaUpgradeBuyButton : GuiBehavior
{
  #region PRIVATE_MEMBER_VARIABLES
  private const float FADE_TIME = 0.3f;

  public Sprite[] m_BuySprites;
  public Sprite[] m_ChangeSprites;
  public Sprite[] m_ProblemSprites;

  private VillaUpgradeElement m_Upgrade;
  private FrameAssist m_Assist;

  private bool m_isFrozen = false;
  #endregion

  #region UNITY_FUNCTIONS
  public override void Awake()
  {
    // Starts invisible so the first show(true) fades it in from zero.
    gameObject.renderer.material.color = new Color(1,1,1,0);

    enableCollision(false);
  }

  #endregion

  #region PRIVATE_FUNCTIONS
  #endregion

  #region PUBLIC_FUNCTIONS
  public void show(bool isTrue)
  {
    if (isTrue)
    {
      unFreeze();

      float alpha = 1;
      if (m_Upgrade != null && m_Upgrade.IsChangeable) alpha = 1;
      iTween.FadeTo(gameObject, alpha, FADE_TIME);
    }
    else
    {
      iTween.FadeTo(gameObject, 0, FADE_TIME);
    }
  
    if (isTrue)
    {
      // The collider comes on only once the fade time has passed, so the button takes no taps
      // while still fading in.
      Invoke("SetCollider", FADE_TIME);
    }
    else
    {
      // A collider still pending from a show(true) within the fade time must not come on.
      CancelInvoke("SetCollider");
      enableCollision(false);
    }
  }

  public void SetCollider ()
  {
    enableCollision(true);
  }

  public void showDisabled()
  {
    // Disabled look: partly visible at 0.4 alpha, with collision off.
    iTween.FadeTo(gameObject, 0.4f, FADE_TIME);

    enableCollision(false);
  }

  public void enableCollision(bool isTrue)
  {
    gameObject.collider2D.enabled = isTrue;
  }

  public void fadeIn()
  {
    float alpha = 1;
    if (m_Upgrade != null && m_Upgrade.IsChangeable) alpha = 1;

    if (!m_isFrozen)
    {
      iTween.FadeTo(gameObject, alpha, FADE_TIME);
    }
  }

  public void fadeOut()
  {
    float alpha = 0.4f;
    // Changeable upgrades dim further, to 0.2 instead of 0.4; the tween is skipped while frozen.
    if (m_Upgrade != null && m_Upgrade.IsChangeable) alpha = 0.2f;

    if (!m_isFrozen)
    {
      iTween.FadeTo(gameObject, alpha, FADE_TIME);
    }
  }

  public void freeze()
  {
    m_isFrozen = true;
  }

  public void unFreeze()
  {
    m_isFrozen = false;
  }

  #endregion

  #region PROPERTIES
  public VillaUpgradeElement Upgrade
  {
    get
    {
      return(m_Upgrade);
    }
    set
    {
      m_Upgrade = value;

      // Re-parents under the upgrade at 80% scale and its origin; any icon position from data
      // below then overrides the local placement.
      this.transform.parent = value.transform;
      this.transform.localScale = new Vector3(0.8f, 0.8f, 1);
      this.transform.localPosition = new Vector3(0, 0, 0);

      // buy position
      BalanceManager.VillaData data = value.Upgrades[0].Data;

      if (data.UpgradeIconPosition.HasValue)
      {
        Vector2 position = data.UpgradeIconPosition.Value;

        this.transform.position = new Vector2(position.x, -position.y);
      }
      
      // change position
      data = value.Data;

      if (data.UpgradeIconPosition.HasValue)
      {
        Vector2 position = data.UpgradeIconPosition.Value;

        this.transform.position = new Vector2(position.x, -position.y);
      }

      m_Assist = GetComponent<FrameAssist>();

      // First match wins: unbought and costing more than the villa money shows problem frames;
      // unbought and affordable shows buy frames; bought with a choice of variants shows change
      // frames; bought without a choice hides the button. Cost comes from the element's own data.
      if (data.UpgradeCost > Singleton<SaveManager>.Instance.ProfileData.VillaMoneyAmount && !value.IsBought)
      {
        m_Assist.ReplaceFrames(m_ProblemSprites);
      }
      else if (!value.IsBought)
      {
        m_Assist.ReplaceFrames(m_BuySprites);
      }
      else if (value.IsChangeable)
      {
        m_Assist.ReplaceFrames(m_ChangeSprites);
      }
      else
      {
        show(false);
      }
    }
  }
  #endregion
}
