using System;
using UnityEngine;

/// <summary>
/// Ring of choice buttons over a target. Prefab: this component with the children "choice1" to
/// "choice4", each a GuiBehavior with a collider and a FrameAssist (frames 0 normal, 1 hover,
/// 2 pressed, 3 inactive, 4 current choice) and a child "icon" with a FrameAssist (in game:
/// 0 tool, 1 seed, 2 rock, 3 wood, then plant level 1, 2, ...; villa: choice 1, 2, ...).
/// Choices are 1-based. In game a click hides the menu and calls the target; in the villa it
/// raises OnMouseClick and the menu stays open.
/// </summary>
public class ChoiceMenu : MonoBehaviour
{
	private const int FRAME_CURRENT = 4;
	private const int ICON_PLANT = 4;

	public float m_Radius = 60f;
	/// <summary>
	/// Room kept between the buttons and the screen edge by the villa's position check.
	/// </summary>
	public float m_ScreenMargin = 30f;

	public Action<ChoiceMenu> OnHide;
	public Action<ChoiceMenu, int> OnMouseClick;

	private GuiBehavior[] m_Buttons;
	private MonoBehaviour m_Target;
	private Action<int> m_OnChoice;

	public MonoBehaviour Target { get { return m_Target; } }

	/// <summary>
	/// While set, a click outside the menu does not close it.
	/// </summary>
	public bool TutorialBlockChoiceMenu { get; set; }
	public bool VillaBlockChoiceMenu { get; set; }

	/// <summary>
	/// While set, the choice buttons ignore clicks.
	/// </summary>
	public bool TutorialBlockButtons { get; set; }

	private void Awake()
	{
		m_Buttons = new GuiBehavior[4];
		for (int i = 0; i < m_Buttons.Length; ++i)
		{
			int level = i + 1;
			m_Buttons[i] = transform.FindChild("choice" + level).GetComponent<GuiBehavior>();
			m_Buttons[i].OnMouseClick = (o) => OnChoiceClicked(level);
			m_Buttons[i].gameObject.SetActive(false);
		}
	}

	private void Update()
	{
		if (m_Target == null || TutorialBlockChoiceMenu || VillaBlockChoiceMenu || !Input.GetMouseButtonDown(0)) return;

		foreach (GuiBehavior button in m_Buttons)
		{
			if (button.gameObject.activeSelf && Singleton<SortedRaycastManager>.Instance.InteractWith(button.gameObject)) return;
		}
		Hide();
	}

	/// <summary>
	/// Plant levels 1 to AvailablePlantLevel; a changeable plant marks its grown level. Inactive
	/// when only shown (the one-argument form).
	/// </summary>
	public void Show(Plant target, bool active = false)
	{
		int[] icons = new int[target.AvailablePlantLevel];
		for (int i = 0; i < icons.Length; ++i) icons[i] = ICON_PLANT + i;
		Open(target, active, icons, target.CanChangeType ? target.GrownLevel : 0, m_Radius, false);
		m_OnChoice = (level) => target.BuildByChoice(level);
	}

	public void Show(StandSwitch target, bool active)
	{
		Open(target, active, target.AvailableResources, target.SwitchCurResId + 1, m_Radius, false);
		m_OnChoice = (level) => target.BuildByChoice(level);
	}

	public void Show(NicoleBoat target, bool active)
	{
		Open(target, active, target.AvailableResources, 0, m_Radius, false);
		m_OnChoice = (level) => target.ResourceChosen(level);
	}

	/// <summary>
	/// Villa form: the ring is kept on screen, and a radius of 0 takes the default one.
	/// </summary>
	public void ShowWithPositionCheck(VillaUpgradeElement target, bool active, int choiceCount, int currentLevel, string upgradeName, float radius)
	{
		int[] icons = new int[choiceCount];
		for (int i = 0; i < icons.Length; ++i) icons[i] = i;
		Open(target, active, icons, currentLevel, radius > 0 ? radius : m_Radius, true);
		m_OnChoice = null;
	}

	public void Hide()
	{
		foreach (GuiBehavior button in m_Buttons) button.gameObject.SetActive(false);
		m_Target = null;
		m_OnChoice = null;
		if (OnHide != null) OnHide(this);
	}

	/// <summary>
	/// Marks the given choice as the current one.
	/// </summary>
	public void ChangeChoice(int level)
	{
		for (int i = 0; i < m_Buttons.Length; ++i)
		{
			m_Buttons[i].FrameNormal = (i + 1 == level) ? FRAME_CURRENT : 0;
		}
	}

	private void Open(MonoBehaviour target, bool active, int[] icons, int current, float radius, bool keepOnScreen)
	{
		m_Target = target;

		Camera cam = GuiCamera();
		Vector3 center = target.transform.position;
		if (cam != Camera.main)
		{
			// Into GUI camera units, as the cost tooltip does; the main camera may be zoomed or panned.
			Camera main = Camera.main;
			float ratio = cam.orthographicSize / main.orthographicSize;
			center = new Vector3((center.x - main.transform.position.x) * ratio, (center.y - main.transform.position.y) * ratio, 0);
		}
		if (keepOnScreen)
		{
			float maxX = cam.orthographicSize * cam.aspect - radius - m_ScreenMargin;
			float maxY = cam.orthographicSize - radius - m_ScreenMargin;
			center.x = Mathf.Clamp(center.x, cam.transform.position.x - maxX, cam.transform.position.x + maxX);
			center.y = Mathf.Clamp(center.y, cam.transform.position.y - maxY, cam.transform.position.y + maxY);
		}
		transform.position = new Vector3(center.x, center.y, transform.position.z);

		int count = Mathf.Min(icons.Length, m_Buttons.Length);
		for (int i = 0; i < m_Buttons.Length; ++i)
		{
			GuiBehavior button = m_Buttons[i];
			button.gameObject.SetActive(i < count);
			if (i >= count) continue;

			// The ring starts on the left and goes clockwise.
			float angle = Mathf.PI - i * 2 * Mathf.PI / count;
			button.transform.position = transform.position + new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * radius;
			button.transform.FindChild("icon").GetComponent<FrameAssist>().Frame = icons[i];
			button.Clickable = active;
		}
		ChangeChoice(current);
	}

	private void OnChoiceClicked(int level)
	{
		if (TutorialBlockButtons) return;

		if (m_OnChoice == null)
		{
			if (OnMouseClick != null) OnMouseClick(this, level);
			return;
		}
		Action<int> choice = m_OnChoice;
		Hide();
		choice(level);
	}

	private static Camera GuiCamera()
	{
		GameObject cam = GameObject.FindWithTag("GuiCamera");
		return (cam != null) ? cam.GetComponent<Camera>() : Camera.main;
	}
}
