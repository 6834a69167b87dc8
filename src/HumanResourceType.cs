/// <summary>
/// The kinds of creatures an action can need. The numbers index the per-type creature lists.
/// </summary>
public enum HumanResourceType
{
	None = 0,
	Worker = 1,
	Waterguy = 2,
	Ghosthunter = 3,
	Securityguard = 4,
	Animalhunter = 5,
	Demoguy = 6,
	Burglar = 7,
	InsectGuy = 8,
	Diver = 9
}
