using UnityEngine;

/// <summary>
/// Insect stand.
/// </summary>
public class InsectStand : Creaturestand
{
    /// <summary>
    /// Initialize.
    /// </summary>
	protected override void Start()
	{
        // Set before base.Start so both are in place when it runs.
        m_WorkerName = "Animalhunter";
        m_WorkerType = HumanResourceType.InsectGuy;
		
		base.Start();
	}

    /// <summary>
    /// Returns if the actor is damageable.
    /// </summary>
    /// <returns><c>true</c>, if damageable, <c>false</c> otherwise.</returns>
    public override bool IsDamageable()
    {
        // Insect stands can never take damage.
        return false;
    }
}
