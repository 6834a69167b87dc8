using System;
using System.Collections.Generic;
using System.IO;

/// <summary>
/// Reads the game's data tables, shipped inside the game assembly as "data/&lt;file&gt;": UTF-8,
/// tab-separated, the first line naming the columns; lines starting with # are comments. An
/// empty or missing cell reads as "", 0, false or an empty list. Lists in a cell are separated
/// by "|".
/// </summary>
public static class DataLoader
{
	public class Row
	{
		private Dictionary<string, string> m_Cells = new Dictionary<string, string>();

		public string this[string column]
		{
			get
			{
				string value;
				return m_Cells.TryGetValue(column, out value) ? value : string.Empty;
			}
			set { m_Cells[column] = value; }
		}

		public int Int(string column)
		{
			return this[column].ToInt(0);
		}

		public float Float(string column)
		{
			return Utils.ToFloat(this[column]);
		}

		public bool Bool(string column)
		{
			return Utils.ToBool(this[column]);
		}

		public string[] List(string column)
		{
			return this[column].Split(new[] { '|' }, StringSplitOptions.RemoveEmptyEntries);
		}

		/// <summary>
		/// Space-separated whole numbers: count values, missing ones 0.
		/// </summary>
		public int[] Ints(string column, int count)
		{
			int[] values = new int[count];
			string[] parts = this[column].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			for (int i = 0; i < count && i < parts.Length; i++)
			{
				values[i] = parts[i].ToInt(0);
			}
			return values;
		}
	}

	/// <summary>
	/// The rows of the table data/&lt;file&gt;; an empty list when the table is missing.
	/// </summary>
	public static List<Row> Load(string file)
	{
		List<Row> rows = new List<Row>();
		Stream stream = typeof(DataLoader).Assembly.GetManifestResourceStream("data/" + file);
		if (stream == null)
		{
			UnityEngine.Debug.LogError("DataLoader: missing data/" + file);
			return rows;
		}
		string[] columns = null;
		using (StreamReader reader = new StreamReader(stream))
		{
			string line;
			while ((line = reader.ReadLine()) != null)
			{
				line = line.TrimEnd('\r');
				if (line.Length == 0 || line.StartsWith("#"))
				{
					continue;
				}
				string[] cells = line.Split('\t');
				if (columns == null)
				{
					columns = cells;
					continue;
				}
				Row row = new Row();
				for (int i = 0; i < columns.Length && i < cells.Length; i++)
				{
					row[columns[i]] = cells[i];
				}
				rows.Add(row);
			}
		}
		return rows;
	}
}
