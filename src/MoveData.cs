using UnityEngine;

/// <summary>
/// One leg of a creature's walk: a straight line from Begin to End, started at StartTime (later
/// than now for a delayed start) and Length world units long.
/// </summary>
public class MoveData
{
	public Vector3 Begin;
	public Vector3 End;
	public float StartTime;
	public float Length;
}
