// Stand-in for Steamworks.NET's SteamManager component: starts the Steam API and runs its callbacks each frame.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
	static SteamManager instance;
	bool initialized;

	public static bool Initialized => instance != null && instance.initialized;

	void Awake()
	{
		if (instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;
		DontDestroyOnLoad(gameObject);
		initialized = SteamAPI.Init();
	}

	void Update()
	{
		if (initialized) SteamAPI.RunCallbacks();
	}

	void OnDestroy()
	{
		if (instance != this) return;
		instance = null;
		if (initialized) SteamAPI.Shutdown();
	}
}
