/*
 * A lever obstacle. When its action finishes it plays the lever sound and, outside thief mode,
 * calls makeAlive on each gate, adding the gate-open sound when there is at least one. The gates
 * come from the serialized list or, when present, from the "gateobj" field.
 */
using UnityEngine;
using System.Collections.Generic;

public class Switch : Obstacle
{
	[SerializeField]
	private List<Obstacle> m_GateObjects;

	protected override void Awake()
	{
		base.Awake();
		DynamicFields dynamicFields = GetComponent<DynamicFields>();
		if( dynamicFields != null && dynamicFields.HasField("gateobj") ) 
		{
			StringToObjects( m_DynamicFields.GetValue("gateobj"));
		}
	}

	private void StringToObjects(string gates) 
	{
		m_GateObjects = new List<Obstacle>();
		// The field holds space-separated object names, and each is looked up with
		// GameObject.Find.
		string[] gateObjs = gates.Split( new char[] { ' '} );
		foreach( string gate in gateObjs )
		{
			m_GateObjects.Add(GameObject.Find(gate).GetComponent<Obstacle>());
		}
	}

	protected override void OnActionFinish()
	{
		base.OnActionFinish();

		Singleton<AudioManager>.Instance.PlayFX("g_special_lever", 1.0f);

		if (!GameWorld.Instance.ThiefMode)
		{
			OnNormalActionFinish();
		}
	}

	private void OnNormalActionFinish()
	{
		bool soundPlayed = false;

		foreach (Obstacle gate in m_GateObjects)
		{
			gate.makeAlive();
			soundPlayed = true;
		}

		if (soundPlayed)
		{
			Singleton<AudioManager>.Instance.PlayFX("g_special_gate_open", transform, 1.0f);
		}
	}
}
