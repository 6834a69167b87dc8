/// <summary>
/// The five basic resources. The numbers index the five-slot cost arrays.
/// </summary>
public enum ResourceType
{
	Tool = 0,
	Seed = 1,
	Wood = 2,
	Rock = 3,
	Cash = 4
}
