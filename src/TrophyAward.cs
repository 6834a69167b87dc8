/*
 * Holds one trophy's ids, level and progress values for other code to set; Awake starts it with no
 * progress, at zero percent.
 */
using UnityEngine;

public class TrophyAward : MonoBehaviour
{
	public string TrophyID{get;set;}
	public string TrophyRealIDName{get;set;}
	public string TrophyRealIDDesc{get;set;}
	public string TrophyRealIDUnlock{get;set;}
	public int TrophyLevel{get;set;}
	
	public float TrophyProgressPercent{get;set;}
	public bool HasProgress{get;set;}
	
	public int currentValue{get;set;}
	public int finalValue{get;set;}
	
	void Awake()
	{
		HasProgress = false;
		TrophyProgressPercent = 0.0f;
	}
}
