using UnityEngine;

/// <summary>
/// Door that opens, when in Explora Mode.
/// </summary>
public class ExploraModeGate : Obstacle
{
    /// <summary>
    /// Field associated with the explora-mode block, set in the scene.
    /// </summary>
    public Field ExploraBlockDir = null;
    public int ExploraIgnore = 0;

} // class ExploraModeGate
