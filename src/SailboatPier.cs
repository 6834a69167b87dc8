/*
 * Pier obstacle that makes its linked boat wait when the pier starts at frame 0, and notifies the
 * boat when its action finishes.
 */
using UnityEngine;

public class SailboatPier:Obstacle
{
	public NicoleBoat m_ConnectedSailBoat;
	protected override void Awake()
	{
		base.Awake();
		
		if(m_FrameAssist.Frame==0){
			m_ConnectedSailBoat.WaitForPier = true;
		}
	}
	
	protected override void OnActionFinish()
	{
		base.OnActionFinish();
		
		m_ConnectedSailBoat.OnPierBuild();
		
	}
}
