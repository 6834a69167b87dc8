/*
 * Shows a banner with one localized message per SubtitleType, made of a middle sprite stretched to
 * the text width and two end caps placed against it. Start caches the parts and fills the message
 * table indexed by the enum, then deactivates the object at alpha 0. show reactivates, resizes and
 * fades in; hide fades out. Problem messages hide themselves after m_FadeOutDelay. Until the level
 * has started, a mouse-up or touch while a message is showing calls levelStarted and fires the
 * LevelStarted event; for ClickToStart this waits until the fade-in time has passed.
 */
using UnityEngine;
using System.Collections;

public class IngameSubtitles : MonoBehaviour {
  /// <summary>
  /// None is -1 so that real types start at 0. Count then equals the number of messages and sizes
  /// m_Subtitles, so show must not be given None or Count.
  /// </summary>
  public enum SubtitleType {
    None = -1,
    NoAcess,
    CantOpen,
    NoActors,
    NoWood,
    NoSeed,
    NoTool,
    NoRock,
    NoCash,
    LevelCompleted,
    ClickToStart,
    NoTNT,
    MaxTNT,
    NoO2,
    MaxO2,
    Busy,
    NoStand,
    UnloadSailboat,

    Count
  }

  public Vector2 m_SubtitlePosition;
  public float m_FadeInTime;
  public float m_FadeOutTime;
  public float m_FadeOutDelay;

  private Transform m_EastPart;
  private Transform m_WestPart;
  private TextMesh m_SubtitleText;
  private Renderer m_Renderer;
  /// <summary>
  /// Half-width of the east cap, x only, used to place both caps flush against the middle.
  /// </summary>
  private Vector3 m_SideExtents;
  private bool m_IsFadeNeeded;
  private bool m_IsHidden;
  private float m_TimePassed;
  private string[] m_Subtitles;
  /// <summary>
  /// Once true, Update stops watching for the start click.
  /// </summary>
  private bool m_hasLevelStarted;
  private SubtitleType m_CurrentSubtitleType;

  private void Start() {
    LangManager lang = LangManager.Instance;
    m_IsFadeNeeded = false;
    m_TimePassed = 0;
    m_IsHidden = true;
    m_hasLevelStarted = false;
    m_CurrentSubtitleType = SubtitleType.None;

    gameObject.transform.position = new Vector3(m_SubtitlePosition.x, m_SubtitlePosition.y, 0);
    m_SubtitleText = gameObject.GetComponentInChildren<TextMesh>();
    m_SubtitleText.text = string.Empty;
    foreach (Transform child in gameObject.transform) {
      switch (child.name) {
      case "ingameProblemMid":
        m_Renderer = child.renderer;
        break;
      case "ingameProblemE":
        m_EastPart = child;
        m_SideExtents = m_EastPart.renderer.bounds.extents;
        m_SideExtents.y = m_SideExtents.z = 0;
        break;
      case "ingameProblemW":
        m_WestPart = child;
        break;
      }
    }

    // Every type from NoAcess to UnloadSailboat gets an entry below.
    m_Subtitles = new string[(int)SubtitleType.Count];
    m_Subtitles[(int)SubtitleType.CantOpen] = lang.GetText("problemCantOpen");
    m_Subtitles[(int)SubtitleType.ClickToStart] = lang.GetText("clickToStart");
    m_Subtitles[(int)SubtitleType.LevelCompleted] = lang.GetText("levelCompleted");
    m_Subtitles[(int)SubtitleType.NoAcess] = lang.GetText("problemNoAccess");
    m_Subtitles[(int)SubtitleType.NoActors] = lang.GetText("problemNoActors");
    m_Subtitles[(int)SubtitleType.NoCash] = lang.GetText("problemNoManaCash");
    m_Subtitles[(int)SubtitleType.NoRock] = lang.GetText("problemNoManaRock");
    m_Subtitles[(int)SubtitleType.NoSeed] = lang.GetText("problemNoManaSeed");
    m_Subtitles[(int)SubtitleType.NoTool] = lang.GetText("problemNoManaTool");
    m_Subtitles[(int)SubtitleType.NoWood] = lang.GetText("problemNoManaWood");

    m_Subtitles[(int)SubtitleType.NoTNT]    = lang.GetText("problemNoManaTNT");
    m_Subtitles[(int)SubtitleType.MaxTNT]   = lang.GetText("problemMaximumTNT");
    m_Subtitles[(int)SubtitleType.NoO2]     = lang.GetText("problemNoManaO2");
    m_Subtitles[(int)SubtitleType.MaxO2]    = lang.GetText("problemMaximumO2");

    m_Subtitles[(int)SubtitleType.Busy]     = lang.GetText("problemBusy");

    m_Subtitles[(int)SubtitleType.NoStand]     = lang.GetText("problemNoManaStand");

    m_Subtitles[(int)SubtitleType.UnloadSailboat]     = lang.GetText("problemUnloadSailboat");

    gameObject.SetActive(false);

    iTween.FadeTo(gameObject, 0.0f, 0.0f);
  }



