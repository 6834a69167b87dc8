using UnityEngine;

#if UNITY_EDITOR
using UnityEditor;
#endif

public class VillaClouds : MonoBehaviour 
{
	public float m_Speed;
	private Material m_Material = null;
	void Awake()
	{
		m_Material = renderer.material;
	}
	
	void Update () 
	{
		if(m_Material==null)
		{
			return;	
		}
		
		m_Material.SetFloat("_Offset",(m_Material.GetFloat("_Offset")+m_Speed*Time.deltaTime));
	}
}
