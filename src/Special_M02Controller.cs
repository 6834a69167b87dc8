/*
 * Swaps the background for an alternate one and shows the path mud objects, all hidden at Awake
 * until PerformM02Switch runs.
 */
using UnityEngine;

public class Special_M02Controller : MonoBehaviour
{
	public GameObject m_Background;
	public GameObject m_BackgroundB;
	public GameObject[] m_PathMuds;
	
	private void Awake()
	{
		m_BackgroundB.SetActive(false);
		foreach (GameObject go in m_PathMuds)
			go.SetActive(false);
	}
	
	public void PerformM02Switch()
	{
		m_Background.SetActive(false);
		m_BackgroundB.SetActive(true);
		foreach (GameObject go in m_PathMuds)
			go.SetActive(true);
	}
}
