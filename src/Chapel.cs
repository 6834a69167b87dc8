/*
 * An obstacle that starts as a buildable ruin and, once its work action finishes, turns into an
 * altar whose cost is a randomized resource offering. Start parses the allowed cost ranges through
 * setChapelValues, and generatePrayValues rolls a concrete offering into m_PrayValues and
 * m_PraySpecialValues. getObjectCosts and getObjectSpecialCosts return that offering while
 * m_isChapel is set. Each completed offering starts a timeout, counts toward trophies and rolls a
 * new offering. Only the altar flag is saved, so a loaded altar always gets a freshly rolled
 * offering. setChapelValues must run before generatePrayValues, because it fills the min/max
 * arrays the roll reads.
 */
using System;
using UnityEngine;

public class Chapel : Obstacle
{
    public GameObject m_BuildIcon;
    public GameObject m_FireObject;
    /// <summary>
    /// Space-separated triples of name, minimum and maximum (for example "wood 2 5 cash 1 3"); a
    /// "praycosts" dynamic field replaces it.
    /// </summary>
    public String m_PrayCosts;
    /// <summary>
    /// Two numbers giving the minimum and maximum total of the offering; a "praysum" dynamic field
    /// replaces it.
    /// </summary>
    public String m_PraySum;
    bool m_isChapel;
    /// <summary>
    /// Cost slots: 0 tool, 1 seed, 2 wood, 3 rock, 4 cash. After a roll they hold negative amounts.
    /// </summary>
    int[] m_PrayValues;
    /// <summary>
    /// Only slot 1 (the "time" cost) is ever filled by the roll.
    /// </summary>
    int[] m_PraySpecialValues;
    int[] m_PrayValuesMin;
    int[] m_PrayValuesMax;
    int[] m_PraySpecialValuesMin;
    int[] m_PraySpecialValuesMax;
    int m_PraySumMin;
    int m_PraySumMax;
    /// <summary>
    /// Captured before any switch so the altar subtype ID is built from the ruin's own ID.
    /// </summary>
    String m_originalBalanceID;
    public float m_PrayTime = -1f;
    public float m_PrayTimeout = 30f;
    protected override void Start()
    {
        base.Start();
        m_originalBalanceID = m_LevelObject.BalanceID;
        m_PrayValues = new int[5];
        m_PraySpecialValues = new int[6];
        // A dynamic "praytime" is used as given, otherwise the inspector value is scaled by 1000
        // (2 becomes 2000). The default -1 becomes -1000, which getWorkTime treats as negative and
        // falls back to the base work time.
        if (m_DynamicFields != null)
        {
            if (m_DynamicFields.HasField("praytime"))
                m_PrayTime = Convert.ToSingle(m_DynamicFields.GetValue("praytime"));
            else
                m_PrayTime *= 1000;
        }
        else
            m_PrayTime *= 1000;
        m_isChapel = false;
        m_FireObject.renderer.enabled =false;
        Utils.SetVisible(m_BuildIcon,true);
        setChapelValues();
        // Frame 1 marks an object that is placed as an altar from the start, so it converts and
        // rolls immediately.
        if ((m_FrameAssist.Frame == 1))
        {
            switchToChapel();
            generatePrayValues();
        }
    }

    public override void Save(StateContext ctx)
    {
        ctx["isChapel"] = m_isChapel;
        base.Save(ctx);
    }

    public override void Load(StateContext ctx)
    {
        // Only switches when not already an altar, so loading twice does not re-run switchSubType;
        // the altar gets its first offering as in Start.
        if (!m_isChapel && Convert.ToBoolean(ctx["isChapel"]))
        {
            switchToChapel();
            generatePrayValues();
        }
        base.Load(ctx);
    }

