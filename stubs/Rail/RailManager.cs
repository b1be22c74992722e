// Stand-in for the game's wrapper of WeGame's rail SDK (sign-in, store and achievements on the WeGame platform).
// No WeGame client runs here, so the service never initialises: Initialized stays false and the game keeps to its
// own fallbacks. What is asked of it while not initialised is kept or answered as not initialised.
using System;
using System.Collections.Generic;
using rail;

public class RailManager
{
	public static RailManager Instance { get; } = new RailManager();

	public static bool Initialized { get; private set; }

	readonly HashSet<string> unlocked = new HashSet<string>();
	readonly Dictionary<RAILEventID, Action<RAILEventID, EventBase>> callbacks = new Dictionary<RAILEventID, Action<RAILEventID, EventBase>>();

	public void UnlockAchievement(string name)
	{
		unlocked.Add(name);
	}

	public bool CheckAchievement(string name)
	{
		return unlocked.Contains(name);
	}

	public void RegisterCallback(RAILEventID id, Action<RAILEventID, EventBase> callback)
	{
		callbacks.TryGetValue(id, out Action<RAILEventID, EventBase> registered);
		callbacks[id] = registered + callback;
	}

	// Asks the platform for the player's achievements: the answer comes back at once, as not initialised.
	public void UpdateAchievement()
	{
		RAILEventID id = RAILEventID.kRailEventAchievementPlayerAchievementReceived;
		if (callbacks.TryGetValue(id, out Action<RAILEventID, EventBase> callback) && callback != null)
			callback(id, new EventBase { result = Initialized ? RailResult.kSuccess : RailResult.kErrorNotInitialized });
	}
}
