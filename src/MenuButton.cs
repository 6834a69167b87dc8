/*
 * A menu button that creates its pause menu from a prefab in Awake and labels itself. It opens the
 * menu on a click, on Escape, or when the application is paused during a running level. action
 * shows the menu and then disables the button, which also starts out not clickable.
 */
using UnityEngine;

public class MenuButton : GuiBehavior {
  public Object m_PauseMenuPrefab;

  private PauseMenu m_PauseMenu;

  public bool Activate {
    set {
      Clickable = value;
    }
  }

  public int SetFrameDisabled {
    set {
      FrameDisabled = value;
    }
  }

  public override void Awake() {
    base.Awake();
    if (m_PauseMenuPrefab != null) {
      m_PauseMenu = (Instantiate(m_PauseMenuPrefab) as GameObject).GetComponentInChildren<PauseMenu>();
    }

    gameObject.GetComponentInChildren<TextMesh>().text = LangManager.Instance.GetText("ingameMenuButtonMenu");

    // A prefab is required: without one m_PauseMenu is null and this throws.
    m_PauseMenu.MenuButton = this;

    OnMouseClick = (GuiBehavior ob) => {
      action();
    };
    Clickable = false;
  }

  private void Update() {
    if(Clickable && Input.GetKeyUp(KeyCode.Escape)) {
      OnApplicationPause(true);
    }
  }

  public void OnApplicationPause (bool paused) {
    // Opens only while the level has started, has not finished, and timeScale is nonzero.
    if (paused && GameWorld.Instance.IsLevelStarted && !GameWorld.Instance.IsLevelFinished && Time.timeScale != 0.0f) {
      Debug.Log("Paused");
      action();   	    
    } else if (!paused) {
      Debug.Log("Unpaused");	
    }
  }

  public void action() {
    m_PauseMenu.show();
    SetFrameDisabled = 1;
    Activate = false;
  }
}
