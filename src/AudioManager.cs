using System.Collections.Generic;

using UnityEngine;

/// <summary>
/// Plays music, ambient loops and sound effects through AudioSources. Clips are loaded from
/// Resources "audio/&lt;name&gt;"; a missing clip plays nothing. Effects listed as loops in
/// data/sounds.tsv repeat until stopped. The heard volume is call volume x category volume,
/// or 0 while the category is muted.
/// </summary>
public class AudioManager : Singleton<AudioManager>
{
	private enum Category
	{
		Music,
		Ambient,
		FX,
		VO
	}

	private class Sound
	{
		public string Name;
		public Category Category;
		public AudioSource Source;
		/// <summary>The transform the sound follows, if it was played at one.</summary>
		public Transform Follow;
		public bool Follows;
		public float Volume;
		/// <summary>Fade factor, 0 to 1.</summary>
		public float Fade = 1f;
		/// <summary>Fade change per second; negative fades out and then stops.</summary>
		public float FadeSpeed;
	}

	private List<Sound> m_Sounds = new List<Sound>();

	private Dictionary<string, bool> m_Loops;

	private float[] m_Volumes = new float[] { 1f, 1f, 1f, 1f };

	private bool[] m_Mutes = new bool[4];

	private float m_LastTime;

	public bool MuteMusic
	{
		set { SetMute(Category.Music, value); }
	}

	public bool MuteAmbient
	{
		set { SetMute(Category.Ambient, value); }
	}

	public bool MuteFX
	{
		set { SetMute(Category.FX, value); }
	}

	public bool MuteVO
	{
		set { SetMute(Category.VO, value); }
	}

	public float VolumeMusic
	{
		set { SetVolume(Category.Music, value); }
	}

	public float VolumeAmbient
	{
		set { SetVolume(Category.Ambient, value); }
	}

	public float VolumeFX
	{
		set { SetVolume(Category.FX, value); }
	}

	public float VolumeVO
	{
		set { SetVolume(Category.VO, value); }
	}

	/// <summary>
	/// Takes the stored volumes and mutes over from the settings.
	/// </summary>
	public override void Awake()
	{
		base.Awake();
		SaveManager save = Singleton<SaveManager>.Instance;
		m_Volumes[(int)Category.Music] = save.MusicVolume;
		m_Volumes[(int)Category.Ambient] = save.AmbientVolume;
		m_Volumes[(int)Category.FX] = save.FXVolume;
		m_Volumes[(int)Category.VO] = save.VoVolume;
		m_Mutes[(int)Category.Music] = save.IsMuteMusic;
		m_Mutes[(int)Category.Ambient] = save.IsMuteAmbient;
		m_Mutes[(int)Category.FX] = save.IsMuteFX;
		m_Mutes[(int)Category.VO] = save.IsMuteVO;
		m_LastTime = Time.realtimeSinceStartup;
	}

	public void PlayFX(string name, float volume = 1f)
	{
		Play(name, Category.FX, volume, IsLoop(name), null, Vector3.zero);
	}

	/// <summary>
	/// Plays the effect at the source, following it while it lives.
	/// </summary>
	public void PlayFX(string name, Transform source, float volume = 1f)
	{
		Play(name, Category.FX, volume, IsLoop(name), source, source != null ? source.position : Vector3.zero);
	}

	public void PlayFX(string name, Vector3 position, float volume = 1f)
	{
		Play(name, Category.FX, volume, IsLoop(name), null, position);
	}

	/// <summary>
	/// Stops every playing instance of the effect.
	/// </summary>
	public void StopFX(string name)
	{
		foreach (Sound sound in m_Sounds.ToArray())
		{
			if (sound.Category == Category.FX && sound.Name == name)
			{
				Remove(sound);
			}
		}
	}

	/// <summary>
	/// Stops the instances of the effect that were played at the source.
	/// </summary>
	public void StopFX(string name, Transform source)
	{
		foreach (Sound sound in m_Sounds.ToArray())
		{
			if (sound.Category == Category.FX && sound.Name == name && sound.Follows && sound.Follow == source)
			{
				Remove(sound);
			}
		}
	}

