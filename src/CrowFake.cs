/*
 * Makes an attached crow's fake obstacle stand in for its mother's: while MotherCrowFake is set,
 * Chained, areAnyCreaturesSent and mouse-up all go to the mother's fake, so the whole group is
 * chained and clicked as one.
 */
using UnityEngine;

public class CrowFake : ObstacleCreatureFake
{

	private CrowFake m_MotherCrowFake;

	public CrowFake MotherCrowFake
	{
		get { return m_MotherCrowFake; }
		set { m_MotherCrowFake = value; }
	}

	public override bool Chained
	{
		
		get 
		{
			if( m_MotherCrowFake != null)
				return m_MotherCrowFake.Chained;

			return base.Chained;
		}

		set
		{
			if( m_MotherCrowFake != null)
				m_MotherCrowFake.Chained = value;
			else
				base.Chained = value;
		}

	}

	public override bool areAnyCreaturesSent()
	{
		if( m_MotherCrowFake != null)
			return m_MotherCrowFake.areAnyCreaturesSent();
		
		return base.areAnyCreaturesSent();
		
	}

	public override void OnSortedMouseUp()
	{

		if( m_MotherCrowFake != null)
			m_MotherCrowFake.OnSortedMouseUp();
		else
			base.OnSortedMouseUp();
	}
}