    void switchToChapel()
    {
        m_isChapel = true;
        // Both flags passed to switchSubType are false, unlike CoinRaft which passes true first.
        switchSubType(m_originalBalanceID + "Chapel", false, false);
        Utils.SetVisible(m_BuildIcon, false);
        m_FireObject.renderer.enabled = true;
        renderer.enabled = false;
        
    }

    void setChapelValues()
    {
        if (m_DynamicFields != null)
        {
            // When dynamic fields exist, both keys must be present. Otherwise it logs and returns
            // before any parsing.
            if (!m_DynamicFields.HasField("praycosts") || !m_DynamicFields.HasField("praysum"))
            {
                Debug.LogError("Chapel CRITICAL ERROR: No PrayCosts and/or PraySum values set!");
                return;
            }
        }
        // Inspector strings are the fallback; dynamic fields override each one separately.
        String[] prayCosts = m_PrayCosts.Split(' ');
        String[] praySum = m_PraySum.Split(' ');
        if (m_DynamicFields != null)
        {
            if (m_DynamicFields.HasField("praycosts"))
                prayCosts = m_DynamicFields.GetValue("praycosts").Split(' ');

            if (m_DynamicFields.HasField("praysum"))
                praySum = m_DynamicFields.GetValue("praysum").Split(' ');
        }

        m_PrayValuesMin = new int[5];
        m_PrayValuesMax = new int[5];
        m_PraySpecialValuesMin = new int[5];
        m_PraySpecialValuesMax = new int[5];

        for (int i = 0; i < 5; ++i)
        {
            m_PrayValuesMin[i] = 0;
            m_PrayValuesMax[i] = 0;
            m_PraySpecialValuesMin[i] = 0;
            m_PraySpecialValuesMax[i] = 0;
        }

        // praySum[0] is the lower bound and praySum[1] the upper bound; "10 20" gives 10 and 20.
        m_PraySumMin = Convert.ToInt16(praySum[0]);
        m_PraySumMax = Convert.ToInt16(praySum[1]);

        

        String resname;
        int resmin;
        int resmax;
        int sumOfMins = 0;
        int sumOfMaxes = 0;

        // Reads triples. With "wood 2 5 cash 1 3", slot 2 gets 2..5 and slot 4 gets 1..3.
        // Unrecognized names set no slot but still count toward both sums.
        for (int i = 0; i < prayCosts.Length; i += 3)
        {
            resname = prayCosts[i];
            resmin = Convert.ToInt16(prayCosts[i + 1]);
            resmax = Convert.ToInt16(prayCosts[i + 2]);
            sumOfMins += resmin;
            sumOfMaxes += resmax;
            if (resname == "wood")
            {
                m_PrayValuesMin[2] = resmin;
                m_PrayValuesMax[2] = resmax;
            }
            else if (resname == "seed")
            {
                m_PrayValuesMin[1] = resmin;
                m_PrayValuesMax[1] = resmax;
            }
            else if (resname == "tool")
            {
                m_PrayValuesMin[0] = resmin;
                m_PrayValuesMax[0] = resmax;
            }
            else if (resname == "rock")
            {
                m_PrayValuesMin[3] = resmin;
                m_PrayValuesMax[3] = resmax;
            }
            else if (resname == "cash")
            {
                m_PrayValuesMin[4] = resmin;
                m_PrayValuesMax[4] = resmax;
            }
            else if (resname == "time")
            {
                m_PraySpecialValuesMin[1] = resmin;
                m_PraySpecialValuesMax[1] = resmax;
            }
        }
        // These checks only log. If the minimums together exceed the target range, or the maximums
        // cannot reach it, the roll simply lands outside the range. For example, minimums summing
        // to 12 with praysum "10 20" trigger the first message.
        if (sumOfMins > m_PraySumMin)
        {
            Debug.LogError("Chapel error: VERY BAD prayer values! Sum of resource minimums HIGHER than allowed minimal SUM!");
        }
        if (sumOfMins > m_PraySumMax)
        {
            Debug.LogError("Chapel CRITICAL error: EXTREMELY BAD prayer values! Sum of resource minimums HIGHER than allowed maximal SUM!");
        }
        if (sumOfMaxes < m_PraySumMax)
        {
            Debug.LogError("Chapel error: VERY BAD prayer values! Sum of resource maximums LOWER than allowed maximal SUM!");
        }
        if (sumOfMaxes < m_PraySumMin)
        {
            Debug.LogError("Chapel CRITICAL error: EXTREMELY BAD prayer values! Sum of resource maximums LOWER than allowed minimal SUM!");
        }
    }

