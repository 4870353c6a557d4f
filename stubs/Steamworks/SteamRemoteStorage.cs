// Stand-in for Steamworks.NET's SteamRemoteStorage: cloud storage is on only when the environment
// variable STEAM_CLOUD is 1; its files are kept in the folder STEAM_CLOUD_DIR, else ./SteamCloud.
using System;
using System.IO;

namespace Steamworks
{
	public static class SteamRemoteStorage
	{
		private static string Dir
		{
			get
			{
				string dir = Environment.GetEnvironmentVariable("STEAM_CLOUD_DIR");
				if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Directory.GetCurrentDirectory(), "SteamCloud");
				Directory.CreateDirectory(dir);
				return dir;
			}
		}

		public static bool IsCloudEnabledForAccount()
		{
			return Environment.GetEnvironmentVariable("STEAM_CLOUD") == "1";
		}

		/// <summary>
		/// FileWrite in this stub has no storage quota and returns true whenever the file write
		/// does not throw, unlike Steam, where FileWrite returns false when a write fails.
		/// </summary>
		public static bool FileWrite(string pchFile, byte[] pvData, int cubData)
		{
			using (FileStream stream = File.Create(Path.Combine(Dir, pchFile)))
			{
				stream.Write(pvData, 0, cubData);
			}
			return true;
		}

		public static int FileRead(string pchFile, byte[] pvData, int cubDataToRead)
		{
			if (!FileExists(pchFile)) return 0;
			using (FileStream stream = File.OpenRead(Path.Combine(Dir, pchFile)))
			{
				return stream.Read(pvData, 0, cubDataToRead);
			}
		}

		public static bool FileExists(string pchFile)
		{
			return File.Exists(Path.Combine(Dir, pchFile));
		}

		public static int GetFileSize(string pchFile)
		{
			return FileExists(pchFile) ? (int)new FileInfo(Path.Combine(Dir, pchFile)).Length : 0;
		}

		public static int GetFileCount()
		{
			return Directory.GetFiles(Dir).Length;
		}

		public static string GetFileNameAndSize(int iFile, out int pnFileSizeInBytes)
		{
			string[] files = Directory.GetFiles(Dir);
			Array.Sort(files, StringComparer.Ordinal);
			if (iFile < 0 || iFile >= files.Length)
			{
				pnFileSizeInBytes = 0;
				return string.Empty;
			}
			pnFileSizeInBytes = (int)new FileInfo(files[iFile]).Length;
			return Path.GetFileName(files[iFile]);
		}
	}
}
