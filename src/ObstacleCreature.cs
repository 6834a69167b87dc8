/*
 * A creature that carries an ObstacleCreatureFake component on the same GameObject and keeps that
 * fake's position and parent field in step with its own on every physics tick, on every step and
 * on every arrival. While acting randomly, each arrival when not busy starts another RandomMove.
 * That call either runs a balance-defined AI action by chance or walks to a random neighbour
 * field, steering away from the field just left. killYourself releases the fake's field lock
 * before destroying the objects. Subclasses fill in the empty virtual hooks.
 */
using System;
using UnityEngine;

public class ObstacleCreature : CreatureBase
{
	protected ObstacleCreatureFake m_FakeObstacle;

	protected bool m_AttackMode;
	protected bool m_ActingRandomly;

	protected Field m_PrevRandomField;


	protected override void Awake()
	{
		base.Awake();

		m_FakeObstacle = GetComponent<ObstacleCreatureFake>();
		// The creature starts on the fake's field. GetComponent returns null when no
		// ObstacleCreatureFake is attached, so the fake must be present for this line to work.
		ParentField = m_FakeObstacle.ParentField;
	}

	protected override void FixedUpdate()
	{
		base.FixedUpdate();

		m_FakeObstacle.updatePosition();
	}

	public override void OnArrival(Field target)
	{
		base.OnArrival(target);
		// Both the fake and the creature move to the new field, so the obstacle side of the
		// creature is registered where the creature now stands.
		m_FakeObstacle.ParentField = target;
		m_ParentField = target;

		if (!Busy && m_ActingRandomly) {
			// Passing false keeps the dice roll for an AI action, so random walking chains itself
			// one arrival at a time.
			RandomMove(false);
		}
	}

	protected override void Step()
	{
		base.Step();
		// The base step can change m_ParentField, so the fake is re-synced afterwards.
		m_FakeObstacle.ParentField = m_ParentField;
	}


	public virtual void OnFakeActionStarted() { }
	public virtual void OnFakeCreatureArrived(float workTime = 0) { }
	public virtual void OnNonPlayerCreatureArrived() { }
	public virtual void OnFakeActionFinished() { m_FakeObstacle.FakeDead = false; }
	public virtual void PerformAIAction(string action) { }

	protected virtual void killYourself()
	{
		m_FakeObstacle.clearFieldLock();
		Destroy(m_FakeObstacle.gameObject);
		Destroy(gameObject);
	}

	public void RandomMove(bool dontRandomize=false)
	{
		if (!m_ActingRandomly) {
			return;
		}
		if (m_ParentField == null) {
			return;
		}

		setAnimation("Run");

		// ActionChance is compared against Random.value in [0,1]. With a chance of 0.2, about one
		// move in five runs an action instead of walking. dontRandomize skips the roll, and an
		// empty RandomBehavior falls through to a normal walk.
		if (!dontRandomize && UnityEngine.Random.value < m_CreatureData.Balance.ActionChance) {
			string action = m_CreatureData.Balance.RandomBehavior;
			if (!string.IsNullOrEmpty(action)) {
				PerformAIAction(action);
				return;
			}
		}
		
		// The previous field is passed so the picker can avoid it. When no neighbour is found or
		// the target is out of range, the creature heads back to the previous field.
		Field randomNeighbor = m_ParentField.getRandomNeighbor(m_PrevRandomField, this);
		if (randomNeighbor == null) {
			randomNeighbor = m_PrevRandomField;
		}

		if (!IsTargetInRange(randomNeighbor)) {
			randomNeighbor = m_PrevRandomField;
		}

		// This is recorded before moving, so the field being left becomes the one to avoid on the
		// next call.
		m_PrevRandomField = m_ParentField;
		Goto_simple(randomNeighbor);
	}

	public virtual bool IsTargetInRange(Field target)
	{
		return true;
	}
}
