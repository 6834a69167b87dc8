using UnityEngine;

/// <summary>
/// One instance of T for the whole process. It is created on first use on its own GameObject,
/// which survives scene loads, and is registered before its Awake runs. Once the application
/// quits, Instance gives null.
/// </summary>
public class Singleton<T> : StateBehaviour where T : Component
{
	private static T s_Instance;

	private static bool s_IsQuitting;

	public static T Instance
	{
		get
		{
			if (s_IsQuitting)
			{
				return null;
			}
			if (s_Instance == null)
			{
				s_Instance = (T)FindObjectOfType(typeof(T));
				if (s_Instance == null)
				{
					// Created inactive so that the instance is known before its Awake runs:
					// an Awake may ask for Instance again (SaveManager loads through it).
					GameObject go = new GameObject(typeof(T).Name);
					go.SetActive(false);
					DontDestroyOnLoad(go);
					s_Instance = go.AddComponent<T>();
					go.SetActive(true);
				}
			}
			return s_Instance;
		}
	}

	/// <summary>
	/// Registers this instance, or removes it when another one is already registered.
	/// </summary>
	public virtual void Awake()
	{
		if (s_Instance == null)
		{
			s_Instance = this as T;
		}
		else if (s_Instance != this)
		{
			Destroy(this);
			return;
		}
		DontDestroyOnLoad(gameObject);
	}

	protected virtual void OnApplicationQuit()
	{
		s_IsQuitting = true;
	}

	/// <summary>
	/// Forgets a destroyed instance, so that the next use creates a fresh one.
	/// </summary>
	protected virtual void OnDestroy()
	{
		if (s_Instance == this)
		{
			s_Instance = null;
		}
	}
}
