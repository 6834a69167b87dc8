using System.Collections.Generic;

/// <summary>
/// A bag of named values holding one object's saved state. A missing key reads as null.
/// </summary>
public class StateContext
{
	private Dictionary<string, object> m_Values = new Dictionary<string, object>();

	public object this[string key]
	{
		get
		{
			object value;
			m_Values.TryGetValue(key, out value);
			return value;
		}
		set { m_Values[key] = value; }
	}
}
