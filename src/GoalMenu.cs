/*
 * Shows a goals header built from a child named "goal" and keeps its "[AMOUNT]" counter text
 * current. On tablets it writes the goal text once with the placeholder removed. On other devices
 * it keeps the text as a template, restyles the label and fits the frame to the counter's width.
 * When the current level names a bonus design goal, Start also creates a bonus object, and the
 * click handler and collider switches are passed on to it. Goals queued with RegisterGoalForMoving
 * are updated one at a time through Invoke: the first after 1 second, then one every 0.5 seconds
 * until the queue is empty.
 */
using UnityEngine;
using System.Collections.Generic;

public class GoalMenu : MonoBehaviour {
  public GameObject m_GoalBonusPrefab;
  public Vector2 m_GoalBonusPosition;
  public Font m_GoalMobileFont;

  private GuiBehavior m_GoalTitleFrame;
  private TextMesh m_GoalTitle;
  private List<Goal> m_RegisteredGoals;
  private string m_GoalTextTemplate;
  private int m_AccomplishedGoalsCount;
  private int m_GoalCount;
  private bool m_IsEnabled;

  public GoalBonus m_GoalBonus { get; private set; }
  
  public string GoalTitle {
    get {
      return (m_GoalTitle == null) ?
        string.Empty :
        m_GoalTitle.text;
    }

    set {
      if (m_GoalTitle != null)
        m_GoalTitle.text = value;
    }
  }
  
  /// <summary>
  /// Reads FrameNormal but writes FrameGlobal. It is true only when the frame's normal index is 1,
  /// and false when Start found no GuiBehavior on "goal".
  /// </summary>
  public bool GoalTitleActive {
    get
    {
      if(m_GoalTitleFrame != null)
        return (m_GoalTitleFrame.FrameNormal == 1);
      return false;
    }
    set {
      if (m_GoalTitleFrame != null)
        m_GoalTitleFrame.FrameGlobal = value ? 1 : 0;
    }
  }

  public int AccomplishedGoalsCount {
    get {
      return m_AccomplishedGoalsCount;
    }
    // Start resets both counts to 0, so values set before Start are lost. Until Start stores a
    // template, and always on tablets, the setter changes only the field.
    set {
      m_AccomplishedGoalsCount = value;
      SetGoalsCount();
    }
  }
  public int GoalCount {
    get {
      return m_GoalCount;
    }
    set {
      m_GoalCount = value;
      SetGoalsCount();
    }
  }

  /// <summary>
  /// Write-only. This needs a child named "goal": FindChild returns null without one, and the next
  /// call then throws.
  /// </summary>
  public GuiBehavior.MouseDelegate OnMouseClick {
    set {
      GuiBehavior[] subMenuGuiBehaviors = transform.FindChild("goal").GetComponentsInChildren<GuiBehavior>();
      foreach (GuiBehavior element in subMenuGuiBehaviors) {
        element.OnMouseClick = value;
      }
      if (m_GoalBonus != null)
        m_GoalBonus.GetComponent<GuiBehavior>().OnMouseClick = value;
    }
  }

