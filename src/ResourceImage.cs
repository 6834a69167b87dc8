using UnityEngine;

/// <summary>
/// The icon of a floating resource indicator (the "+2" or "-1" over an object). Setting the type
/// shows that resource's frame of the resource atlas, the same frames the cost tooltip uses.
/// </summary>
public class ResourceImage : MonoBehaviour
{
	// atlas frames of the basic resources (by ResourceType) and of the special ones (by SpecialResourceType)
	private static readonly int[] RESOURCE_FRAMES = new int[] { 0, 1, 2, 3, 9 };
	private static readonly int[] SPECIAL_RESOURCE_FRAMES = new int[] { 4, 10, 9, 13, 14, 17 };

	public ResourceType ResourceType
	{
		set { ShowFrame(RESOURCE_FRAMES[(int)value]); }
	}

	public SpecialResourceType SpecialResourceType
	{
		set { ShowFrame(SPECIAL_RESOURCE_FRAMES[(int)value]); }
	}

	private void ShowFrame(int frame)
	{
		FrameAssist frameAssist = GetComponent<FrameAssist>();
		if (frameAssist != null)
		{
			frameAssist.Frame = frame;
		}
	}
}
