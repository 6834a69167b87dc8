using UnityEngine;

/// <summary>
/// Stand that counts the oxygen the diver has collected, with a capacity of 5 including oxygen
/// still on its way.
/// </summary>
public class DiverStand : Creaturestand
{
	// Fields
    private int m_OxygenCnt;           // amount of oxygen on the stand
    // check variables regarding collection
    private int m_isComming;
    private FrameAssist m_CounterAssist;

    protected override void Awake()
    {
        m_CounterAssist = transform.FindChild("Counter").GetComponent<FrameAssist>();

        m_OxygenCnt = 0;
        m_isComming = 0;

        // Counter is hidden until the diver is first available.
        m_CounterAssist.gameObject.SetActive(false);

        base.Awake();
    }
	
	// methods
    /// <summary>
    /// Sets the reference in GameWorld after starting the object.
    /// </summary>
    protected override void Start()
    {
        GameWorld.Instance.DiverStand = this;
        m_WorkerName = "Diver";
        m_WorkerType = HumanResourceType.Diver;

        base.Start();

        // Living frame 1 means the counter is shown immediately on start.
        if (getLivingFrame() == 1)
        {
            if (!m_CounterAssist.gameObject.activeInHierarchy)
            {
                m_CounterAssist.gameObject.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Shows the O2 counter after getting back from work.
    /// </summary>
    protected override void OnActionFinish()
    {
        base.OnActionFinish();

        if (!m_CounterAssist.gameObject.activeInHierarchy)
        {
            m_CounterAssist.gameObject.SetActive(true);
        }

        // Shows oxygen gathered during the diver's trip.
        m_CounterAssist.Frame = m_OxygenCnt;
    }

    /// <summary>
    /// Stores the amount of collected Oxygens.
    /// </summary>
    /// <param name="count">amount of collected oxygens</param>
    public void CollectOxygen(int count, bool reverse)
    {
        // Reverse removes oxygen from the stand.
        if (reverse)
        {
            count = -count;
        }

        m_OxygenCnt += count;
        m_CounterAssist.Frame = m_OxygenCnt;

        // Only forward collections reduce the pending amount; reversals keep it.
        if (count > 0 && !reverse)
        {
            m_isComming -= count;
        }
    }
    
    /// <summary>
    /// Capacity 5 counts the stand's oxygen plus the oxygen on its way. A negative count is a
    /// withdrawal and fails if it exceeds the stored amount. The subtitle appears only when
    /// IsClicked is true.
    /// </summary>
    public bool CheckStandOxygenCount(int count, bool IsClicked = true)
    {
        //checke maximum capacity
        if (m_OxygenCnt + count + m_isComming > 5)
        {
            if (IsClicked)
            {
                IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.MaxO2, false);
            }
            return false;
        }

        //make sure that this is not taking too much
        if (count < 0)
        {
            count = -count;
            if (m_OxygenCnt < count)
            {
                return false;
            }
        }

        return true;
    }

    /// <summary>
    /// Silent capacity test. For example, 4 stored, 0 coming and count 2 gives 6, so it returns
    /// true.
    /// </summary>
    public bool IsOverMaximum(int count)
    {
        if (m_OxygenCnt + count + m_isComming > 5)
        {
            return true;
        }

        return false;
    }

	// Properties
	public int IsComming {
		get {
			return this.m_isComming;
		}
		set {
			m_isComming = value;
		}
	}
}
