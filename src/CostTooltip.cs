/*
 * Shows a floating tooltip over the targeted object with its name, what it costs, what it gives
 * and, if one applies, a problem line, on a green or red resizable background. Setting Target
 * schedules Show after a short delay, and Show calls Prepare to fill the shared m_Costs array and
 * lay everything out. PrepareCosts and PrepareGains position the preallocated resource frames and
 * set the flags that Prepare then turns into problem messages. Update follows the target each
 * frame by mapping its position from the main camera into the GUI camera and keeping the tooltip
 * on screen, and bound game events re-run Prepare while a target is set.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class CostTooltip : MonoBehaviour
{
	public GameObject m_BackgroundGreenPrefab;
	public GameObject m_BackgroundRedPrefab;
	public GameObject m_ResourcePrefab;

	private static Vector2 ResourceFrameSize = new Vector2(40, 50);
	private static float VerticalOffset = 40;
	private static float MarginLeft = 24;
	private static float MarginTop = 24;
	private static float MarginRight = 24;  
	private static float MarginBottom = 38; 
	private static float Space = 12;
	private static float CostAndGainOffset = 2;
	private static float ProblemOffset = -4;
	private static int ResourceCount = 21;

	private TextMesh m_Title;
	private TextMesh m_Cost;
	private TextMesh m_Gain;
	private TextMesh m_Problem;
	
	private GameObject m_BackgroundGreen;
	private GameObject m_BackgroundRed;

	/// <summary>
	/// One slot per resource, negative for a cost and positive for a gain: 0-9 are creature types,
	/// 10-14 come from getObjectCosts and 15 upward from getObjectSpecialCosts.
	/// </summary>
	private int[] m_Costs = new int[ResourceCount];

	/// <summary>
	/// Built once in Awake and reused, so showing a tooltip only repositions, relabels and toggles
	/// these frames.
	/// </summary>
	private GuiBehavior[] m_CostFrames = new GuiBehavior[ResourceCount];
	private GuiBehavior[] m_GainFrames = new GuiBehavior[ResourceCount];

	// mapping of cost/gain frame to the global frame number in the texture atlas
	private int[] m_FrameMap = new int[] {0, 5, 6, 7, 8, 11, 12, 15, 16, 18, 0, 1, 2, 3, 9, 4, 10, 9, 13, 14, 17};

	/// <summary>
	/// Flags set by PrepareCosts and read later in Prepare to choose a problem message, so they are
	/// reset at the start of every Prepare.
	/// </summary>
	private bool m_NoResources;
	private bool m_MaxTnt;
	private bool m_MaxOxygen;

	// arguments for the fading
	private Hashtable m_FadeArgs = iTween.Hash("ignoretimescale", true);

	public bool IsVisible
	{
		get { return m_Shown; }
	}

	public ObjectBase Target
	{
		get
		{
			return m_Target;
		}
		set
		{
			// A pending Show is cancelled first, so moving across several objects restarts the
			// delay and only the last target shows; a null target hides at once.
			m_Target = value;
			if (m_Target != null) { // new valid target!
				if (IsInvoking("Show")) CancelInvoke("Show");
				Invoke("Show", 0.35f); // Show after 0.35 seconds to reduce flickering when moving on multiple objects.
			}else{ // no target!
				if (IsInvoking("Show")) CancelInvoke("Show");
				ShowComponents(false);
			}
		}
	}
	private ObjectBase m_Target;
	private bool m_Shown;

	private Camera m_MainCamera;
	private Camera m_GuiCamera;

	private int m_TntIdx;
	private int m_OxygenIdx;

	void Show()
	{
		// Reached through Invoke, so the target may have been cleared or the tooltip already shown
		// by the time it runs.
		if (m_Target == null || m_Shown) { // no target or already shown?
			return;
		}

		// Prepare runs before the fade-in so the text, frames and background size are final when
		// the tooltip appears.
		Prepare(m_Target);
		ShowComponents(true);
	}

	void ShowComponents(bool isTrue)
	{
		// Returning early on no change is why Awake sets m_Shown to true: the first
		// ShowComponents(false) in Start then really hides everything.
		if (isTrue == m_Shown) { // no change?
			return;
		}
		if (isTrue)
		{
			m_FadeArgs["alpha"] = 1f;
			m_FadeArgs["time"] = 0.2f;
			iTween.FadeTo(gameObject, m_FadeArgs);
		}
		else
		{
			// Hiding turns off all renderers and snaps alpha to zero with no fade time; showing
			// fades alpha to one over 0.2 seconds.
			Utils.SetVisibleRecursively(gameObject, false);
			m_FadeArgs["alpha"] = 0f;
			m_FadeArgs["time"] = 0.0f;
			iTween.FadeTo(gameObject, m_FadeArgs);
		}
		m_Shown = isTrue;
	}
	
	void Awake()
	{
		m_Shown = true;

		m_MainCamera = GameObject.Find("MainCamera").GetComponent<Camera>();
		m_GuiCamera = GameObject.FindWithTag("GuiCamera").GetComponent<Camera>();

		m_BackgroundGreen = Instantiate(m_BackgroundGreenPrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
		m_BackgroundGreen.transform.parent = gameObject.transform;
		m_BackgroundRed = Instantiate(m_BackgroundRedPrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
		m_BackgroundRed.transform.parent = gameObject.transform;

		// Children are found by name; only "title", "cost", "gain" and "problem" are used, and the
		// cost and gain tags must exist before the frame loops below parent frames to them.
		foreach (Transform child in transform)
		{
			switch (child.name)
			{
				case "title": { m_Title = child.GetComponent<TextMesh>(); break; }
				case "cost":  { m_Cost = child.GetComponent<TextMesh>(); break; }
				case "gain":  { m_Gain = child.GetComponent<TextMesh>(); break; }
				case "problem":  { m_Problem = child.GetComponent<TextMesh>(); break; }
			}
		}

		for (int i = 0; i < m_CostFrames.Length; i++) {
			GameObject go = Instantiate(m_ResourcePrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
			go.transform.parent = m_Cost.transform;
			Utils.SetVisible(go, false);
			m_CostFrames[i] = go.GetComponent<GuiBehavior>();

			// Both frame sets use the same m_FrameMap entry for a given slot, so a cost frame and
			// a gain frame for the same resource show the same atlas image.
			m_CostFrames[i].FrameGlobal = m_FrameMap[i];
		}
		for (int i = 0; i < m_GainFrames.Length; i++) {
			GameObject go = Instantiate(m_ResourcePrefab, gameObject.transform.position, gameObject.transform.rotation) as GameObject;
			go.transform.parent = m_Gain.transform;
			Utils.SetVisible(go, false);
			m_GainFrames[i] = go.GetComponent<GuiBehavior>();

			m_GainFrames[i].FrameGlobal = m_FrameMap[i];
		}

		m_Title.text = "Object Name";
		m_Cost.text = Singleton<LangManager>.Instance.GetText("cost");
		m_Gain.text = Singleton<LangManager>.Instance.GetText("gain");
		m_Problem.text = string.Empty;

		// Each of these events re-runs Prepare through UpdateInternal, which does nothing while no
		// target is set.
		Singleton<EventManager>.Instance.Bind(GameEvent.ObjectActionFinish, this, delegate(object obj) 
		                                      {
			UpdateInternal();
		});
		Singleton<EventManager>.Instance.Bind(GameEvent.ResourceChanged, this, delegate(object obj) 
		                                      {
			UpdateInternal();
		});
		Singleton<EventManager>.Instance.Bind(GameEvent.BonusHalfPrice, this, delegate(object obj) 
		                                      {
			UpdateInternal();
		});

		// The two highest slots, 19 and 20 with ResourceCount 21, are the TNT and oxygen slots
		// checked by PrepareCosts and CheckResource.
		m_TntIdx = ResourceCount - 2;
		m_OxygenIdx = ResourceCount - 1;
	}

	void Start()
	{
		ShowComponents(false);
	}

	void OnDestroy()
	{
		// the singleton might be wiped out before this object
		if (Singleton<EventManager>.Instance)
		{
			Singleton<EventManager>.Instance.Unbind(this);
		}
	}

	void UpdateInternal()
	{
		if (m_Target == null)
			return;
		Prepare(m_Target);
	}

	void Update()
	{
		if (m_Target != null) {
			// Scales the target's offset from the main camera by the ratio of the two orthographic
			// sizes; with main size 5 and GUI size 384, an offset of 2 becomes 153.6 GUI units.
			Vector2 pos = new Vector2(
				(m_Target.transform.position.x - m_MainCamera.transform.position.x) * m_GuiCamera.orthographicSize / m_MainCamera.orthographicSize,
				(m_Target.transform.position.y - m_MainCamera.transform.position.y) * m_GuiCamera.orthographicSize / m_MainCamera.orthographicSize);

			// The red background is the one in use whenever a problem text is set, as in Prepare.
			GuiResizable bg = (m_Problem.text == string.Empty ? m_BackgroundGreen.GetComponent<GuiResizable>() : m_BackgroundRed.GetComponent<GuiResizable>());

			float redirect = 0;
			float orthoAspect = m_GuiCamera.orthographicSize * m_GuiCamera.aspect;
			// Shifts the tooltip back inside the screen edge it overflows; with half-width 512,
			// pos.x 500 and a width of 200 the right edge is 600, so it moves left by 88 to 412.
			if (pos.x + bg.PixelSize.x / 2 > orthoAspect)
			{
				redirect = pos.x + bg.PixelSize.x / 2 - orthoAspect;
			}
			else if (pos.x - bg.PixelSize.x / 2 < -orthoAspect)
			{
				redirect = pos.x - bg.PixelSize.x / 2 + orthoAspect;
			}
			pos.x -= redirect;

			// Placed above the target by default; if a second step of the same height, less 20,
			// would pass the top of the GUI camera, it flips to below the target.
			float yRedirect = pos.y + bg.PixelSize.y * 0.2f + VerticalOffset;
			if (yRedirect + (bg.PixelSize.y * 0.2f + VerticalOffset) - 20f > m_GuiCamera.orthographicSize)
			{
				yRedirect = pos.y - bg.PixelSize.y * 0.2f - VerticalOffset - 10f;
			}
			transform.position = new Vector3(pos.x, yRedirect, transform.position.z);
		
			// The target is dropped when isDead() returns false or areAnyCreaturesSent() returns
			// true, and the next frame then hides the tooltip.
			if (!m_Target.isDead() || m_Target.areAnyCreaturesSent()) {
				Target = null;
			}
		}
		else if (IsVisible)
		{
			ShowComponents(false);
		}
	}

	void Prepare(ObjectBase obj)
	{
		m_NoResources = false;
		m_MaxTnt = false;
		m_MaxOxygen = false;

		// reset all costs/gains
		for (int i = 0; i < m_Costs.Length; i++) {
			m_Costs[i] = 0;
		}

		LevelObject levelObj = obj.GetComponent<LevelObject>();
		// Without a LevelObject or its balance data the costs stay cleared and nothing else in the
		// layout changes.
		if (levelObj == null)
			return;
		BalanceManager.ObjectData data = levelObj.Balance;
		if (data == null)
			return;

		// creature resources
		Dictionary<HumanResourceType, int> creatures = obj.getCreatureTypesList();
		foreach (KeyValuePair<HumanResourceType, int> kvp in creatures)
		{
			// Creature counts are stored negated, so they always count as costs.
			m_Costs[(int)kvp.Key] = -kvp.Value;
		}

		// gold, wood, stone, meat, mana
		int[] costs = obj.getObjectCosts();
		for (int i = 0; i < costs.Length; i++) {
			m_Costs[10 + i] = costs[i];
		}

		int[] specialCosts = obj.getObjectSpecialCosts();
		for (int i = 0; i < specialCosts.Length; i++) {
			m_Costs[15 + i] = specialCosts[i];
		}

		string problem = string.Empty;
		// The checks run in priority order and only the first match is kept.
		if (!obj.hasEnoughHumanResorces())
		{
			problem = "noActors";
		}
		else if (!obj.IsReachable && !obj.AllowActionWhenNotReachable) {
			problem = "noAccess";
		}
		else if (data.SpecialTag == "cantOpen")
		{
			problem = "cantOpen";
		}
		else if (m_Target is PowerUpStand) {
			PowerUpStand stand = m_Target as PowerUpStand;
			
			if (!stand.isStandBuilt ())
				problem = "NoManaStand";
		}
        else if (m_Target.GetComponent<NicoleBoat>() != null && m_Target.SetIndicatorRed)
        {
            problem = "UnloadSailboat";
        }

		Vector2 size = new Vector2();

		// title
		m_Title.text = Singleton<LangManager>.Instance.GetText(levelObj.Balance.BaseId + "Name");
		m_Title.renderer.enabled = true;
		size.x = Mathf.Max(size.x, m_Title.renderer.bounds.extents.x * 2);
		size.y += m_Title.renderer.bounds.extents.y * 2;

		// gain and cost tags
		m_Cost.renderer.enabled = m_Costs.Count(x => x < 0) > 0;
		m_Gain.renderer.enabled = m_Costs.Count(x => x > 0) > 0;

		float space = m_Cost.renderer.enabled && m_Gain.renderer.enabled ? Space : 0;
		Vector2 costsSize = PrepareCosts(m_Costs, obj);
		Vector2 gainsSize = PrepareGains(m_Costs);
		
		// The width is the widest of the title, the two tags side by side and the two frame rows
		// side by side.
		size.x = Mathf.Max(size.x, m_Cost.renderer.bounds.extents.x * 2 + space + m_Gain.renderer.bounds.extents.x * 2);
		size.x = Mathf.Max(size.x, costsSize.x + space + gainsSize.x);

		if (m_Cost.renderer.enabled || m_Gain.renderer.enabled) {
			size.y += Mathf.Max(m_Cost.renderer.bounds.extents.y * 2, m_Gain.renderer.bounds.extents.y * 2);
			size.y += Mathf.Max(costsSize.y, gainsSize.y);
		}

		// These flags are set inside PrepareCosts, so they are read only after it has run and only
		// when no earlier problem was found.
		if (problem == string.Empty && m_NoResources) {
			problem = "noMana";
		}

		if (problem == string.Empty && m_MaxTnt)
		{
			problem = "MaximumTNT";	
		}

		if (problem == string.Empty && m_MaxOxygen)
		{
			problem = "MaximumO2";	
		}

		// danger
		if (problem != string.Empty) {
			// The message key is "problem" followed by the chosen name, such as "problemnoMana".
			m_Problem.text = Singleton<LangManager>.Instance.GetText("problem" + problem);
			size.x = Mathf.Max(size.x, m_Problem.renderer.bounds.extents.x * 2);
			size.y += m_Problem.renderer.bounds.extents.y * 2;
		}
		else {
			m_Problem.text = string.Empty;
		}

		// Starts at the top of the content area: the centre plus half the content height, moved by
		// half the difference between opposing margins.
		Vector2 pos = new Vector2(
			gameObject.transform.position.x + MarginLeft * 0.5f - MarginRight * 0.5f,
			gameObject.transform.position.y + size.y * 0.5f - MarginTop * 0.5f + MarginBottom * 0.5f);
		
		// lay out general
		pos.y -= m_Title.renderer.bounds.extents.y;
		m_Title.transform.position = new Vector3(pos.x, pos.y, m_Title.transform.position.z);

		pos.y -= m_Title.renderer.bounds.extents.y + m_Cost.renderer.bounds.extents.y + CostAndGainOffset;
		// The cost tag moves left by half the gain row and the gain tag moves right by half the
		// cost row, so the two rows sit side by side around the centre.
		m_Cost.transform.position = new Vector3(pos.x - gainsSize.x * 0.5f - space * 0.5f, pos.y, m_Cost.transform.position.z);
		m_Gain.transform.position = new Vector3(pos.x + costsSize.x * 0.5f + space * 0.5f, pos.y, m_Gain.transform.position.z);

		if (m_Cost.renderer.enabled || m_Gain.renderer.enabled) {
			pos.y -= costsSize.y + m_Cost.renderer.bounds.extents.y + m_Problem.renderer.bounds.extents.y;
		}
		m_Problem.transform.position = new Vector3(pos.x, pos.y + ProblemOffset, m_Title.transform.position.z);
		pos.y -= m_Cost.renderer.bounds.extents.y;

		// background
		Utils.SetVisible(m_Problem.gameObject, m_Problem.text != string.Empty);
		Utils.SetVisible(m_BackgroundGreen, m_Problem.text == string.Empty);
		Utils.SetVisible(m_BackgroundRed, m_Problem.text != string.Empty);

		GuiResizable resize = (m_Problem.text == string.Empty ? m_BackgroundGreen.GetComponent<GuiResizable>() : m_BackgroundRed.GetComponent<GuiResizable>());
		// The chosen background gets twice the content size plus margins.
		resize.PixelSize = new Vector2((size.x + MarginLeft + MarginRight) * 2, (size.y + MarginTop + MarginBottom) * 2);
	}

	Vector2 PrepareCosts(int[] values, ObjectBase obj)
	{
		int count = values.Count(x => x < 0);

		// Frames are centred on their tag: with three costs the row is 120 wide and they sit at
		// -40, 0 and +40 from the tag.
		float offset = ResourceFrameSize.x * count;
		int index = 0;
		for (int i = 0; i < m_CostFrames.Length; i++) {
			GuiBehavior behaviour = m_CostFrames[i];

			// Every frame is hidden first, so frames from a previous target disappear unless this
			// pass shows them again.
			Utils.SetVisible(behaviour.gameObject, false);

			// The TNT and oxygen colours and flags are checked against the stands even when that
			// slot has no cost, before the sign check below.
			if (i == m_TntIdx && GameWorld.Instance.Demostand != null)
			{
				if (!GameWorld.Instance.Demostand.CheckStandTNTCount(values[m_TntIdx], false))
				{
					behaviour.Label.color = new Color(1f, 0.2f, 0.2f);
					m_MaxTnt = true;
				}
				else
				{
					behaviour.Label.color = new Color(1f, 1f, 0.4f);
				}
			}

			if (i == m_OxygenIdx && GameWorld.Instance.DiverStand != null)
			{
				if (!GameWorld.Instance.DiverStand.CheckStandOxygenCount(values[m_OxygenIdx], false))
				{
					behaviour.Label.color = new Color(1f, 0.2f, 0.2f);
					m_MaxOxygen = true;
				}
				else
				{
					behaviour.Label.color = new Color(1f, 1f, 0.4f);
				}
			}

			if (values[i] >= 0) continue;
			if (behaviour.transform.parent == null) continue;

			Vector3 parentpos = behaviour.transform.parent.transform.position;
			// CheckResource gets the positive amount; a shortfall colours the label red and raises
			// the no-resources flag.
			if (!CheckResource(i, -values[i]))
			{
				behaviour.Label.color = new Color(1f, 0.2f, 0.2f);
				m_NoResources = true;
			}
			else
			{
				behaviour.Label.color = new Color(1f, 1f, 0.4f);
			}
			if (i == 15) {
				// Slot 15 shows the object's HasWater value over the needed amount, and slot 16 is
				// shown as a time.
				behaviour.Label.text = obj.HasWater + "/" + (-values[i]).ToString();
			}
			else if (i == 16)
			{
				behaviour.Label.text = Utils.TimeToString(values[i]);
			}
			else {
				behaviour.Label.text = (-values[i]).ToString();
			}

			behaviour.transform.position = new Vector3(parentpos.x -  (offset - ResourceFrameSize.x) * 0.5f + index * ResourceFrameSize.x, parentpos.y - ResourceFrameSize.y * 0.5f, parentpos.z);
			Utils.SetVisible(behaviour.gameObject, true);
			index++;
		}

		return new Vector2(offset, ResourceFrameSize.y);
	}

	Vector2 PrepareGains(int[] values)
	{
		// Mirrors PrepareCosts for positive values, with no resource checks and a "+" prefix.
		int count = values.Count(x => x > 0);
		float offset = ResourceFrameSize.x * count;
		int index = 0;
		for (int i = 0; i < m_GainFrames.Length; i++) {
			GuiBehavior behaviour = m_GainFrames[i];

			Utils.SetVisible(behaviour.gameObject, false);

			if (values[i] <= 0) continue;
			if (behaviour.transform.parent == null) continue;

			Vector3 parentpos = behaviour.transform.parent.transform.position;
			// Slot 16 is checked first, so the bonus adjustments below never apply to it.
			if (i == 16) {
				behaviour.Label.text = "+" + Utils.TimeToString(values[i]);
			}
			else if (BonusMenu.AddOneRes && i < 15)
			{
				behaviour.Label.text = "+" + (values[i] + 1).ToString();
			}
			else if (BonusMenu.DoubleCoins && i == 18)
			{
				behaviour.Label.text = "+" + (values[i] * 2).ToString();
			}
			else {
				behaviour.Label.text = "+" + values[i].ToString();
			}

			behaviour.transform.position = new Vector3(parentpos.x -  (offset - ResourceFrameSize.x) * 0.5f + index * ResourceFrameSize.x, parentpos.y - ResourceFrameSize.y * 0.5f, parentpos.z);
			Utils.SetVisible(behaviour.gameObject, true);
			index++;
		}

		return new Vector2(offset, ResourceFrameSize.y);
	}

	/// <summary>
	/// Check if we have the required resources.
	/// </summary>
	public bool CheckResource(int index, int amount) {
		ResourceManager mgr = Singleton<ResourceManager>.Instance;

		// Slots 0-9 map to human resource types and 10-14 to resource types by subtracting 10; TNT
		// and oxygen are compared with the held special resources.
		if (index >= 0 && index < 10)
		{
			return mgr.CheckHumanResource((HumanResourceType)index, amount);
		}
		if (index >= 10 && index < 15) 
		{
			return mgr.CheckResource((ResourceType)index - 10, amount);
		}
		if (index == m_TntIdx)
		{
			return amount <= Singleton<ResourceManager>.Instance.GetSpecialResource(SpecialResourceType.Tnt);
		}
		if (index == m_OxygenIdx)
		{
			return amount <= Singleton<ResourceManager>.Instance.GetSpecialResource(SpecialResourceType.Oxygen);
		}
		// Any other slot, such as 15 to 18, always counts as affordable.
		return true;
	}
}
