using UnityEngine;

/// <summary>
/// The guards of level a06 ("SecurityGuardsManager"): after the "a06ready" dialogue the two workers
/// flee to "field1" and the guards, the creatures under this object, run after them.
/// </summary>
public class A06SecurityGuards : MonoBehaviour
{
	public void ChaseAfterPlayer()
	{
		Field escapeField = GameObject.Find("field1").GetComponent<Field>();
		foreach (CreatureBase guard in GetComponentsInChildren<CreatureBase>(true))
		{
			if (guard.ParentField == null)
			{
				guard.ParentField = Field.FindNearest(guard);
			}
			guard.ChangeVisibility(true);
			guard.Goto(escapeField);
		}
	}
}