  public bool EnableButtons {
    get {
      return m_IsEnabled;
    }
    set {
      m_IsEnabled = value;
      Collider2D[] subMenuColliders = transform.FindChild("goal").GetComponentsInChildren<Collider2D>();
      foreach (Collider2D element in subMenuColliders) {
        element.enabled = m_IsEnabled;
      }
      if (m_GoalBonus != null)
        m_GoalBonus.collider2D.enabled = m_IsEnabled;
    }
  }
  private void Start() {
    m_IsEnabled = true;
    m_GoalCount = 0;
    m_AccomplishedGoalsCount = 0;
    foreach (Transform child in transform) {
      switch (child.name) {
      case "goal":
        m_GoalTitleFrame = child.GetComponent<GuiBehavior>();
        if (m_GoalTitleFrame != null)
          m_GoalTitleFrame.Clickable = false;
        m_GoalTitle = child.GetComponentInChildren<TextMesh>();
        break;
      }
    }

    // Without a prefab, or when BonusDesignGoal is empty, m_GoalBonus stays null, and the null
    // checks in OnMouseClick and EnableButtons skip it.
    if (m_GoalBonusPrefab != null && LevelManager.Instance.CurrentLevel.BonusDesignGoal != string.Empty) {
      m_GoalBonus = (Instantiate(m_GoalBonusPrefab) as GameObject).GetComponent<GoalBonus>();
    }

    // Hides the title frame at start, so GoalTitleActive reads false until someone sets it.
    GoalTitleActive = false;

    if (MobileUtils.IsTablet) {
      // The null template makes SetGoalsCount a no-op, so the tablet title never shows counts.
      m_GoalTextTemplate = null; //Will not change in tablets
      GoalTitle = LangManager.Instance.GetText("goals").Replace("[AMOUNT]", string.Empty);
      return;
    }

    m_GoalTextTemplate = LangManager.Instance.GetText("goals");
    transform.FindChild("ornamentL").renderer.enabled = false;
    transform.FindChild("ornamentR").renderer.enabled = false;
    Transform goalFrame = transform.FindChild("goal");
    goalFrame.GetComponent<GuiResponsive>().Offset = new Vector2(83, 34);

    GuiBehavior goalIndicatorGui = gameObject.GetComponent<GuiBehavior>();
    goalIndicatorGui.Label.characterSize = 7;
    goalIndicatorGui.Label.fontSize = 35;
    goalIndicatorGui.Label.transform.position += new Vector3(5, 8);
    goalIndicatorGui.Label.font = m_GoalMobileFont;
    goalIndicatorGui.Label.renderer.material = m_GoalMobileFont.material;
    // This must run before the width is measured on the next line, so that the frame is sized for
    // the "(0/0)" text. Later count changes do not resize it.
    SetGoalsCount();

    float pixelWidth = goalIndicatorGui.Label.GetPixelSize().x;
    GuiResizable resizable = gameObject.GetComponentInChildren<GuiResizable>();
    resizable.PixelContentSize = new Vector2(pixelWidth, resizable.PixelContentSize.y);
    Transform dotDecoration = goalFrame.FindChild("dot");
    if (dotDecoration != null) {
      // Places the dot left of the frame centre by half the content width plus 20% of the dot
      // sprite's width. With content 200 and a sprite 50 wide, x = frame.x - 100 - 10.
      dotDecoration.transform.position = new Vector3(
        goalFrame.position.x
        - resizable.PixelContentSize.x * 0.5f
        - (dotDecoration.renderer as SpriteRenderer).sprite.rect.width * 0.2f,
        goalFrame.position.y,
        dotDecoration.transform.position.z);
    }

    GuiResponsive goalResponsive = gameObject.GetComponent<GuiResponsive>();
    // The horizontal offset grows with the content: a width of 200 gives 100 - 44 = 56, and the
    // existing vertical offset is kept.
    goalResponsive.Offset = new Vector2(resizable.PixelContentSize.x * 0.5f - 44, goalResponsive.Offset.y);
  }

  private void SetGoalsCount() {
    if (m_GoalTextTemplate == null)
      return;
    // With 2 of 5 goals done, a template "Goals [AMOUNT]" becomes "Goals (2/5)".
    GoalTitle = m_GoalTextTemplate.Replace("[AMOUNT]", "(" + m_AccomplishedGoalsCount + "/" + m_GoalCount + ")");
  }

  public void RegisterGoalForMoving(Goal goal) {
    if (m_RegisteredGoals == null)
      m_RegisteredGoals = new List<Goal>();

    m_RegisteredGoals.Add(goal);

    //This cannot be done in parallel.    
    if(!IsInvoking("TryGoalUpdate"))
      Invoke("TryGoalUpdate", 1.0f);
  }

  /// <summary>
  /// Takes the oldest queued goal, updates it, and reschedules itself while goals remain. Three
  /// goals registered together are updated at 1.0 s, 1.5 s and 2.0 s. This is only scheduled after
  /// RegisterGoalForMoving has created the list.
  /// </summary>
  private void TryGoalUpdate() {
    if (m_RegisteredGoals.Count == 0)
      return;

    Goal firstInLine = m_RegisteredGoals[0];

    m_RegisteredGoals.Remove(firstInLine);
    firstInLine.UpdateGoalsPosition();

    if (m_RegisteredGoals.Count >= 1) {
      // Cancelling first keeps a single pending call, so updates stay 0.5 s apart.
      if (IsInvoking("TryGoalUpdate"))
        CancelInvoke("TryGoalUpdate");
      Invoke("TryGoalUpdate", 0.5f);
    }
  }
} //class GoalMenu