    void generatePrayValues()
    {
        // Unity's integer Random.Range excludes the maximum, so with 10 and 20 the target is
        // 10..19.
        int prayCost = UnityEngine.Random.Range(m_PraySumMin, m_PraySumMax);
        for (int i = 0; i < 5; ++i)
        {
            m_PraySpecialValues[i] = 0;
        }

        // Every slot starts at its minimum, so the roll never goes below the configured floor.
        m_PrayValues[2] = m_PrayValuesMin[2];
        m_PrayValues[1] = m_PrayValuesMin[1];
        m_PrayValues[0] = m_PrayValuesMin[0];
        m_PrayValues[3] = m_PrayValuesMin[3];
        m_PrayValues[4] = m_PrayValuesMin[4];
        m_PraySpecialValues[1] = m_PraySpecialValuesMin[1];

       
        int total = 0;
        for (int i = 0; i < 5; ++i)
        {
            total += m_PrayValues[i];
            total += m_PraySpecialValues[i];
        }
        int rng;
        int fail = 0;
        // Adds one unit to a random slot per pass until the target is reached. Picks that hit a
        // slot already at its maximum add nothing. fail counts every pass, so at most 30 units are
        // added above the minimums. For example, minimums summing to 6 with a target of 15 need 9
        // successful picks.
        while (total < prayCost)
        {
            fail++;
            if (fail > 30) //to prevent inf loop in case of bad balance values - failsafe
                break;
            rng = UnityEngine.Random.Range(1, 7);
            switch (rng)
            {
                case 1:
                    if (m_PrayValues[2] < m_PrayValuesMax[2])
                    {
                        m_PrayValues[2] += 1;
                        total += 1;
                    }
                    break;

                case 2:
                    if (m_PrayValues[1] < m_PrayValuesMax[1])
                    {
                        m_PrayValues[1] += 1;
                        total += 1;
                    }
                    break;

                case 3:
                    if (m_PrayValues[0] < m_PrayValuesMax[0])
                    {
                        m_PrayValues[0] += 1;
                        total += 1;
                    }
                    break;

                case 4:
                    if (m_PrayValues[3] < m_PrayValuesMax[3])
                    {
                        m_PrayValues[3] += 1;
                        total += 1;
                    }
                    break;

                case 5:
                    if (m_PrayValues[4] < m_PrayValuesMax[4])
                    {
                        m_PrayValues[4] += 1;
                        total += 1;
                    }
                    break;

                case 6:
                    if (m_PraySpecialValues[1] < m_PraySpecialValuesMax[1])
                    {
                        m_PraySpecialValues[1] += 1;
                        total += 1;
                    }
                    break;
            }
        }
        
        // Negating turns the amounts into deductions, the sign the cost getters return.
        for (int i = 0; i < 5; ++i)
        {
            m_PrayValues[i] = -m_PrayValues[i];
            m_PraySpecialValues[i] = -m_PraySpecialValues[i];
        }
    }

    public int[] getPrayValues()
    {
        if(BonusMenu.HalfPrice)
        {
            // Halving works on a clone, so the stored roll stays intact for later calls.
            // FloorToInt rounds negatives away from zero: -5 becomes -2.5 and then -3. Zero and
            // positive values pass through unchanged.
            int[] returnValues = (int[])m_PrayValues.Clone();
            for(int i = 0; i< returnValues.Length;i++)
            {
                returnValues[i] = returnValues[i] < 0 ? Mathf.FloorToInt((float) returnValues[i] / 2f) : returnValues[i];
            }

            return returnValues;
        }

        return m_PrayValues;
    }

