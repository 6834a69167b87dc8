using UnityEngine;

/// <summary>
/// Touch pinch-zoom and pan of the main camera. Only its enabled state is used: dialogues switch
/// it off while they play and restore it afterwards.
/// </summary>
public class CameraPinch : MonoBehaviour
{
}
