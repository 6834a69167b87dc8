/// <summary>
/// The events sent through the EventManager.
/// </summary>
public enum GameEvent
{
	ActorNotifiesBurglar,
	ActorNotifiesScorpion,
	BonusAddOneWorker,
	BonusFastRun,
	BonusFastStand,
	BonusFastWork,
	BonusHalfPrice,
	BurglarCanRestartSpawn,
	BurglarNotifiesActor,
	GhostAllCleared,
	GhostCanRestartSpawn,
	GhostHunterActive,
	GhostSpawned,
	GoalUpdated,
	/// <summary>
	/// Every ObjectBase binds this in Start to run its OnLevelFinished hook.
	/// </summary>
	LevelFinished,
	LevelStarted,
	/// <summary>
	/// Sent with the ObjectBase as param when an object's action finishes, and one frame after
	/// start for objects already built at level start.
	/// </summary>
	ObjectActionFinish,
	ObjectDestroyed,
	OutroDialogue,
	PlantActionFinished,
	ResourceChanged,
	ScorpionNotifiesActor,
	VandalCanRestartSpawn
}
