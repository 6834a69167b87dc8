/*
 * Drives a worker that dives at any target other than an oxygen station or oxygenRes. On arrival
 * it turns the boat, spawns wake particles and plays a dive animation, then hands the target to
 * the base Worker only after m_DiveTime. The finish step gets the same delay, after it stops the
 * particles, plays the boat-back animation and counts a dive trophy. Oxygen targets skip the dive
 * and go to the base at once, after counting their own trophies. The target waiting for each
 * delayed call is held in m_UnderwaterObject.
 */
using UnityEngine;

public class Diver : Worker
{
	// Fields
    public GameObject m_WaterParticlesPrefab;
    private DiverParticles m_DiverParticles;
    /// <summary>
    /// Shared between a dive step and its delayed After call; a new target arriving before the
    /// delay runs replaces it.
    /// </summary>
    private ObjectBase m_UnderwaterObject;
    /// <summary>
    /// Set by SetBoatDirection; TargetReached calls that first so the spawn offset matches the
    /// current heading.
    /// </summary>
    private Vector3 m_WakeOffset;

    public float m_DiveTime = 1.0f;

	protected override void Awake()
    {
        base.Awake();
        m_HumanResourceType = HumanResourceType.Diver;
    }
	
	// methods
    /// <summary>
    /// When the diver arrives at his target
    /// </summary>
    /// <param name="obj"></param>
    public override void OnActionFinished(ObjectBase obj)
    {
        bool isOxygenTarget = obj.ObjectLevelObject.BalanceIDBase == "OxygenStation" || obj.ObjectLevelObject.BalanceIDBase == "oxygenRes";
        if (!isOxygenTarget)
        {
            if (m_DiverParticles != null)
                m_DiverParticles.StopAll();
            m_UnderwaterObject = obj;
            setAnimation("BoatBack", null, 1, 0);

            SaveData saveData = Singleton<SaveManager>.Instance.ProfileData;
            saveData.TrophyDiveCount++;
            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealDiver", 1);
            // The counter grows by one per finished dive and each case matches one exact value, so
            // tier 2 unlocks on the fiftieth dive and tier 3 on the hundredth.
            switch (saveData.TrophyDiveCount)
            {
                case 1:
                    saveData.UnlockTrophy("trophyRealDiver", 1);
                    break;
                case 50:
                    saveData.UnlockTrophy("trophyRealDiver", 2);
                    break;
                case 100:
                    saveData.UnlockTrophy("trophyRealDiver", 3);
                    break;
            }
            
            // Invoke finds the method by its name, so renaming AfterOnActionFinished would stop
            // the delayed base finish step without any compile error.
            Invoke("AfterOnActionFinished", m_DiveTime);            
        }
        else
        {
            if (obj.ObjectLevelObject.BalanceIDBase == "OxygenStation")
            {
                SaveData oxygenSaveData = Singleton<SaveManager>.Instance.ProfileData;
                oxygenSaveData.TrophyOxygenCount += 1;
                Singleton<SocialManager>.Instance.ReportAchievement("trophyRealOxygen", 1);
                switch (oxygenSaveData.TrophyOxygenCount)
                {
                    case 1:
                        oxygenSaveData.UnlockTrophy("trophyRealOxygen", 1);
                        break;
                    case 50:
                        oxygenSaveData.UnlockTrophy("trophyRealOxygen", 2);
                        break;
                    case 100:
                        oxygenSaveData.UnlockTrophy("trophyRealOxygen", 3);
                        break;
                }
            }
            
            if (obj.ObjectLevelObject.BalanceIDBase == "oxygenRes")
            {
                SaveData ceOxygenSaveData = Singleton<SaveManager>.Instance.ProfileData;
                ceOxygenSaveData.TrophyCEOxygensCount += 1;
                Singleton<SocialManager>.Instance.ReportAchievement("trophyCEOxygen", 1);
                // Same pattern with lower steps: tiers unlock on the first, thirtieth and sixtieth
                // oxygenRes visit.
                switch (ceOxygenSaveData.TrophyCEOxygensCount)
                {
                    case 1:
                        ceOxygenSaveData.UnlockTrophy("trophyCEOxygen", 1);
                        break;
                    case 30:
                        ceOxygenSaveData.UnlockTrophy("trophyCEOxygen", 2);
                        break;
                    case 60:
                        ceOxygenSaveData.UnlockTrophy("trophyCEOxygen", 3);
                        break;
                }
            }
            
            base.OnActionFinished(obj);
        }
    }

    public void AfterOnActionFinished()
    {
        base.OnActionFinished(m_UnderwaterObject);
        SetBoatDirection();
    }

    /// <summary>
    /// When the diver reaches his target
    /// </summary>
    /// <param name="target"></param>
    public override void TargetReached(ObjectBase target)
    {
        bool isOxygenTarget = target.ObjectLevelObject.BalanceIDBase == "OxygenStation" || target.ObjectLevelObject.BalanceIDBase == "oxygenRes";
        if (!isOxygenTarget)
        {
            SetBoatDirection();
            // A fresh particle object is spawned for each dive; it is stopped when the dive ends and
            // destroyed when the next dive starts.
            if (m_DiverParticles != null && m_DiverParticles.transform.parent == null)
                Destroy(m_DiverParticles.gameObject);
            // Spawned without a parent, which lets the check above tell it apart from a particle
            // object that is a child of the diver and registered itself through SetDiverParticles.
            GameObject particles = Instantiate(m_WaterParticlesPrefab, transform.position + m_WakeOffset, transform.rotation) as GameObject;
            m_DiverParticles = particles.GetComponent<DiverParticles>();
            m_DiverParticles.PlayAll();

            m_UnderwaterObject = target;
            setAnimation ( "Dive", null, 1, 0 );            
            Invoke("AfterTargetReached", m_DiveTime);
        }
        else
        {
            base.TargetReached(target);
        }
    }

    public void AfterTargetReached()
    {
        base.TargetReached(m_UnderwaterObject);
        SetBoatDirection();
    }

    public void SetDiverParticles(DiverParticles diverParticles)
    {
        m_DiverParticles = diverParticles;
    }

    public void SetBoatDirection()
    {
        if (m_InBoat == null) 
            return;
        
        // The direction falls into one of four bands of 0 to 16. For example 7 lies in 5 to 8, so
        // the boat faces 10 and the wake offset becomes (15, -10). A value outside 0 to 16 changes
        // neither.
        int direction = m_CreatureData.Direction;
        if (direction >= 0 && direction <= 4)
        {
            m_InBoat.setDirection ( 6 );
            m_WakeOffset = new Vector3(15, 10); //N -
        }
        else if (direction > 4 && direction <= 8)
        {
            m_InBoat.setDirection ( 10 );
            m_WakeOffset = new Vector3(15, -10); //S+
        }
        else if (direction > 8 && direction <= 12)
        {
            m_InBoat.setDirection ( 14 );
            m_WakeOffset = new Vector3(-15, -10); //E+
        }
        else if (direction > 12 && direction <= 16)
        {
            m_InBoat.setDirection ( 2 );
            m_WakeOffset = new Vector3(-15, 10); //W-
        }  
     }
}
