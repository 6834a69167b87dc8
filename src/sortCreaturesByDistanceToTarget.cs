using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// Sorts creatures by their distance to their target
/// the closest first
/// </summary>
public class sortCreaturesByDistanceToTarget : IComparer<CreatureBase>
{



	// Call this function for the default constructor.

	public sortCreaturesByDistanceToTarget() { }

	/// <summary>
	/// Closest cached distance sorts first. Of two creatures at the same distance and the same
	/// home, the one with the lower CreatureId comes first.
	/// </summary>
	public int Compare (CreatureBase a, CreatureBase b)
	{
		if( a == b )  return 0;

		if( a.CachedDistanceToTarget > b.CachedDistanceToTarget ) return 1;
		if( a.CachedDistanceToTarget < b.CachedDistanceToTarget ) return -1;

		//if both are at the same home, prefer the one with the lower id
		if( a.IsAtHome && b.IsAtHome && a.Home == b.Home )
		{
			// Equal ids at the same home fall through to -1, which is not symmetric. Only distinct
			// creatures are expected here.
			if( a.CreatureId > b.CreatureId ) return 1;
			return -1;
		}

		return 0;
	}



}
