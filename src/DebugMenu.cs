using UnityEngine;

/// <summary>
/// Cheat menu added to the in-game menu for gold profiles only.
/// </summary>
public class DebugMenu : MonoBehaviour
{
}
