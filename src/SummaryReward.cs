/*
 * Shows one summary line as a label and an amount, and animates the amount counting up to a final
 * value. SummaryMenu sets FinalValue, IsTime and RewardText, then calls startCounter, waits the
 * duration it returns, and calls onCounterEnd; instantShow ends a count early.
 */
using UnityEngine;

public class SummaryReward : MonoBehaviour
{
	string m_RewardText;
	string m_AmountText;
	
	public bool Started
	{
		get
		{
			return m_Started;
		}
	}
	
	bool m_Started;
	
	float m_StartValue;
	float m_FinalValue;
	float m_DifferenceValue;
	
	public float FinalValue
	{
		set
		{
			m_FinalValue = value;
		}
	}
	
	bool m_IsTime;
	public bool IsTime
	{
		set
		{
			m_IsTime = value;
		}
	}
	
	float m_DeltaTime;
	float m_CounterTime;
	
	TextMesh m_RewardAmountTextMesh;
	
	public string RewardText
	{
		set
		{
			// The text must contain a colon: the label keeps the part before it plus the colon,
			// and the amount template is the part after it, which must contain [AMOUNT].
			string[] split = value.Split(':');
			m_RewardText = split[0] + ":";
			m_AmountText = split[1];
			
			Transform textTransform = gameObject.transform.FindChild("summaryRewardText");
			Transform amountTransform = gameObject.transform.FindChild("summaryRewardAmountText");
			m_RewardAmountTextMesh = amountTransform.GetComponentInChildren<TextMesh>();
			m_RewardAmountTextMesh.text = getReplacedAmountText(m_FinalValue); 
			
			// The full line is first rendered so the amount can be measured; the label is shifted
			// left by half the amount's width, and the amount is then placed at the label's right
			// edge so the pair stays centred.
			textTransform.GetComponent<TextMesh>().text = m_RewardText + getReplacedAmountText(m_FinalValue);
			
			float amountHalfWidth = amountTransform.renderer.bounds.extents.x;
			
			Vector3 textPos = textTransform.transform.position;
			
			textTransform.transform.position = new Vector3(textPos.x - amountHalfWidth, textPos.y, 0.0f);
			textTransform.GetComponent<TextMesh>().text = m_RewardText;
			
			float labelRight = textTransform.renderer.bounds.max.x;
			
			textPos = textTransform.transform.position;
			
			amountTransform.transform.position = new Vector3(labelRight, textPos.y, 0.0f);
		}
	}
	
	public ParticleSystem SummaryLineEffect { get; set; }
	
	// Use this for initialization
	void Start () 
	{
		m_DeltaTime = 0.0f; 
		m_Started = false;
		
		m_FinalValue = 0.0f;
	}
	
	void Update () 
	{
		if (m_Started)
		{
			// m_DeltaTime grows from 0 to 1 over m_CounterTime seconds; the value is rounded up,
			// and the final value is written once it is reached.
			m_DeltaTime += Time.deltaTime / m_CounterTime;
			
			float currentValue = m_StartValue + Mathf.CeilToInt(m_DifferenceValue * m_DeltaTime); 
			
			if (currentValue < m_FinalValue)
				setAmountText(currentValue);
			else
			{
				setAmountText(m_FinalValue);
				m_Started = false;
			}
		}
	}
	
	public void startCounter(float startValue, float finalValue, bool isTime, float counterSpeed, out float timeInSeconds)
	{
		m_IsTime = isTime;
		m_FinalValue = finalValue;
		m_StartValue = startValue;
		m_DeltaTime = 0.0f;
		m_DifferenceValue = finalValue - startValue;
		if(m_DifferenceValue < 0.0f)
		{
			m_DifferenceValue = 0.0f;
		}
		
		// Differences below 100 times counterSpeed run at 100 units per second: 150 with speed 2
		// takes 1.5 s, while 250 is capped at 2 s. A zero difference gives zero time and no
		// counting.
		if(m_DifferenceValue < (counterSpeed * 100.0f))
		{
			m_CounterTime = m_DifferenceValue / 100.0f;
		}
		else
		{
			m_CounterTime = counterSpeed;
		}
		
		setAmountText(m_StartValue);
		
		if(m_CounterTime > 0.0f)
		{
			m_Started = true;
		}
		
		timeInSeconds = m_CounterTime;
		
		// audio
		if (Singleton<AudioManager>.Instance.IsPlayingFX("gui_points_count"))
		{
			Singleton<AudioManager>.Instance.StopFX("gui_points_count");
		}
		Singleton<AudioManager>.Instance.PlayFX("gui_points_count", transform, 1.0f);	
	}
	
	public void onCounterEnd() 
	{
		if (Singleton<AudioManager>.Instance.IsPlayingFX("gui_points_count"))
		{
			Singleton<AudioManager>.Instance.StopFX("gui_points_count");
		}
		Singleton<AudioManager>.Instance.PlayFX("gui_points_counted", transform, 1.0f);
		
		
		// The line effect is placed at a fixed offset from this line.
		if(SummaryLineEffect != null)
		{
			SummaryLineEffect.transform.position = transform.position + new Vector3(3.0f, 10.0f);
			StartCoroutine(Utils.PlayEffect(SummaryLineEffect, false));
		}
	}
	
	public void instantShow()
	{
		m_Started = false;
		
		setAmountText(m_FinalValue);
		
		onCounterEnd();
	}
	
	private void setAmountText(float val)
	{
		m_RewardAmountTextMesh.text = getReplacedAmountText(val);
	}
	
	private string getReplacedAmountText(float val)
	{
		if(!m_IsTime)
		{
			return replaceString(m_AmountText, ((int)val).ToString());
		}
		else
		{
			return replaceString(m_AmountText, Utils.TimeToString(val));
		}
	}
	
	/// <summary>
	/// Drops everything from [AMOUNT] onward and appends the value.
	/// </summary>
	private string replaceString(string str, string into)
	{
		int index = str.IndexOf("[AMOUNT]");
		str = str.Remove(index);
		str += into;
		return str;
	}
}
