// Stand-in for Steamworks.NET's SteamUserStats: achievements are kept in memory.
using System.Collections.Generic;

namespace Steamworks
{
	public static class SteamUserStats
	{
		private static readonly HashSet<string> _achievements = new HashSet<string>();

		public static bool SetAchievement(string name)
		{
			_achievements.Add(name);
			return true;
		}

		public static bool GetAchievement(string name, out bool achieved)
		{
			achieved = _achievements.Contains(name);
			return true;
		}

		public static bool StoreStats()
		{
			return true;
		}
	}
}
