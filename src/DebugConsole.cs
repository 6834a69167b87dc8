using UnityEngine;

/// <summary>
/// On-screen log added to the in-game menu for gold profiles only.
/// </summary>
public class DebugConsole : MonoBehaviour
{
}
