/// <summary>
/// The state of a level's bonus goal. Neutral comes first, so the default means undecided.
/// </summary>
public enum BonusResult
{
	Neutral,
	Complete,
	Fail
}
