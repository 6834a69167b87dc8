/*
 * Sets a creature stand to supply Ghosthunter workers and raises GhostHunterActive whenever its
 * action finishes, which lets ghost spawners start once their path is clear.
 */
using UnityEngine;

/// <summary>
/// The ghoststand serves ghosthunter.
/// </summary>
public class Ghoststand : Creaturestand
{
    /// <summary>
    /// Initialize.
    /// </summary>
	protected override void Start()
	{
        m_WorkerName = "Ghosthunter";
        m_WorkerType = HumanResourceType.Ghosthunter;
		
		base.Start();
	}

    protected override void OnActionFinish()
    {
        Singleton<EventManager>.Instance.Trigger(GameEvent.GhostHunterActive, this);
        base.OnActionFinish();
    }
}
