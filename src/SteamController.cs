using UnityEngine;
using System.Collections.Generic;
using System.IO;
using System.Text;
using Steamworks;

/// <summary>
/// The platform account on "UI Root": its id, the save files' XOR key, cloud files and
/// achievements, through Steamworks.
/// </summary>
public class SteamController : MonoBehaviour
{
	/// <summary>
	/// Every character of a save is XORed with this (HelperGlobals.SimpleEncryptDecrypt). Above 0xFF
	/// and below 0x400, so encoded text has no ASCII in it (the loaders trim the thumbnail line's
	/// characters off the front of the encoded text) and UTF-16 surrogate halves stay valid.
	/// </summary>
	private const int XorKey = 0x15A;

	private bool _isInit = false;

	private void Awake()
	{
		_isInit = SteamAPI.Init();
		if (!_isInit)
		{
			Debug.Log("*********Steam API failed to initialize*********");
		}
	}

	/// <summary>
	/// The account number: the low 32 bits of the 64-bit id. Names the account's save folder.
	/// </summary>
	public int GetSteamIdInt()
	{
		return unchecked((int)(uint)SteamUser.GetSteamID().m_SteamID);
	}

	public int GetXORKey()
	{
		return XorKey;
	}

	public bool SetAchievement(Constants.UnlockId id)
	{
		return SetAchievement(id.ToString());
	}

	public bool SetAchievement(string id)
	{
		if (!_isInit || id == null)
		{
			return false;
		}
		return SteamUserStats.SetAchievement(id) && SteamUserStats.StoreStats();
	}

	public void SaveToSteamCloud(string file, string data)
	{
		if (!SteamRemoteStorage.IsCloudEnabledForAccount())
		{
			return;
		}
		byte[] bytes = Encoding.UTF8.GetBytes(data);
		SteamRemoteStorage.FileWrite(file, bytes, bytes.Length);
	}

	/// <summary>
	/// Copies a cloud file into the account's save folder, where the game's loaders read it.
	/// </summary>
	public void LoadFromSteamCloud(string fileName)
	{
		if (!SteamRemoteStorage.IsCloudEnabledForAccount() || !SteamRemoteStorage.FileExists(fileName))
		{
			return;
		}
		byte[] bytes = new byte[SteamRemoteStorage.GetFileSize(fileName)];
		int read = SteamRemoteStorage.FileRead(fileName, bytes, bytes.Length);

		Directory.CreateDirectory(_GetSaveFolder());
		File.WriteAllText(_GetSaveFolder() + fileName, Encoding.UTF8.GetString(bytes, 0, read));
	}

	/// <summary>
	/// Each cloud file's name and the local path LoadFromSteamCloud puts it at.
	/// </summary>
	public Dictionary<string, string> GetSavedCloudFiles()
	{
		Dictionary<string, string> files = new Dictionary<string, string>();
		if (!SteamRemoteStorage.IsCloudEnabledForAccount())
		{
			return files;
		}
		int size;
		for (int i = 0; i < SteamRemoteStorage.GetFileCount(); i++)
		{
			string name = SteamRemoteStorage.GetFileNameAndSize(i, out size);
			files[name] = _GetSaveFolder() + name;
		}
		return files;
	}

	/// <summary>
	/// The folder the save code uses while the cloud is on.
	/// </summary>
	private string _GetSaveFolder()
	{
		return string.Format("{0}/SaveData/{1}/", Application.dataPath, GetSteamIdInt());
	}
}
