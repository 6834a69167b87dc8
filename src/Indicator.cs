/*
 * Places a coloured marker sprite over a target object or a field. Setting Target or FieldObj
 * shows or hides the marker, and Update re-runs Show every frame while a target is set. Show
 * chooses the colour. A reachable field is always green; a target is coloured red, yellow or green
 * by reachability, resources and cost, and only once its isDead check passes. Unless the target
 * supplies precomputed values, the marker is sized from a bounding box. PrepareIndicator takes
 * that box from the first FrameAssist polygon, falling back to a CircleCollider2D, and
 * SetPositionAndWidth uses it to scale and place the sprite.
 */
using UnityEngine;

public class Indicator : MonoBehaviour {
  public Color m_GreenColor;
  public Color m_YellowColor;
  public Color m_RedColor;

  /// <summary>
  /// When both are set, the target wins in PrepareIndicator and SetPositionAndWidth, but the field
  /// wins in Show if it is reachable.
  /// </summary>
  private ObjectBase m_Target;
  private FieldThiefMode m_FieldObj;
  private SpriteRenderer m_Renderer;
  /// <summary>
  /// Box corners relative to the owner's position. SetPositionAndWidth adds them to the target's
  /// position.
  /// </summary>
  private Vector2 m_min;
  private Vector2 m_max;

  public ObjectBase Target {
    get {
      return m_Target;
    }
    set {
      m_Target = value;
      if (value != null)
        Show();
      else
        Hide();
    }
  }

  public FieldThiefMode FieldObj {
    get {
      return m_FieldObj;
    }
    set {
      m_FieldObj = value;
      if (value != null)
        Show();
      else
        Hide();
    }
  }

  private void Awake() {
    m_Renderer = GetComponent<SpriteRenderer>();
    m_Renderer.enabled = false;
    m_min = new Vector2();
    m_max = new Vector2();
  }

  private void Show(bool isUpdate = false) {
    // The field branch is always green. An unreachable field falls through to the target checks.
    if (m_FieldObj != null && m_FieldObj.IsReachable) {
      m_Renderer.material.color = m_GreenColor;
      if (!isUpdate)
        PrepareIndicator();
      SetPositionAndWidth();
      m_Renderer.enabled = true;
      return;
    }

    // Returns without hiding, so a visible marker keeps its last colour and place.
    if (m_Target == null || m_Target.Chained)
      return;

    // Leaves the marker as it was unless the target is dead. It is not hidden here, so a marker
    // shown earlier stays visible.
    if (!m_Target.isDead())
      return;

    // PowerUpStand targets skip the sent-creatures check.
    if (!(Target is PowerUpStand) && m_Target.areAnyCreaturesSent())
      return;
    

    // The first matching check wins. Red: unreachable without permission, forced red, or not
    // enough human resources. Yellow: either action cost is unaffordable. Otherwise green.
    if (!m_Target.IsReachable && !m_Target.AllowActionWhenNotReachable) {
      m_Renderer.material.color = m_RedColor;
    } else if (m_Target.SetIndicatorRed) {
      m_Renderer.material.color = m_RedColor;
    } else if (!m_Target.hasEnoughHumanResorces()) {
      m_Renderer.material.color = m_RedColor;
    } else if (!m_Target.canAffordAction(false) || !m_Target.canAffordActionSpecial(false)) {
      m_Renderer.material.color = m_YellowColor;
    } else {
      m_Renderer.material.color = m_GreenColor;
    }

    m_Renderer.enabled = true;
    // Precomputed values skip the box work and set the scale and position directly.
    if (m_Target.IndicatorValuesSet) {
      transform.localScale = Vector3.one * m_Target.IndicatorWidth;
      transform.position = m_Target.IndicatorPosition;
      renderer.sortingOrder = 100;
    } else {
      if (!isUpdate)
        PrepareIndicator();
      SetPositionAndWidth();
    }
  }

