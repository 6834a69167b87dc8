using UnityEngine;

/// <summary>
/// Insect guy.
/// </summary>
public class InsectGuy : Worker
{
    /// <summary>
    /// Awake.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        // This script must remain attached to the prefab.
        m_HumanResourceType = HumanResourceType.InsectGuy;
        
        // Set after base.Awake so it stays false: this worker is never dazed.
        CanBeDazed = false;
    }
}
