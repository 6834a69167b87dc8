/// <summary>
/// The trophy levels as stored in the profile.
/// </summary>
public enum TrophyLevels
{
	NONE = 0,
	BRONZE = 1,
	SILVER = 2,
	GOLD = 3
}