  private void Update() {
    if (m_Target != null)
      Show();
  }

  private void Hide() {
    m_Renderer.enabled = false;
  }

  private void PrepareIndicator() {
    FrameAssist frame = null;
    if (m_Target != null) {
      frame = m_Target.GetComponent<FrameAssist>();
    } else if (m_FieldObj != null) {
      frame = m_FieldObj.GetComponent<FrameAssist>();
    }
    // Falls back to the circle when there is no FrameAssist or it has no polygons. If the circle
    // is also missing, m_min and m_max keep their previous values.
    if (frame == null) {
      PrepareIndicatorFromCircle();
      return;
    }
    if (frame.Points.Length == 0) {
      PrepareIndicatorFromCircle();
      return;
    }

    m_min.x = frame.Points[0].Verts[0].x;
    m_max.x = m_min.x;
    m_min.y = frame.Points[0].Verts[0].y;
    m_max.y = m_min.y;

    foreach (Vector2 vert in frame.Points[0].Verts) {
      if (m_min.x > vert.x)
        m_min.x = vert.x;
      if (m_max.x < vert.x)
        m_max.x = vert.x;
      if (m_min.y > vert.y)
        m_min.y = vert.y;
      if (m_max.y < vert.y)
        m_max.y = vert.y;
    }
  }

  private void PrepareIndicatorFromCircle() {
    CircleCollider2D circle = null;
    if (m_Target != null) {
      circle = m_Target.GetComponent<CircleCollider2D>();
    } else if (m_FieldObj != null) {
      circle = m_FieldObj.GetComponent<CircleCollider2D>();
    }

    if (circle == null)
      return;

    // A circle centred at (0,10) with radius 20 gives min (-20,-10) and max (20,30).
    m_min.x = circle.center.x - circle.radius;
    m_min.y = circle.center.y - circle.radius;
    m_max.x = circle.center.x + circle.radius;
    m_max.y = circle.center.y + circle.radius;
  }

  private void SetPositionAndWidth() {
    // Resetting to one first stops the ratio from compounding across frames. A box 60 wide with a
    // sprite 30 wide at scale 1 gives scale 2.
    transform.localScale = Vector3.one;
    transform.localScale *= (m_max.x - m_min.x) / renderer.bounds.size.x; 

    Vector2 indicatorOffset = Vector2.zero;
    float indicatorWidthSizeMod = 1;
    Vector3 targetPos = Vector2.zero;
    if (m_Target != null) {
      if (m_Target.ObjectLevelObject.Balance != null) {
        indicatorOffset = (Vector2)m_Target.ObjectLevelObject.Balance.IndicatorOffset;

        // A zero modifier counts as unset and leaves 1.
        if (m_Target.ObjectLevelObject.Balance.IndicatorWidthSizeMod != 0)
          indicatorWidthSizeMod = m_Target.ObjectLevelObject.Balance.IndicatorWidthSizeMod;

        if (m_Target.ObjectLevelObject.Balance.SpecialTag == "cantOpen") {
          m_Renderer.material.color = m_RedColor;
        }
      }
      targetPos = m_Target.transform.position;
      // Centres x on the box, and sets y to the box bottom plus a third of the scaled sprite
      // width.
      transform.position = new Vector3(targetPos.x + (m_max.x + m_min.x) / 2,
          targetPos.y + m_min.y + renderer.bounds.size.x / 3);
    } else if (m_FieldObj != null) {
      targetPos = m_FieldObj.transform.position;
      transform.position = targetPos;
      indicatorWidthSizeMod = 0.6f;
    }

    // The balance offset's y is flipped before it is applied.
    transform.position += Vector3.Scale(indicatorOffset, new Vector3(1, -1, 1));
    // Averages the modifier with 1: a field's 0.6 gives 0.8, and an unset modifier gives 1.
    transform.localScale *= (indicatorWidthSizeMod + 1) / 2;

    renderer.sortingOrder = 100;
  }
} //class Indicator
