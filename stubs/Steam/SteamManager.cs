// Stand-in for the SteamManager of Steamworks.NET (sign-in, store and achievements on Steam). No Steam client runs
// here, so the service never initialises: Initialized stays false and the game keeps to its own fallbacks.
// Achievements asked of it are kept until cleared.
using System.Collections.Generic;

public class SteamManager
{
	public static SteamManager Instance { get; } = new SteamManager();

	public static bool Initialized { get; private set; }

	readonly HashSet<string> unlocked = new HashSet<string>();

	public void UnlockAchievement(string name)
	{
		unlocked.Add(name);
	}

	public void CleanAllAchievement()
	{
		unlocked.Clear();
	}
}
