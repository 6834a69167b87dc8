/*
 * Produces whichever of the four basic resources the player holds least of. Start builds one
 * inactive resource object per kind at the placed resource's position, owned by the stand. Each is
 * at level One or at the level from the generalstandlevel field. Start then destroys the placed
 * object and puts the tool one in its place before base Start, which reads m_GeneratedResource.
 * Each respawn first reselects the lowest resource and shows only that object as m_GenResObject.
 */
using UnityEngine;

public class StandGeneral : Stand
{
	public GameObject m_ToolResPrefab;
	public GameObject m_SeedResPrefab;
	public GameObject m_WoodResPrefab;
	public GameObject m_RockResPrefab;
	
	private ObjectBase m_ToolGenResObject;
	private ObjectBase m_SeedGenResObject;
	private ObjectBase m_WoodGenResObject;
	private ObjectBase m_RockGenResObject;
	
	protected override void Start()
	{
		m_ToolGenResObject = (Instantiate(m_ToolResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
		m_SeedGenResObject = (Instantiate(m_SeedResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
		m_WoodGenResObject = (Instantiate(m_WoodResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();
		m_RockGenResObject = (Instantiate(m_RockResPrefab, m_GeneratedResource.transform.position, Quaternion.identity) as GameObject).GetComponent<ObjectBase>();

		m_ToolGenResObject.gameObject.SetActive(false);
		m_SeedGenResObject.gameObject.SetActive(false);
		m_WoodGenResObject.gameObject.SetActive(false);
		m_RockGenResObject.gameObject.SetActive(false);

		m_ToolGenResObject.switchSubType("toolResStandOne", false, true);
		m_SeedGenResObject.switchSubType("seedResStandOne", false, true);
		m_WoodGenResObject.switchSubType("woodResStandOne", false, true);
		m_RockGenResObject.switchSubType("rockResStandOne", false, true);

		m_ToolGenResObject.makeAlive();
		m_SeedGenResObject.makeAlive();
		m_WoodGenResObject.makeAlive();
		m_RockGenResObject.makeAlive();
		
		DynamicFields df = GetComponent<DynamicFields>();
		// A missing field, or a value other than 2, 3 or 4, keeps every object at level One. ToInt
		// defaults to 0.
		if (df != null  &&  df.HasField("generalstandlevel"))
		{
			int level = Utils.ToInt(df.GetValue("generalstandlevel"), 0);
			if (level == 2)
			{
				m_ToolGenResObject.switchSubType("toolResStandTwo", false, true);
				m_SeedGenResObject.switchSubType("seedResStandTwo", false, true);
				m_WoodGenResObject.switchSubType("woodResStandTwo", false, true);
				m_RockGenResObject.switchSubType("rockResStandTwo", false, true);
			}
			else if (level == 3)
			{
				m_ToolGenResObject.switchSubType("toolResStandThree", false, true);
				m_SeedGenResObject.switchSubType("seedResStandThree", false, true);
				m_WoodGenResObject.switchSubType("woodResStandThree", false, true);
				m_RockGenResObject.switchSubType("rockResStandThree", false, true);
			}
			else if (level == 4)
			{
				m_ToolGenResObject.switchSubType("toolResStandFour", false, true);
				m_SeedGenResObject.switchSubType("seedResStandFour", false, true);
				m_WoodGenResObject.switchSubType("woodResStandFour", false, true);
				m_RockGenResObject.switchSubType("rockResStandFour", false, true);
			}
		}
		
		m_ToolGenResObject.setOwnedByStand(this);
		m_SeedGenResObject.setOwnedByStand(this);
		m_WoodGenResObject.setOwnedByStand(this);
		m_RockGenResObject.setOwnedByStand(this);
		
		// The placed resource is replaced by the tool object, so base Start binds to it and the
		// original object is gone.
		Destroy(m_GeneratedResource);
		
		m_GeneratedResource = m_ToolGenResObject.gameObject;
		
		base.Start();
	}
	
	/// <summary>
	/// Unlike the base, this never renames subtypes by level, so the objects keep the level set in
	/// Start.
	/// </summary>
	protected override void switchGeneratedResource()
	{
		ResourceManager rm = Singleton<ResourceManager>.Instance;

		int resourceAmount;
		int minResourceAmount = -1;
		int minResourceIndex = -1;
		// Scans resource types 0 to 3 and keeps the first lowest, since ties don't replace it.
		// Amounts 5, 3, 3, 7 pick index 1.
		for (int i = 0; i < 4; ++i)
		{
			resourceAmount = rm.GetResource((ResourceType)i);
			if (minResourceIndex == -1 || resourceAmount < minResourceAmount)
			{
				minResourceIndex = i;
				minResourceAmount = resourceAmount;
			}
		}
		
		// All four are hidden so that only the chosen object stays active afterwards.
		m_ToolGenResObject.gameObject.SetActive(false);
		m_SeedGenResObject.gameObject.SetActive(false);
		m_WoodGenResObject.gameObject.SetActive(false);
		m_RockGenResObject.gameObject.SetActive(false);
		
		if (minResourceIndex == ((int)ResourceType.Tool))
		{
			m_GenResObject = m_ToolGenResObject;
		}
		else if (minResourceIndex == ((int)ResourceType.Seed))
		{
			m_GenResObject = m_SeedGenResObject;
		}
		else if (minResourceIndex == ((int)ResourceType.Wood))
		{
			m_GenResObject = m_WoodGenResObject;
		}
		else if (minResourceIndex == ((int)ResourceType.Rock))
		{
			m_GenResObject = m_RockGenResObject;
		}
		
		m_GenResObject.gameObject.SetActive(true);
	}
	
	protected override void respawnResource()
	{
		switchGeneratedResource(); // switch to the gres the player has the least of
		base.respawnResource();
	}
}
