using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Goal briefing, one row per level goal. Prefab: this component with the child "briefingOk" (a
/// GuiBehavior with a collider and a TextMesh label), and m_BriefGoalPrefab, a BriefGoal row (a
/// SpriteRenderer with the children "briefGoalText", a TextMesh, and "cross", a SpriteRenderer).
/// Closing hands control back to the in-game menu; in e09 the first close plays "e09begin",
/// whose end does that instead.
/// </summary>
public class BriefingMenu : MonoBehaviour
{
	public GameObject m_BriefGoalPrefab;
	public Vector2 m_FirstRowPosition;
	public float m_RowSpacing = 40f;

	private List<Goal> m_Goals = new List<Goal>();
	private List<BriefGoal> m_Rows = new List<BriefGoal>();

	private void Awake()
	{
		Transform ok = transform.FindChild("briefingOk");
		ok.GetComponentInChildren<TextMesh>().text = Singleton<LangManager>.Instance.GetText("storyButtonContinue");
		ok.GetComponentInChildren<GuiBehavior>().OnMouseClick = (o) => { OnOkButtonClicked(); };

		showComponents(false);
	}

	public void initGoals(List<Goal> goals)
	{
		foreach (BriefGoal row in m_Rows) Destroy(row.gameObject);
		m_Rows.Clear();
		m_Goals = goals;

		for (int i = 0; i < goals.Count; ++i)
		{
			BriefGoal row = (Instantiate(m_BriefGoalPrefab) as GameObject).GetComponent<BriefGoal>();
			row.transform.parent = transform;
			row.transform.localPosition = m_FirstRowPosition + new Vector2(0, -i * m_RowSpacing);
			row.transform.FindChild("briefGoalText").GetComponent<TextMesh>().text = goals[i].Text;
			m_Rows.Add(row);
		}
		showComponents(false);
	}

	public void show()
	{
		showComponents(true);
		for (int i = 0; i < m_Rows.Count; ++i)
		{
			m_Rows[i].Complete = m_Goals[i].Completed;
			m_Rows[i].ShowComponents(true);
		}
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_open", transform, 1.0f);
	}

	private void OnOkButtonClicked()
	{
		showComponents(false);
		Singleton<AudioManager>.Instance.PlayFX("gui_dialog_close", transform, 1.0f);

		if (Singleton<LevelManager>.Instance.LevelID == "e09" && !FindObjectOfType<DialogueMenu>().isE09Done())
		{
			IngameMenu.Instance.TriggerDialogue("e09begin");
		}
		else
		{
			IngameMenu.Instance.OnHiddenBriefingMenu();
		}
	}

	private void showComponents(bool isTrue)
	{
		foreach (Renderer r in GetComponentsInChildren<Renderer>()) r.enabled = isTrue;
		foreach (Collider2D c in GetComponentsInChildren<Collider2D>()) c.enabled = isTrue;
	}
}
