/*
 * Hands out spawn points and spawn delays for water creatures. Each Dummies entry is a slot that
 * one Waterguy reserves and later clears, and a single callback relays the end of spawning.
 */
using UnityEngine;
using System.Collections.Generic;

public class WaterSpawner : MonoBehaviour
{
    public delegate void OnWaterSpawnEndDelegate();
    
    public int WaterSpawnAmount = 1;
    public List<GameObject> Dummies;
    
    private BalanceManager.ResourceData m_GeneratedResourceData;
    private Waterguy[] m_WaterguyReservations;
    private OnWaterSpawnEndDelegate m_OnWaterSpawnEndCallback;

    public void Awake()
    {
        // Get spawn type
        LevelObject levelObject = GetComponent<LevelObject>();
        m_GeneratedResourceData = Singleton<BalanceManager>.Instance.GetResourceById(levelObject.Balance.SpawnType);
        // Sized from Dummies once here, so slot i always pairs with Dummies[i].
        m_WaterguyReservations = new Waterguy[Dummies.Count];
    }

    public float getSpawnTime()
    {
        // Balance times are in milliseconds, e.g. MinTime 1500 and MaxTime 3000 give a delay of
        // 1.5 to 3 s.
        return System.Convert.ToSingle(Random.Range(m_GeneratedResourceData.MinTime, m_GeneratedResourceData.MaxTime)) / 1000f;
    }

    /// <summary>
    /// Takes the first free slot. When all slots are taken, the waterguy's own position comes back
    /// and nothing is reserved.
    /// </summary>
    public Vector3 reserveSpawnPosition(Waterguy waterguy)
    {
        for(int i = 0; i < Dummies.Count; i++)
        {
            if(m_WaterguyReservations[i] == null)
            {
                m_WaterguyReservations[i] = waterguy;
                return Dummies[i].transform.position;
            }
        }
        return waterguy.transform.position;
    }
    
    public void clearSpawnReservation(Waterguy waterguy)
    {
        // Frees every slot held by this waterguy.
        for(int i = 0; i < Dummies.Count; i++)
        {
            if(m_WaterguyReservations[i] == waterguy)
            {
                m_WaterguyReservations[i] = null;
            }
        }
    }
    
    public void RegisterOnWaterSpawnEndDelegate(OnWaterSpawnEndDelegate callback)
    {
        // Replaces any earlier callback; only one listener is kept.
        m_OnWaterSpawnEndCallback = callback;
    }
    
    public void OnWaterSpawnEnd()
    {
        if(m_OnWaterSpawnEndCallback != null)
        {
            m_OnWaterSpawnEndCallback();
        }
    }
}
