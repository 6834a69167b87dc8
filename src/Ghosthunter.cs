using UnityEngine;

/// <summary>
/// Ghost hunter.
/// </summary>
public class Ghosthunter : Worker
{
    /// <summary>
    /// Awake.
    /// </summary>
    protected override void Awake()
    {
        // Set after base.Awake, so this value is the one that remains.
        base.Awake();

        // This script must remain attached to the prefab.
        m_HumanResourceType = HumanResourceType.Ghosthunter;
    }
}
