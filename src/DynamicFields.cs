using System;
using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Per-instance settings authored in the level data: a list of name/value pairs. Names match
/// without regard to case.
/// </summary>
public class DynamicFields : MonoBehaviour
{
	[Serializable]
	public class Field
	{
		public string Name;
		public string Value;
	}

	public List<Field> Fields = new List<Field>();

	/// <summary>
	/// The entry with the name, or null.
	/// </summary>
	public Field Find(string name)
	{
		foreach (Field field in Fields)
		{
			if (string.Equals(field.Name, name, StringComparison.OrdinalIgnoreCase))
			{
				return field;
			}
		}
		return null;
	}

	public bool HasField(string name)
	{
		return Find(name) != null;
	}

	/// <summary>
	/// The value of the entry with the name, or null when there is none.
	/// </summary>
	public string GetValue(string name)
	{
		Field field = Find(name);
		return field != null ? field.Value : null;
	}
}