	public bool IsPlayingFX(string name)
	{
		foreach (Sound sound in m_Sounds)
		{
			if (sound.Category == Category.FX && sound.Name == name && sound.Source != null && sound.Source.isPlaying)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Plays the track as music. A track already playing goes on; another one is cross-faded.
	/// </summary>
	public void SetMusic(string name, float volume, float fadeTime)
	{
		foreach (Sound sound in m_Sounds)
		{
			if (sound.Category == Category.Music && sound.Name == name && sound.FadeSpeed >= 0f)
			{
				sound.Volume = volume;
				ApplyVolume(sound);
				return;
			}
		}
		ClearMusic(fadeTime);
		FadeIn(Play(name, Category.Music, volume, true, null, Vector3.zero), fadeTime);
	}

	/// <summary>
	/// Fades the music out and stops it.
	/// </summary>
	public void ClearMusic(float fadeTime)
	{
		FadeOut(Category.Music, null, fadeTime);
	}

	public void SetAmbient(string name, float fadeTime)
	{
		SetAmbient(new string[] { name }, fadeTime);
	}

	/// <summary>
	/// Replaces the ambient loops by the named ones; loops already playing go on.
	/// </summary>
	public void SetAmbient(string[] names, float fadeTime)
	{
		List<string> wanted = new List<string>(names);
		FadeOut(Category.Ambient, wanted, fadeTime);
		foreach (string name in wanted)
		{
			if (m_Sounds.Find(s => s.Category == Category.Ambient && s.Name == name && s.FadeSpeed >= 0f) == null)
			{
				FadeIn(Play(name, Category.Ambient, 1f, true, null, Vector3.zero), fadeTime);
			}
		}
	}

	private void Update()
	{
		float now = Time.realtimeSinceStartup;
		float delta = now - m_LastTime;
		m_LastTime = now;
		foreach (Sound sound in m_Sounds.ToArray())
		{
			if (sound.Source == null || !sound.Source.isPlaying || (sound.Follows && sound.Follow == null))
			{
				Remove(sound);
				continue;
			}
			if (sound.Follows)
			{
				sound.Source.transform.position = sound.Follow.position;
			}
			if (sound.FadeSpeed != 0f)
			{
				sound.Fade = Mathf.Clamp01(sound.Fade + sound.FadeSpeed * delta);
				if (sound.Fade <= 0f)
				{
					Remove(sound);
					continue;
				}
				if (sound.Fade >= 1f)
				{
					sound.FadeSpeed = 0f;
				}
				ApplyVolume(sound);
			}
		}
	}

	private Sound Play(string name, Category category, float volume, bool loop, Transform follow, Vector3 position)
	{
		AudioClip clip = Resources.Load<AudioClip>("audio/" + name);
		if (clip == null)
		{
			return null;
		}
		GameObject go = new GameObject(name);
		go.transform.parent = transform;
		go.transform.position = position;
		Sound sound = new Sound();
		sound.Name = name;
		sound.Category = category;
		sound.Volume = volume;
		sound.Follow = follow;
		sound.Follows = follow != null;
		sound.Source = go.AddComponent<AudioSource>();
		sound.Source.clip = clip;
		sound.Source.loop = loop;
		ApplyVolume(sound);
		sound.Source.Play();
		m_Sounds.Add(sound);
		return sound;
	}

	private void FadeIn(Sound sound, float fadeTime)
	{
		if (sound != null && fadeTime > 0f)
		{
			sound.Fade = 0f;
			sound.FadeSpeed = 1f / fadeTime;
			ApplyVolume(sound);
		}
	}

	/// <summary>
	/// Fades out the sounds of the category whose names are not kept; kept names that are playing
	/// are removed from the list.
	/// </summary>
	private void FadeOut(Category category, List<string> keep, float fadeTime)
	{
		foreach (Sound sound in m_Sounds.ToArray())
		{
			if (sound.Category != category || sound.FadeSpeed < 0f)
			{
				continue;
			}
			if (keep != null && keep.Contains(sound.Name))
			{
				keep.Remove(sound.Name);
				continue;
			}
			if (fadeTime > 0f)
			{
				sound.FadeSpeed = -1f / fadeTime;
			}
			else
			{
				Remove(sound);
			}
		}
	}

	private void Remove(Sound sound)
	{
		m_Sounds.Remove(sound);
		if (sound.Source != null)
		{
			sound.Source.Stop();
			Destroy(sound.Source.gameObject);
		}
	}

	private bool IsLoop(string name)
	{
		if (m_Loops == null)
		{
			m_Loops = new Dictionary<string, bool>();
			foreach (DataLoader.Row row in DataLoader.Load("sounds.tsv"))
			{
				m_Loops[row["Name"]] = row.Bool("Loop");
			}
		}
		bool loop;
		return name != null && m_Loops.TryGetValue(name, out loop) && loop;
	}

	private void SetMute(Category category, bool mute)
	{
		m_Mutes[(int)category] = mute;
		ApplyVolumes();
	}

	private void SetVolume(Category category, float volume)
	{
		m_Volumes[(int)category] = volume;
		ApplyVolumes();
	}

	private void ApplyVolumes()
	{
		foreach (Sound sound in m_Sounds)
		{
			ApplyVolume(sound);
		}
	}

	private void ApplyVolume(Sound sound)
	{
		if (sound.Source == null)
		{
			return;
		}
		int category = (int)sound.Category;
		sound.Source.volume = m_Mutes[category] ? 0f : sound.Volume * sound.Fade * m_Volumes[category];
	}
}
