// Stand-in for Steamworks.NET's SteamAPI: there is no Steam client; it always starts.
namespace Steamworks
{
	public static class SteamAPI
	{
		public static bool Init()
		{
			return true;
		}
	}
}
