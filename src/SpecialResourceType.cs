/// <summary>
/// The six special resources. The numbers index the six-slot special cost arrays.
/// </summary>
public enum SpecialResourceType
{
	Water = 0,
	Time = 1,
	Cash = 2,
	Score = 3,
	Tnt = 4,
	Oxygen = 5
}
