using System.Collections.Generic;

/// <summary>
/// The guide pages (data/guide.tsv), keyed "&lt;id&gt;p&lt;page&gt;" with pages counted from 1.
/// </summary>
public class GuideManager : Singleton<GuideManager>
{
	public class GuideData
	{
		/// <summary>A sprite sheet under game/menu/guideMenu/images/.</summary>
		public string Image;
		public string Text;
	}

	private Dictionary<string, GuideData> m_Pages;

	/// <summary>
	/// The page, or null when there is none.
	/// </summary>
	public GuideData GetData(string pageId)
	{
		if (m_Pages == null)
		{
			m_Pages = new Dictionary<string, GuideData>();
			foreach (DataLoader.Row row in DataLoader.Load("guide.tsv"))
			{
				GuideData data = new GuideData();
				data.Image = row["Image"];
				data.Text = row["Text"];
				m_Pages[row["Id"]] = data;
			}
		}
		GuideData page;
		if (pageId == null || !m_Pages.TryGetValue(pageId, out page))
		{
			return null;
		}
		return page;
	}
}
