// Stand-in for Steamworks.NET's SteamUser: one fixed local account.
namespace Steamworks
{
	public static class SteamUser
	{
		public static CSteamID GetSteamID()
		{
			return new CSteamID(76561197960287930UL);
		}
	}
}