  private void OnDestroy() {
  }

  private void Update() {
    // The delay is counted from the moment show reset m_TimePassed.
    if (m_IsFadeNeeded) {
      m_TimePassed += Time.deltaTime;
      if (m_TimePassed >= m_FadeOutDelay) {
        m_IsFadeNeeded = false;
        hide();
      }
    }

    // if level clicktostart..
    if (!m_hasLevelStarted
    && m_CurrentSubtitleType != SubtitleType.None) {
      if (m_CurrentSubtitleType == SubtitleType.ClickToStart) {
        m_TimePassed += Time.deltaTime;
        // Clicks during the fade-in are ignored for ClickToStart.
        if (m_TimePassed > m_FadeInTime) {
          if (Input.GetMouseButtonUp(0) || Input.touchCount > 0) {
            levelStarted();
            EventManager.Instance.Trigger(GameEvent.LevelStarted, null);
          }
        }
      } else {
        // Any other shown message starts the level on the first mouse-up, or while any touch is
        // down.
        if (Input.GetMouseButtonUp(0) || Input.touchCount > 0) {
          levelStarted();
          EventManager.Instance.Trigger(GameEvent.LevelStarted, null);
        }
      }
    }
  }

  public void show(SubtitleType type, bool notAProblem = false) {
    m_SubtitleText.text = m_Subtitles[(int)type];
    gameObject.SetActive(true);
    positionFrame();
    // notAProblem keeps the message up until hide is called; otherwise Update hides it after the
    // delay.
    m_IsFadeNeeded = !notAProblem;
    m_TimePassed = 0;
    m_CurrentSubtitleType = type;
    m_IsHidden = false;

    Hashtable param;
    param = new Hashtable();
    param.Add("ignoretimescale", true);
    param.Add("alpha", 1f);
    param.Add("time", m_FadeInTime);
    iTween.FadeTo(gameObject, param);
  }

  public void hide() {
    // The guard makes repeated hides no-ops. Stopping iTween cancels a running fade-in so that the
    // fade-out is not overridden.
    if (m_IsHidden)
      return;

    m_IsHidden = true;

    iTween.Stop(gameObject, true);
    Hashtable param;
    param = new Hashtable();
    param.Add("ignoretimescale", true);
    param.Add("alpha", 0f);
    param.Add("time", m_FadeOutTime);
    iTween.FadeTo(gameObject, param);
  }

  private void positionFrame() {
    float width = m_SubtitleText.renderer.bounds.size.x;
    // Adds width mod 2, so 37 becomes 38 and 40 stays 40.
    width += width % 2;
    // A ratio to the middle's current world width, so the scale is applied on top of the last
    // resize and the middle ends as wide as the text.
    float widthMod = width / m_Renderer.bounds.size.x;

    Vector3 scale = m_Renderer.transform.localScale;
    scale.x *= widthMod;
    m_Renderer.transform.localScale = scale;

    Vector3 sideOffset = m_Renderer.bounds.extents;
    sideOffset.y = sideOffset.z = 0;
    Vector3 pos = m_Renderer.bounds.center;

    // Each cap sits past the middle's edge by its own half-width.
    m_EastPart.position = pos + sideOffset + m_SideExtents;
    m_WestPart.position = pos - sideOffset - m_SideExtents;
  }

  private void levelStarted() {
    m_hasLevelStarted = true;
    m_TimePassed = 0;
    // Only ClickToStart fades out here; other messages keep their own timing.
    if (m_CurrentSubtitleType == SubtitleType.ClickToStart) {
      iTween.FadeTo(gameObject, 0.0f, m_FadeOutTime);
    }

    // Resource generation on the van starts only in the normal mode, not in ThiefMode, ExploraMode
    // or CoinFrenzy.
    if(GameWorld.Instance != null 
    && !GameWorld.Instance.ThiefMode 
    && !GameWorld.Instance.ExploraMode 
    && !GameWorld.Instance.CoinFrenzy) {
      
      Van collectingVan = FindObjectOfType<Van>();
      if (collectingVan != null) {
        collectingVan.triggerResgen();
      }
    }
  }

  private void showComponents(bool isTrue) {
    Renderer[] subtitleComponents = gameObject.GetComponentsInChildren<Renderer>();
    foreach (Renderer element in subtitleComponents) {
      element.enabled = isTrue;
    }
  }
} //class IngameSubtitles
