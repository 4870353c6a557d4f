/*
 * Drives character creation, saving and loading, badge storage and the settings window through
 * scripted input, and checks the files written on disk as well as the game state. Save files are
 * read straight from the data folder: a thumbnail line followed by a body that
 * SimpleEncryptDecrypt turns back into JSON, which Decoded and the save fact unpack to look for
 * the saved gold. Slot maps a slot number to its button in the slot list, SaveToFirstFreeSlot
 * saves into the lowest numbered slot with no file, and BackToMainMenu restarts the game to the
 * start menu. The cloud fact sets environment variables for its run and clears them in a finally
 * block so later facts run without them.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Character creation, the save and load slot lists, the save files, badges and the settings window.
/// </summary>
public class StartAndSaveTests : GameTest
{
	/// <summary>
	/// Widget path prefixes; each ends in a slash so a child name can be appended directly.
	/// </summary>
	private const string GameData = "UI Root/Camera/Container_Menu/Container_GameData/";
	private const string Settings = "UI Root/Camera/Container_Top/SettingsWindow/";

	/// <summary>The slot buttons are named alike; slot n is the (n+1)th.</summary>
	private static string Slot(int n)
	{
		// Slot 0 is the plain name and slot n the name with "#" and n + 1, so Slot(2) ends in "New
		// Game Object#3".
		return GameData + "Panel_DataButtons/Grid/New Game Object" + (n == 0 ? "" : "#" + (n + 1));
	}

	private string SaveFolder
	{
		get { return Path.Combine(DataFolder, "SaveData"); }
	}

	/// <summary>A new game whose first shop is bought, back on the world map.</summary>
	private void OwnFirstShop()
	{
		// OpenShop buys the first shop, which saving requires, and LeaveShop returns to the world
		// map, where saving is allowed.
		OpenShop();
		LeaveShop();
	}

	private void SaveToFirstFreeSlot()
	{
		Play("click " + Top + "Settings", "click " + Settings + "Grid/Save");
		// The lowest number from 1 to 10 with no _SaveFile_ file; First throws when all ten exist,
		// and slot 0 is never considered.
		int free = Enumerable.Range(1, 10).First(i => !File.Exists(Path.Combine(SaveFolder, "_SaveFile_" + i)));
		// The free slot is checked to be offered as a new save before it is clicked.
		Assert.Contains("New Save File " + free, Text(Slot(free) + "/LabelEmpty"));
		Play("click " + Slot(free));
	}

	/// <summary>Main Menu on the slot list, confirmed: the game restarts on the start menu.</summary>
	private void BackToMainMenu()
	{
		// Confirms the option message, then checks the start menu is back.
		Play("click " + GameData + "Panel/MainMenuButton", "click " + Front + "Container_SimpleOptionMessage/OkButton");
		Assert.True(Shows(StartMenu + "NewGame"));
	}

	[Fact]
	public void CharacterCreationKeepsTheChosenLooksAndPreferencesAndOpensTheWorldMap()
	{
		Assert.True(Shows(StartMenu + "NewGame"));
		Assert.False(Shows(Create));
		Play("click " + StartMenu + "NewGame");
		foreach (string option in new[] { "Skin", "Hair", "HairColor", "Clothing", "Dream", "Value", "Pet" })
		{
			Play("click " + Create + "Options/" + option + "/Next");
		}
		Play("click " + Create + "Options/Pet/Next", "click " + Create + "Gender", "type " + Create + "NameInput/Label Ada Vell");
		Assert.Contains("[hair01]", Text(Create + "Preview/Hair"));
		Play("click " + Create + "Done");

		CharacterBaseData me = Player._characterData;
		Assert.Equal("Ada Vell", me.name);
		Assert.Equal('f', me.gender);
		Assert.Equal("hair01", me.hairId);
		Assert.Equal("8C5A2B", me.hairColorId.ToUpper());
		Assert.Equal("clothing01", me.clothingId);
		Assert.StartsWith("skin01", me.skinId);
		// Dream, value and pet were each stepped once with Next, and the pet a second time.
		Assert.Equal(new[] { "Fame", "Loyalty", "Bird" }, new[] { me.pref_dream, me.pref_value, me.pref_pet });
		// Finishing creation goes straight to the world map.
		Assert.True(GuiGlobals.Instance.IsOnWorldMap());
		Assert.False(Shows("Container_CreateCharacter"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ASavedGameLoadsBackEqualAfterARestart()
	{
		OwnFirstShop();
		string shop = Player.GetWorldName("world00");
		// letters that the encoded body begins with may stand in the name
		Player._characterData.name = "Ġorġ Ÿvon";
		string name = Player._characterData.name;
		Player.PassDays(3);
		Player.AddGold(1234);
		long gold = Player.GetGold();
		float timestamp = Player.GetTimestamp();
		string date = GuiGlobals.Instance.UpdateDateDisplay();
		SaveToFirstFreeSlot();

		// the file: a plain thumbnail line, then the whole game as JSON XOR'd with the account key
		string[] file = File.ReadAllText(Path.Combine(SaveFolder, "_SaveFile_1")).Split(new[] { '\n' }, 2);
		// The thumbnail line holds the name, the date text and the look ids joined by semicolons.
		Assert.Equal(string.Format("{0};{1};skin00_0;hair00;3B2417;clothing00", name, date), file[0]);
		Assert.Contains("\"_gold\":" + gold, HelperGlobals.Instance.SimpleEncryptDecrypt(file[1]));
		// The raw body does not contain the gold key, so the JSON is stored only in encoded form.
		Assert.DoesNotContain("_gold", file[1]);

		Play("click " + Settings + "Grid/Save");
		BackToMainMenu();
		// On the start menu gold reads 500, not the saved amount, so matching gold after the load
		// shows the load restored it.
		Assert.Equal(500, Player.GetGold());
		// the title backdrop draws the autosave's shopkeeper
		Assert.Contains("[skin00_0]", Text("Title Shopfront/SelfGraphic"));

		Play("click " + StartMenu + "LoadGame");
		Assert.Contains(name, Text(Slot(1) + "/Labels/Name"));
		Assert.Contains(date, Text(Slot(1) + "/Labels/Date"));
		// Slot 2 has no file, so it offers a new game instead.
		Assert.Contains("Start New Game", Text(Slot(2) + "/LabelEmpty"));
		Play("click " + Slot(1));

		Assert.True(GuiGlobals.Instance.IsOnWorldMap());
		// Loading makes the loaded slot the current one.
		Assert.Equal(1, Player.GetSaveSlotNumber());
		Assert.Equal(gold, Player.GetGold());
		Assert.Equal(timestamp, Player.GetTimestamp());
		Assert.Equal(name, Player._characterData.name);
		Assert.Equal(shop, Player.GetWorldName("world00"));
		Assert.True(Player.IsQuestUnlocked(Constants.UnlockId.First_Time_Shop));
		Assert.Contains(string.Format("{0:n0} G", gold), Text(Top + "Gold/Label"));
		Assert.Contains(date, Text(Top + "Date/Label"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void SavingIsOnlyOnTheWorldMapAfterTheFirstShopAndAsksBeforeOverwriting()
	{
		NewGame();
		Play("click " + Top + "Settings", "click " + Settings + "Grid/Save");
		// Before the first shop is bought, saving is refused with a message and no slot list
		// opens.
		Assert.Contains("Cannot Save", Text(Front + "Container_SimpleMessage/Message"));
		Assert.False(Shows(GameData));
		Play("click " + Front + "Container_SimpleMessage/OkButton", "click " + Settings + "BackButton");

		OwnFirstShop();
		SaveToFirstFreeSlot();
		// Saving into a free slot closes the list without asking.
		Assert.False(Shows(GameData));
		SaveToFirstFreeSlot();
		Assert.True(File.Exists(Path.Combine(SaveFolder, "_SaveFile_2")));

		// the list: the autosave shown but closed to the player, the saves, then one free slot
		Play("click " + Settings + "Grid/Save");
		Assert.Contains("(button disabled)", Text(Slot(0)));
		Assert.Contains("Save File 2", Text(Slot(2) + "/Labels"));
		Assert.Contains("New Save File 3", Text(Slot(3) + "/LabelEmpty"));
		// Only one free slot is offered after the last save.
		Assert.False(Shows(Slot(4)));

		Player.AddGold(77);
		// Backing out of the overwrite question leaves the file holding the old gold, without the
		// 77 added since.
		Play("click " + Slot(1), "click " + Front + "Container_SimpleOptionMessage/BackButton");
		Assert.DoesNotContain("\"_gold\":" + Player.GetGold(), Decoded(1));
		Play("click " + Slot(1), "click " + Front + "Container_SimpleOptionMessage/OkButton");
		Assert.Contains("\"_gold\":" + Player.GetGold(), Decoded(1));
		Assert.False(Shows(GameData));

		// the shop is not the world map
		Play("click " + Map + "Panel_Mapscroll/WorldMap/world00", "click " + Town + "YourShop",
			"click " + Top + "Settings", "click " + Settings + "Grid/Save");
		// Inside the shop the player is not on the world map, so saving is refused again.
		Assert.False(GuiGlobals.Instance.IsOnWorldMap());
		Assert.Contains("Cannot Save", Text(Front + "Container_SimpleMessage/Message"));
		Assert.Empty(Engine.Errors);
	}

	private string Decoded(int slot)
	{
		string text = File.ReadAllText(Path.Combine(SaveFolder, "_SaveFile_" + slot));
		// Strips the thumbnail line before decoding; with no newline IndexOf gives -1, so the
		// whole text is decoded.
		return HelperGlobals.Instance.SimpleEncryptDecrypt(text.Substring(text.IndexOf('\n') + 1));
	}

	[Fact]
	public void TheLoadListClosesAMissingAutosaveAndAnUnreadableSlotStartsANewGame()
	{
		Assert.False(Shows("Title Shopfront"));
		Directory.CreateDirectory(SaveFolder);
		// Writes a slot whose thumbnail line is empty and whose body encodes an empty JSON object.
		File.WriteAllText(Path.Combine(SaveFolder, "_SaveFile_1"), "\n" + HelperGlobals.Instance.SimpleEncryptDecrypt("{}"));

		Play("click " + StartMenu + "LoadGame");
		// No autosave file exists, so slot 0 says so and cannot be clicked.
		Assert.Contains("No AutoSave Data", Text(Slot(0) + "/LabelEmpty"));
		Assert.Contains("(button disabled)", Text(Slot(0)));
		// a slot whose thumbnail line is empty is thrown away as it is listed
		Assert.False(File.Exists(Path.Combine(SaveFolder, "_SaveFile_1")));

		Play("click " + Slot(1));
		Assert.True(Shows("Container_CreateCharacter/Done"));
		Assert.False(Shows(GameData));
		// The unreadable slot becomes a new game in slot 1, starting at character creation.
		Assert.Equal(1, Player.GetSaveSlotNumber());

		// back from character creation to the start menu, whose load list is left by its back button
		Play("click " + Create + "BackButton");
		Assert.False(Shows(Create));
		Play("click " + StartMenu + "LoadGame", "click " + GameData + "BackButton");
		Assert.False(Shows(GameData));
		Assert.False(Shows(Top));
		// The start menu is shown again, without the top bar.
		Assert.True(Shows(StartMenu + "LoadGame"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void WithTheCloudOnSavesLiveInTheAccountFolder()
	{
		string cloud = Path.Combine(DataFolder, "cloud");
		Environment.SetEnvironmentVariable("STEAM_CLOUD", "1");
		Environment.SetEnvironmentVariable("STEAM_CLOUD_DIR", cloud);
		try
		{
			OwnFirstShop();
			string name = Player._characterData.name;
			SaveToFirstFreeSlot();
			// With the cloud turned on, saves go into a subfolder of the save folder named by the
			// account's numeric id.
			string account = Path.Combine(SaveFolder, HelperGlobals.Instance.GetSteamIdInt().ToString());
			Assert.True(File.Exists(Path.Combine(account, "_SaveFile_1")));
			// The autosave in slot 0 goes into the same account folder.
			Assert.True(File.Exists(Path.Combine(account, "_SaveFile_0")));
			Assert.False(File.Exists(Path.Combine(SaveFolder, "_SaveFile_1")));
			// The cloud folder receives an identical copy of the save.
			Assert.Equal(File.ReadAllText(Path.Combine(account, "_SaveFile_1")), File.ReadAllText(Path.Combine(cloud, "_SaveFile_1")));

			Play("click " + Settings + "Grid/Save");
			BackToMainMenu();
			// a save only the cloud holds is brought down when the slot list opens
			File.Delete(Path.Combine(account, "_SaveFile_1"));
			Play("click " + StartMenu + "LoadGame", "click " + Slot(1));
			Assert.Equal(name, Player._characterData.name);
		}
		finally
		{
			// Cleared in finally so the variables do not outlive this fact, even if an assertion
			// fails.
			Environment.SetEnvironmentVariable("STEAM_CLOUD", null);
			Environment.SetEnvironmentVariable("STEAM_CLOUD_DIR", null);
		}
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void BadgesAreKeptInTheirOwnFileOneADay()
	{
		NewGame();
		Assert.True(Player.UnlockNewBadge(Constants.Badge.Tycoon));
		// A second badge on the same day is refused and stays locked.
		Assert.False(Player.UnlockNewBadge(Constants.Badge.Celebrity));
		Assert.False(Player.IsBadgeUnlocked(Constants.Badge.Celebrity));

		string text = HelperGlobals.Instance.SimpleEncryptDecrypt(File.ReadAllText(Path.Combine(SaveFolder, "binsave.info")));
		GameTimeObject today = Player.GetGameTime();
		// The badge file decodes to the month, day and year of the unlock followed by the badge
		// name.
		Assert.Equal(string.Format("{0}-{1}-{2}:Tycoon", today.Month, today.Day, today.Year), text);
		// Unlocking the badge also wrote the autosave.
		Assert.True(File.Exists(Path.Combine(SaveFolder, "_SaveFile_0")));

		// a new process reads them back
		PlayerGlobals next = new PlayerGlobals();
		// Init on a fresh instance reads the badge file, as a new process would.
		next.Init();
		Assert.True(next.IsBadgeUnlocked(Constants.Badge.Tycoon));
		Assert.False(next.IsBadgeUnlocked(Constants.Badge.Legend));
	}

	[Fact]
	public void SettingsTogglesAreKeptInPlayerPrefsAndAppliedAtTheNextStart()
	{
		Play("click " + StartMenu + "Settings", "click " + Settings + "Grid/Options");
		Assert.Contains("(toggle on)", Text(Settings + "PanelSettings/SoundToggle"));
		Assert.Contains("(toggle on)", Text(Settings + "PanelSettings/MusicToggle"));
		Assert.Contains("(toggle on)", Text(Settings + "PanelSettings/FullscreenToggle"));

		Play("click " + Settings + "PanelSettings/SoundToggle", "click " + Settings + "PanelSettings/MusicToggle",
			"click " + Settings + "PanelSettings/FullscreenToggle");
		// Switching all three off stores 0 for each in PlayerPrefs and applies it at once.
		Assert.Equal(new[] { 0, 0, 0 }, new[] { PlayerPrefs.GetInt("SoundOn"), PlayerPrefs.GetInt("MusicOn"), PlayerPrefs.GetInt("Fullscreen") });
		Assert.False(GuiGlobals.Instance.IsSoundOn());
		Assert.False(UnityEngine.Screen.fullScreen);

		Play("click " + Settings + "Grid/Credits");
		Assert.Contains("Version", Text(Front + "Container_SimpleMessage/Message"));
		Play("click " + Front + "Container_SimpleMessage/OkButton", "click " + Settings + "BackButton");

		// a restart reads the choices back into a GuiGlobals as a new process has it
		GuiGlobals.Instance.ToggleSound(true);
		GuiGlobals.Instance.ToggleMusic(true);
		GuiGlobals.Instance.ToggleFullscreen(true);
		Play("click " + StartMenu + "LoadGame");
		BackToMainMenu();
		// After the restart sound, music and fullscreen follow PlayerPrefs and are off again.
		Assert.False(GuiGlobals.Instance.IsSoundOn());
		Assert.False(GuiGlobals.Instance.IsMusicOn());
		Assert.False(UnityEngine.Screen.fullScreen);
		Play("click " + StartMenu + "Settings", "click " + Settings + "Grid/Options");
		Assert.Contains("(toggle off)", Text(Settings + "PanelSettings/SoundToggle"));
		Assert.Contains("(toggle off)", Text(Settings + "PanelSettings/FullscreenToggle"));

		// the first click from a windowed start goes fullscreen
		Play("click " + Settings + "PanelSettings/FullscreenToggle");
		Assert.True(UnityEngine.Screen.fullScreen);
		// The choice is saved back as 1.
		Assert.Equal(1, PlayerPrefs.GetInt("Fullscreen"));
		Assert.Empty(Engine.Errors);
	}
}
