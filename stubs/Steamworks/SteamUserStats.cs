// Stand-in for Steamworks.NET's SteamUserStats: achievements and stats are accepted; nothing reads them back.
namespace Steamworks
{
	public static class SteamUserStats
	{
		public static bool SetAchievement(string name)
		{
			return true;
		}

		public static bool StoreStats()
		{
			return true;
		}
	}
}
