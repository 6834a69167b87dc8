/// <summary>
/// A work bench: a levelling obstacle whose upgrades do not count toward the upgrade trophy
/// (LevelingObstacle.OnActionFinish).
/// </summary>
public class WorkBench : LevelingObstacle
{
}
