using System.Collections.Generic;

/// <summary>
/// The sound events of the creature animations, from data/animations.tsv: one row per actor
/// (Creature.BalanceID), animation and target (object BalanceID without trailing digits, empty for
/// any target). Columns: Actor, Anim, Target, Looped (the SoundsLooping play all the time instead
/// of frame events), SoundsLooping ("a|b"), FrameSounds ("frame:sound|frame:sound"),
/// WorkEffectFrames ("frame|frame"). Sound names lack the "g_anim_" prefix Creature adds.
/// </summary>
public class AnimationManager : Singleton<AnimationManager>
{
	public class AnimationData
	{
		public bool Looped;
		public List<string> SoundsLooping = new List<string>();
		public List<KeyValuePair<int, string>> FrameSounds = new List<KeyValuePair<int, string>>();
		public List<int> WorkEffectFrames = new List<int>();
	}

	private Dictionary<string, AnimationData> m_Animations;

	/// <summary>
	/// The data of the animation played on the target, else of the animation on any target; null
	/// when there is none.
	/// </summary>
	public AnimationData GetAnimationData(string animName, string actorName, string targetName)
	{
		load();
		AnimationData data;
		if (!string.IsNullOrEmpty(targetName) && m_Animations.TryGetValue(key(actorName, animName, targetName), out data))
		{
			return data;
		}
		return m_Animations.TryGetValue(key(actorName, animName, string.Empty), out data) ? data : null;
	}

	/// <summary>
	/// The sounds of the frames fromFrame &lt;= frame &lt; toFrame.
	/// </summary>
	public List<string> GetSoundsToPlay(AnimationData data, int fromFrame, int toFrame)
	{
		List<string> sounds = new List<string>();
		foreach (KeyValuePair<int, string> frameSound in data.FrameSounds)
		{
			if (frameSound.Key >= fromFrame && frameSound.Key < toFrame)
			{
				sounds.Add(frameSound.Value);
			}
		}
		return sounds;
	}

	/// <summary>
	/// Whether a work-effect frame lies in fromFrame &lt;= frame &lt; toFrame.
	/// </summary>
	public bool ShouldTriggerWorkEffectEvent(AnimationData data, int fromFrame, int toFrame)
	{
		return data.WorkEffectFrames.Exists(frame => frame >= fromFrame && frame < toFrame);
	}

	private static string key(string actor, string anim, string target)
	{
		return actor + "\t" + anim + "\t" + target;
	}

	private void load()
	{
		if (m_Animations != null)
		{
			return;
		}
		m_Animations = new Dictionary<string, AnimationData>();
		foreach (DataLoader.Row row in DataLoader.Load("animations.tsv"))
		{
			AnimationData data = new AnimationData();
			data.Looped = row.Bool("Looped");
			data.SoundsLooping.AddRange(row.List("SoundsLooping"));
			foreach (string frameSound in row.List("FrameSounds"))
			{
				int colon = frameSound.IndexOf(':');
				if (colon > 0)
				{
					data.FrameSounds.Add(new KeyValuePair<int, string>(frameSound.Substring(0, colon).ToInt(0), frameSound.Substring(colon + 1)));
				}
			}
			foreach (string frame in row.List("WorkEffectFrames"))
			{
				data.WorkEffectFrames.Add(frame.ToInt(0));
			}
			m_Animations[key(row["Actor"], row["Anim"], row["Target"])] = data;
		}
	}
}