    public override int[] getObjectCosts()
    {
        if (m_isChapel)
        {
            return getPrayValues();
        }
        else
        {
            return base.getObjectCosts();
        }
    }

    public override int[] getObjectSpecialCosts()
    {
        if (m_isChapel)
        {
            return m_PraySpecialValues;
        }
        else
        {
            return base.getObjectSpecialCosts();
        }
    }

    protected override float getWorkTime()
    {
        // A negative m_PrayTime means no altar-specific time was set.
        if(m_isChapel && m_PrayTime >= 0f)
        {
            return m_PrayTime;
        }
        else
        {
            return base.getWorkTime();
        }
    }

    public override bool isDead()
    {
        // While the OnTimeoutEnd call scheduled by enterTimeout is still pending, this returns
        // false regardless of state.
        if (IsInvoking("OnTimeoutEnd"))
            return false;
        
        if (m_isChapel)
        {
            return true;
        }
        else
        {
            // The ruin reports true only on frame 0 and while it is not attacked.
            return m_FrameAssist.Frame == 0 && !IsAttacked;
        }
    }

    protected override void OnActionFinish()
    {
        base.OnActionFinish();
        // The first finish converts the ruin. Every later finish counts as an offering and starts
        // the timeout, bonus respawn and trophy counting.
        if (!m_isChapel)
        {
            switchToChapel();
        }
        else
        {
            resetCreatureCounters();
            enterTimeout();
            BonusMenu.Instance.RespawnBonuses();

            var profile = Singleton<SaveManager>.Instance.ProfileData;
            profile.TrophyAltarCount++;
            Singleton<SocialManager>.Instance.ReportAchievement("trophyRealAltar", 1);

            // Trophy tiers unlock only when the count equals exactly 1, 20 or 100, while the
            // achievement is reported on every offering.
            switch(profile.TrophyAltarCount)
            {
                case 1:
                     profile.UnlockTrophy("trophyRealAltar", 1);
                     break;
                case 20:
                     profile.UnlockTrophy("trophyRealAltar", 2);
                     break;
                case 100:
                     profile.UnlockTrophy("trophyRealAltar", 3);
                     break;
                default:
                     break;
            }

        }
        // Runs on both branches, so a freshly converted altar also receives its first offering
        // here.
        generatePrayValues();
    }

    void enterTimeout()
    {
        // Shows the plain sprite instead of the fire for the duration of the timeout; OnTimeoutEnd
        // swaps them back.
        m_FireObject.renderer.enabled = false;
        renderer.enabled = true;

        // A zero or negative timeout creates no progress bar, but OnTimeoutEnd is still scheduled.
        if (m_PrayTimeout > 0)
        {
            m_ProgressBar = ((GameObject)Instantiate(IngameMenu.Instance.m_ProgressBarPrefab)).GetComponent<ProgressBar>();
            m_ProgressBar.ActivateProgressBar(transform.position, m_PrayTimeout, true, SortedRaycastManager.Instance.InteractWith(gameObject));
        }

        Invoke("OnTimeoutEnd", m_PrayTimeout);
    }

    void OnTimeoutEnd()
    {
        m_FireObject.renderer.enabled = true;
        renderer.enabled = false;
    }

    public override void OnSortedMouseEnter()
    {
        // The progress bar is shown only while the pointer hovers over the altar.
        if (m_ProgressBar != null)
            m_ProgressBar.Show();

        base.OnSortedMouseEnter();
    }
    public override void OnSortedMouseExit()
    {
        if (m_ProgressBar != null)
            m_ProgressBar.Hide();

        base.OnSortedMouseExit();
    }
}
