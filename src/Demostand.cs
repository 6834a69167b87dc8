/*
 * Keeps the amount of TNT held by the stand and shows it as the frame of the Counter child.
 * Requests are checked against a cap of five. The cap counts the stock, the amount still on its
 * way (IsComming) and the request itself. Callers test a change with CheckStandTNTCount or
 * IsOverMaximum, then apply it through CollectTNT.
 */
using UnityEngine;

public class Demostand : Creaturestand
{
	// Fields
    private int m_tntCnt;           // amount of TNT on the stand

    // check variables regarding collection
    private int m_isComming;             
    /// <summary>
    /// Child named Counter, whose Frame mirrors m_tntCnt. Awake hides it, and it shows again when
    /// Start sees living frame 1 or when an action finishes.
    /// </summary>
    private FrameAssist m_CounterAssist;

    protected override void Awake()
    {
        m_CounterAssist = transform.FindChild("Counter").GetComponent<FrameAssist>();

        m_tntCnt = 0;
        m_isComming = 0;

        m_CounterAssist.gameObject.SetActive(false);

        base.Awake();
    }
	
	// methods
    protected override void Start()
    {
        GameWorld.Instance.Demostand = this;
        m_WorkerName = "DemoGuy";
        m_WorkerType = HumanResourceType.Demoguy;
        base.Start();

        if (getLivingFrame() == 1 && !m_CounterAssist.gameObject.activeInHierarchy)
        {
            m_CounterAssist.gameObject.SetActive(true);
        }
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();

        if (!m_CounterAssist.gameObject.activeInHierarchy)
        {
            m_CounterAssist.gameObject.SetActive(true);
        }

        m_CounterAssist.Frame = m_tntCnt;
        
    }

    /// <summary>
    /// When the player walks onto a TNT, TNT will get collected from whatever amount is left
    /// </summary>
    public void CollectTNT(int count, bool reverse)
    {
        // Reverse turns the amount into a removal: CollectTNT(2, true) lowers the count by 2 and
        // leaves m_isComming alone. Only a forward, positive delivery takes its amount off the
        // pending total.
        if (reverse)
        {
            count = -count;
        }

        m_tntCnt += count;
        m_CounterAssist.Frame = m_tntCnt;

        if (count > 0 && !reverse)
        {
            m_isComming -= count;
        }
    }

    /// <summary>
    /// With 3 held and 2 coming, a request of 1 gives 6 &gt; 5, so it fails and shows the MaxTNT
    /// subtitle when IsClicked. A negative count means taking TNT and fails when it is more than is
    /// held.
    /// </summary>
    public bool CheckStandTNTCount (int count, bool IsClicked = true)
    {
        //checke maximum capacity
        if (m_tntCnt + count + m_isComming > 5)
        {
            if (IsClicked)
            {
                IngameMenu.Instance.showSubtitle(IngameSubtitles.SubtitleType.MaxTNT, false);
            }
            return false;
        }

        //make sure that this is not taking too much
        if (count < 0)
        {
            count = -count;
            if (m_tntCnt < count)
            {
                return false;
            }
        }

        return true;
    }


    public bool IsOverMaximum(int count)
    {
        if (m_tntCnt + count + m_isComming > 5)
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
