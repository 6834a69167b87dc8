/*
 * Runs an obstacle that, once built, becomes a trader sub-type exchanging resources. Trade amounts
 * come from a space-separated "tradeio" string, taken from dynamic fields when present. While
 * m_isTrader is set, the cost, special-cost and work-time queries return these trade values
 * instead of the base ones. The trader flag is saved and restored, and each finished trade
 * advances a trophy counter and resets the creatures for the next trade. Damage reverts to the
 * original balance ID and shows the build icon again.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class Trader : LevelingObstacle
{
	public GameObject m_BuildIcon;
	public string m_TradeIO;
	public float m_TradeTime;
	private bool m_isTrader;
	private int[] m_TradeValues;
	private int[] m_TradeSpecialValues;

	/// <summary>
	/// Maps resource names to their index in the five-slot cost array.
	/// </summary>
	private static Dictionary<string, int> ResourceSlots = new Dictionary<string, int>()
	{
		{ "tool", 0 },
		{ "seed", 1 },
		{ "wood", 2 },
		{ "rock", 3 },
		{ "cash", 4 }
	};

	public override bool Boosted
	{
		set
		{
			m_Boosted = value;

			// Only positive entries, the resources handed out, receive the boost: wood 3 with
			// boost 1 becomes 4. True and false undo each other only when set alternately.
			if (m_Boosted)
			{
				for (int i = 0; i < m_TradeValues.Length; i++)
				{
					if (m_TradeValues[i] > 0)
						m_TradeValues[i] += m_BoostValue;
				}
			}
			else
			{
				for (int i = 0; i < m_TradeValues.Length; i++)
				{
					if (m_TradeValues[i] > 0)
						m_TradeValues[i] -= m_BoostValue;
				}
			}
		}
	}

	protected override void Start()
	{
		base.Start();

		// Kept so switchToTrader can append "Trader" and DamageMe can return to it.
		m_originalBalanceID = m_LevelObject.BalanceID;
		m_isTrader = false;
		Utils.SetVisible(m_BuildIcon, true);

		// A starting frame of 1 puts the object straight into trader mode.
		if (m_FrameAssist.Frame == 1)
		{
			switchToTrader();
		}

		setTradeValues();
	}

	public override void Save(StateContext ctx)
	{
		ctx["isTrader"] = m_isTrader;
		base.Save(ctx);
	}

	public override void Load(StateContext ctx)
	{
		// The base state loads first so the saved flag can then reapply the trader sub-type.
		base.Load (ctx);
		if (Convert.ToBoolean(ctx["isTrader"]))
		{
			switchToTrader();
		}
	}

	private void switchToTrader()
	{
		m_isTrader = true;
		switchSubType(m_originalBalanceID + "Trader", false, false);
		Utils.SetVisible(m_BuildIcon, false);
	}

	private void setTradeValues()
	{
		string tradeString;
		if (m_DynamicFields != null && m_DynamicFields.HasField("tradeio"))
		{
			tradeString = m_DynamicFields.GetValue("tradeio");
		}
		else
		{
			tradeString = m_TradeIO;
		}

		if (m_DynamicFields != null && m_DynamicFields.HasField("tradetime"))
		{
			m_TradeTime = Convert.ToSingle(m_DynamicFields.GetValue("tradetime"));
		}

		m_TradeValues = new int[5];
		m_TradeSpecialValues = new int[6];

		m_TradeValues[ResourceSlots["tool"]] = 0;
		m_TradeValues[ResourceSlots["seed"]] = 0;
		m_TradeValues[ResourceSlots["wood"]] = 0;
		m_TradeValues[ResourceSlots["rock"]] = 0;
		m_TradeValues[ResourceSlots["cash"]] = 0;

		m_TradeSpecialValues[0] = 0;
		m_TradeSpecialValues[1] = 0; // time
		m_TradeSpecialValues[2] = 0;
		m_TradeSpecialValues[3] = 0;
		m_TradeSpecialValues[4] = 0;

		// Expects alternating key and value tokens, e.g. "wood -2 cash 3 time 5" sets wood to -2,
		// cash to 3 and special slot 1 to 5; unknown keys are skipped and values must fit Int16.
		if (tradeString != String.Empty)
		{
			string[] tradePairs = tradeString.Split(' ');
			string key = string.Empty;
			int value = 0;
			for (int i = 0; i < tradePairs.Length; i+=2)
			{
				key = tradePairs[i];
				value = Convert.ToInt16(tradePairs[i+1]);

				switch (key)
				{
					case "tool":
						m_TradeValues[ResourceSlots["tool"]] = value;
						break;
					case "seed":
						m_TradeValues[ResourceSlots["seed"]] = value;
						break;
					case "wood":
						m_TradeValues[ResourceSlots["wood"]] = value;
						break;
					case "rock":
						m_TradeValues[ResourceSlots["rock"]] = value;
						break;
					case "cash":
						m_TradeValues[ResourceSlots["cash"]] = value;
						break;
					case "time":
						m_TradeSpecialValues[1] = value;
						break;
				}
			}
		}
		else
		{
			Debug.LogError("Trader error: No TradeIO values set!");
		}
	}

	private int[] getTradeValues()
	{
		if (BonusMenu.HalfPrice)
		{
			// Works on a copy so the stored values keep their full amounts.
			int[] modifiedValues = (int[])m_TradeValues.Clone();

			for (int i = 0; i < modifiedValues.Length; i++)
			{
				// Only negative entries, the costs, are halved and rounded down: -5 becomes -3,
				// while 4 stays 4.
				modifiedValues[i] = modifiedValues[i] < 0 ? Mathf.FloorToInt((float)modifiedValues[i] / 2.0f) : modifiedValues[i];
			}

			return modifiedValues;
		}

		return m_TradeValues;
	}

	public override int[] getObjectCosts()
	{
		if (m_isTrader)
			return getTradeValues();

		return base.getObjectCosts();
	}

	public override int[] getObjectSpecialCosts()
	{
		if (m_isTrader)
			return m_TradeSpecialValues;

		return base.getObjectSpecialCosts();
	}

	protected override float getWorkTime()
	{
		// A trade time of -1 falls back to the base work time.
		if (m_isTrader && m_TradeTime != -1)
			return m_TradeTime;

		return base.getWorkTime();
	}
	
	public override bool isDead()
	{
		// A trader counts as dead unless attacked; before building, this holds only at frame 0.
		if (m_isTrader)
		{
			return !IsAttacked;
		}
		return m_FrameAssist.Frame == 0 && !IsAttacked;
	}

	protected override void OnActionFinish()
	{
		base.OnActionFinish();

		if (!m_isTrader)
		{
			switchToTrader();
		}
		else
		{
			SaveData savedata = SaveManager.Instance.ProfileData;

			// Each completed trade counts once, and exact matches at 10, 100 and 250 unlock each
			// trophy tier a single time.
			savedata.TrophyTrader = savedata.TrophyTrader + 1;

			SocialManager.Instance.ReportAchievement("trophyRealTrader",1);

			switch(savedata.TrophyTrader)
			{
			case(10):
				savedata.UnlockTrophy("trophyRealTrader",1);
				break;
			case(100):
				savedata.UnlockTrophy("trophyRealTrader",2);
				break;
			case(250):
				savedata.UnlockTrophy("trophyRealTrader",3);
				break;
			}
			// Clears the arrival state so creatures can start the next trade.
			resetCreatureCounters();
			GaveResource = false;
		}
	}

	public override bool IsDamageable()
	{
		// Compares the flag as 0 or 1, so with m_DegradeLimit 0 only a trader can be damaged.
		return Convert.ToInt32(m_isTrader) > m_DegradeLimit;
	}

	public override void DamageMe()
	{
		m_isTrader = false;
		switchSubType(m_originalBalanceID, true, false);
		Utils.SetVisible(m_BuildIcon, true);
		base.DamageMe();
	}

}
