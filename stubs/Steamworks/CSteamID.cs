// Stand-in for Steamworks.NET's CSteamID: a 64-bit account id.
namespace Steamworks
{
	public struct CSteamID
	{
		public ulong m_SteamID;

		public CSteamID(ulong steamID)
		{
			m_SteamID = steamID;
		}
	}
}
