using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Finds routes over the field network (Field.Neighbors), shortest by distance between the field
/// centres. A path lists the target field first and the start field last.
/// </summary>
public class PathfindingManager : Singleton<PathfindingManager>
{
	/// <summary>
	/// The fields of a route, target first, start last.
	/// </summary>
	public class Path : List<Field>
	{
	}

	/// <summary>
	/// The walking route of a creature; empty (never null) when the target cannot be reached.
	/// </summary>
	public Path FindPath(Field from, Field to, CreatureBase creature, bool flag)
	{
		return FindPath(from, to, creature, flag, null);
	}

	/// <summary>
	/// As above; fields restricted to the target object may be crossed on the way to it.
	/// </summary>
	public Path FindPath(Field from, Field to, CreatureBase creature, bool flag, ObjectBase target)
	{
		Path path = search(from, to, creature, target, false);
		return path != null ? path : new Path();
	}

	/// <summary>
	/// The route the path indicator draws: the same network with obstructions ignored, so it runs
	/// through them. Null when the two fields are not connected at all.
	/// </summary>
	public Path FindPathForIndicators(Field home, Field target)
	{
		return search(home, target, null, null, true);
	}

	/// <summary>
	/// The length of a path in world units, from its start field to its target field.
	/// </summary>
	public static float GetLength(List<Field> path)
	{
		float length = 0f;
		for (int i = 1; path != null && i < path.Count; i++)
		{
			length += Vector2.Distance(path[i - 1].transform.position, path[i].transform.position);
		}
		return length;
	}

	private Path search(Field from, Field to, CreatureBase creature, ObjectBase target, bool ignoreBlocking)
	{
		if (from == null || to == null)
		{
			return null;
		}

		// A vessel (a raft or a sailboat: no player creature, starting on water) stays on the water.
		bool waterOnly = creature != null && !creature.IsPlayerCreature && from.IsWater && creature.InBoat == null;

		Dictionary<Field, float> distance = new Dictionary<Field, float>();
		Dictionary<Field, Field> previous = new Dictionary<Field, Field>();
		HashSet<Field> done = new HashSet<Field>();
		List<Field> open = new List<Field>();
		distance[from] = 0f;
		open.Add(from);

		while (open.Count > 0)
		{
			int best = 0;
			for (int i = 1; i < open.Count; i++)
			{
				if (distance[open[i]] < distance[open[best]])
				{
					best = i;
				}
			}
			Field current = open[best];
			open.RemoveAt(best);
			if (current == to)
			{
				break;
			}
			done.Add(current);

			foreach (Field next in current.Neighbors)
			{
				if (next == null || done.Contains(next))
				{
					continue;
				}
				if (!canEnter(current, next, to, creature, target, ignoreBlocking, waterOnly))
				{
					continue;
				}
				float d = distance[current] + Vector2.Distance(current.transform.position, next.transform.position);
				float known;
				if (!distance.TryGetValue(next, out known))
				{
					open.Add(next);
				}
				else if (d >= known)
				{
					continue;
				}
				distance[next] = d;
				previous[next] = current;
			}
		}

		if (!distance.ContainsKey(to))
		{
			return null;
		}

		Path path = new Path();
		Field field = to;
		path.Add(field);
		while (field != from)
		{
			field = previous[field];
			path.Add(field);
		}
		return path;
	}

	/// <summary>
	/// Whether a creature may step from current onto next. The target field itself is always
	/// allowed, since the object to work on normally blocks it. The rules mirror
	/// Field.getRandomNeighbor and Field.makeReachable.
	/// </summary>
	private bool canEnter(Field current, Field next, Field to, CreatureBase creature, ObjectBase target, bool ignoreBlocking, bool waterOnly)
	{
		if (next == to)
		{
			return true;
		}
		// a pier cannot be entered from the water
		if (next.IsPierField && current.IsWater)
		{
			return false;
		}
		if (GameWorld.Instance != null && GameWorld.Instance.ThiefMode && next.ThiefModeIgnorePath)
		{
			return false;
		}
		if (ignoreBlocking)
		{
			return true;
		}
		if (next.isBlocking())
		{
			return false;
		}
		if (next.RestrictFor != null && next.RestrictFor != target)
		{
			return false;
		}
		if (creature == null)
		{
			return true;
		}
		if (waterOnly && !next.IsWater)
		{
			return false;
		}
		return creature.CanWalkOn(next) && !next.isWaterBlocking(current, creature);
	}
}
