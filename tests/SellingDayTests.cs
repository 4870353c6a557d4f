using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// A selling day in the first shop (customers, calls, the wave, polish, clickables, the clock, the
/// day-end report, the loan) and the farm's crops.
/// </summary>
public class SellingDayTests : GameTest
{
	private const string Map = "UI Root/Camera/Container_Menu/Container_Map/";
	private const string Front = "UI Root/Camera/Container_Front/";
	private const string Top = "UI Root/Camera/Container_Top/PanelTopMenu/";
	private const string Bottom = "UI Root/Camera/Container_Bottom/PanelBottomMenu/";
	private const string Items = "UI Root/Camera/Container_Center/Container_SelectItemMenu/Panel_ItemScrollview/Grid/";
	private const string Actions = "UI Root/Camera/Container_Center/Container_ActionMenu/";
	private const string Bank = "UI Root/Camera/Container_Center/Container_BankMenu/";
	private const string DayEnd = Front + "Container_DayEnd/";
	private string Shelf;
	private const string Plot = "World/farm00/Plots/Crop0";

	private string Line(string pathPart)
	{
		return Screen().FirstOrDefault(l => l.Contains(pathPart)) ?? string.Empty;
	}

	private static PlayerGlobals Player
	{
		get { return PlayerGlobals.Instance; }
	}

	/// <summary>
	/// New game, Maple Town's shop front bought and named, the shop entered in its setup phase.
	/// The hint about starred customers is marked seen: it holds the shop until one is clicked.
	/// </summary>
	private void OpenShop()
	{
		Play("click UI Root/Camera/Container_Menu/Container_Start/Grid/NewGame",
			"click UI Root/Camera/Container_Menu/Container_CreateCharacter/Done", "wait 2",
			"click " + Front + "Container_LessSimpleMessage/OkButton",
			"click " + Map + "Panel_Mapscroll/WorldMap/world00", "wait 1",
			"click " + Front + "Container_LessSimpleMessage/OkButton",
			"click " + Map + "Panel_TownMap/Purchase", "wait 1",
			"click " + Front + "Container_SimpleInputMessage/OkButton",
			"click " + Front + "Container_Reveal/Conversation/OkButton", "wait 2",
			"click " + Front + "Container_Reveal/Conversation/OkButton",
			"click " + Front + "Container_Reveal/Popup/OkButton", "wait 1");
		Assert.True(GuiGlobals.Instance.IsWorldStarted() && GuiGlobals.Instance.IsSetupMode());
		Player.CompleteTutorial("special_characters");
	}

	/// <summary>A wooden shelf built, a sword and a vest from storage put on it.</summary>
	private void BuildAndStock()
	{
		Player.AddItemToStorage("sword00", 2);
		Player.AddItemToStorage("armor00", 1);
		Play("click " + Bottom + "Grid/Build",
			"click UI Root/Camera/Container_Center/Container_BuildMenu/Panel_BuildScrollview/Grid/shelf00", "wait 1",
			"click UI Root/Camera/Container_Bottom/ContainerBuildOverlap/OkButton", "wait 1");
		// fixtures are numbered in the order they are made
		Shelf = GameHost.PathOf(GameObject.FindObjectsOfType<ShelfObject>().First(s => s.name.StartsWith("shelf00")).gameObject) + "/";
		Play("click " + Shelf + "Slot0_0", "wait 1",
			"click " + Front + "Container_LessSimpleMessage/OkButton",
			"click " + Items + "sword00", "wait 1",
			"click " + Shelf + "Slot1_0", "wait 1",
			"click " + Items + "armor00", "wait 1",
			"click " + Front + "Container_Reveal/Popup/OkButton");
		Assert.Contains("[sword00]", Line(Shelf + "Slot0_0:"));
		Assert.Contains("[armor00]", Line(Shelf + "Slot1_0:"));
	}

	private void StartSelling()
	{
		Play("click " + Bottom + "Grid/StartSelling", "wait 1", "click " + Front + "Container_Reveal/Popup/OkButton");
		Assert.False(GuiGlobals.Instance.IsPaused());
	}

	/// <summary>Sells until the clock ends the day, then starts the next one from the report.</summary>
	private void SellADay()
	{
		StartSelling();
		Play("wait 64");
		Assert.True(Shows(DayEnd + "RestartButton"));
		Play("click " + DayEnd + "RestartButton", "wait 2");
	}

	[Fact]
	public void ASellingDaySellsTheShelvesEndsWithTheReportAndStartsTheNextDay()
	{
		OpenShop();
		BuildAndStock();
		Assert.Contains("Payment due: [ffcc33]100[-] G", Line(Top + "Owed/Label"));
		Assert.Contains("Mon 1 January, Year 1", Line(Top + "Date/Label"));
		long gold = Player.GetGold();

		StartSelling();
		Assert.Contains("Open for business!", Line(Top + "Phase/Label"));
		Play("click " + Bottom + "Grid/Call");
		Assert.Equal(gold - Player.GetCallCost(), Player.GetGold());
		Play("wait 64");

		string report = Line(DayEnd + "Panel_DayEndScrollview/Text");
		Assert.Contains("Bronze Sword[-] sold for", report);
		Assert.Contains("Your next payment of [ffcc33]100[-]G is due", report);
		Assert.True(Player.GetGold() > gold);
		Assert.Contains(string.Format("{0:n0} G", Player.GetGold()), Line(Top + "Gold/Label"));
		Assert.Equal(1, Player.GetGameTime().Day);
		Assert.Contains("Next Day", Line(DayEnd + "RestartButton/Label"));

		Play("click " + DayEnd + "RestartButton", "wait 2");
		Assert.False(Shows(DayEnd));
		Assert.Contains("Tue 2 January, Year 1", Line(Top + "Date/Label"));
		Assert.Contains("Setup: build and stock your shop", Line(Top + "Phase/Label"));
		Assert.True(Shows(Bottom + "Grid/StartSelling"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ACropPlantedAndWateredGrowsOverTwoDaysAndIsHarvestedIntoStorage()
	{
		OpenShop();
		Assert.True(Shows("World/farm00/Closed"));
		Player.AddItemToStorage("seed00", 2);
		Assert.False(Shows("World/farm00/Closed"));

		Play("click " + Plot, "wait 1");
		Assert.Contains("Pick a seed to plant", Line("Container_SelectItemMenu/Title"));
		Play("click " + Items + "seed00", "wait 1", "click " + Plot);
		Assert.Contains("[seed00]", Line(Plot + "/Sprite"));
		Assert.True(Shows(Plot + "/Water"));
		Assert.Equal(1, Player.GetStoredItemAmount("seed00"));

		SellADay();
		Assert.False(Shows(Plot + "/Water"));
		Play("click " + Plot);
		SellADay();

		Assert.Contains("[turnip00]", Line(Plot + "/Sprite"));
		Play("click " + Plot, "wait 1");
		Assert.Contains("You harvested [66ffff]Turnip[-]", Line(Front + "Container_Reveal/Auto/Message"));
		Assert.True(Player.GetStoredItemAmount("turnip00") >= 2);
		Assert.False(Shows(Plot + "/Sprite"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CropsWiltUnwateredUnlessHardyAndAPlotHoldsOneSeed()
	{
		// the very first item being a seed opens the farm as well
		Play("click UI Root/Camera/Container_Menu/Container_Start/Grid/NewGame");
		Player.AddItemToStorage("seed01", 1);
		Assert.True(Player.HasSeenTutorial("obtained_first_seed"));
		OpenShop();
		Assert.False(Shows("World/farm00/Closed"));

		Assert.True(GuiGlobals.Instance.PlantSeed("seed00", 0));
		Assert.False(GuiGlobals.Instance.PlantSeed("seed00", 0));
		Assert.True(GuiGlobals.Instance.PlantSeed("seed01", 1));
		for (int i = 0; i < 4; i++)
		{
			Player.PassDays(1);
		}
		Assert.Contains("[weed_small]", Line(Plot + "/Sprite"));
		Assert.Contains("[seed01]", Line("World/farm00/Plots/Crop1/Sprite"));
		Assert.Equal(2, GuiGlobals.Instance.GetCurrentWorldCrops().Count);

		Play("click " + Plot);
		Assert.False(Shows(Plot + "/Sprite"));
		Assert.Single(GuiGlobals.Instance.GetCurrentWorldCrops());
	}

	[Fact]
	public void PolishUnlocksAtTheFifthSaleAndStoppingItKeepsTheShopSelling()
	{
		OpenShop();
		BuildAndStock();
		for (int i = 0; i < 5; i++)
		{
			Assert.False(Player.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag));
			Player.AddItemSold("sword00", Constants.HeroClass.Warrior);
		}
		Assert.True(Player.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag));
		Play("click " + Front + "Container_Reveal/Popup/OkButton");

		StartSelling();
		long gold = Player.GetGold();
		Play("click World/SelfGraphic", "click " + Actions + "PolishButton", "click " + Shelf + "Slot0_0", "click " + Shelf + "Slot0_0");
		Assert.True(GuiGlobals.Instance.IsPolishMode());
		Assert.Equal(gold - 2 * Player.GetPolishCost(), Player.GetGold());
		Assert.True(Shows(Shelf + "Slot0_0/Shine"));

		Play("click World/SelfGraphic");
		Assert.Contains("Stop polishing", Line(Actions + "PolishButton/Label"));
		Play("click " + Actions + "PolishButton",
			"click " + Top + "Settings", "click UI Root/Camera/Container_Top/SettingsWindow/BackButton");
		Assert.False(GuiGlobals.Instance.IsPaused());
		float daytime = GuiGlobals.Instance.GetDaytimePercent();
		Play("wait 5");
		Assert.True(GuiGlobals.Instance.GetDaytimePercent() > daytime);
	}

	[Fact]
	public void TheCustomerWaveBringsTheCustomersWhoseFaceItStoppedOn()
	{
		OpenShop();
		Player.Unlock(Constants.UnlockId.Unlock_Customer_Wave);
		Play("click " + Front + "Container_Reveal/Popup/OkButton");
		StartSelling();
		long gold = Player.GetGold();
		Play("click " + Bottom + "Grid/Wave", "wait 1");
		Assert.Equal(gold - Player.GetWaveCost(), Player.GetGold());
		Play("click " + Bottom + "PopupWave/BackButton");
		string face = Line(Bottom + "PopupWave/Face/Sprite");
		HashSet<string> before = _Customers();
		Play("wait 15");
		Assert.Contains(_Customers().Except(before), n => face.Contains("[" + _Face(n.Split('#')[0]) + "]"));
		Assert.False(Shows(Bottom + "PopupWave/Face"));
		Assert.False(GuiGlobals.Instance.IsPaused());

		// whenever it is stopped, the wave is of the face on show (faceless townsfolk are skipped)
		PopupWave popup = GameHost.Find(Bottom + "PopupWave").GetComponents<MonoBehaviour>().OfType<PopupWave>().First();
		Player.AddGold(1000);
		for (int i = 0; i < 12; i++)
		{
			string waved = null;
			Play("click " + Bottom + "Grid/Wave", "wait " + (0.1f + i * 0.07f).ToString(System.Globalization.CultureInfo.InvariantCulture));
			popup.SetBackCallback(id => waved = id);
			Play("click " + Bottom + "PopupWave/BackButton");
			face = Line(Bottom + "PopupWave/Face/Sprite");
			Play("wait 2.5");
			Assert.Contains("[" + _Face(waved) + "]", face);
		}
	}

	private static string _Face(string characterId)
	{
		return DataGlobals.Instance.GetCharacterDataById(characterId).face_sprite;
	}

	private static HashSet<string> _Customers()
	{
		HashSet<string> names = new HashSet<string>();
		foreach (Transform t in GameHost.Find("World/Characters").transform)
		{
			// GetComponent would add one to a bird
			if (t.GetComponents<MonoBehaviour>().OfType<CustomerCharacterObject>().Any())
			{
				names.Add(GameHost.PathOf(t.gameObject).Split('/').Last());
			}
		}
		return names;
	}

	[Fact]
	public void ClickingBirdsAndTumbleweedsCountsThemAndGivesGifts()
	{
		OpenShop();
		StartSelling();
		int stored = Player.GetStoredItems().Sum(id => Player.GetStoredItemAmount(id));
		for (int i = 0; i < 60 && Player._birdsClicked + Player._tumbleweedsClicked < 4; i++)
		{
			// the first gift is the first item found, whose tip holds the shop
			Play("wait 1", "click " + Front + "Container_LessSimpleMessage/OkButton");
			foreach (Transform t in GameHost.Find("World/Characters").transform)
			{
				if (t.GetComponents<MonoBehaviour>().OfType<ClickableObject>().Any())
				{
					Play("click " + GameHost.PathOf(t.gameObject));
				}
			}
		}
		Assert.True(Player._birdsClicked + Player._tumbleweedsClicked >= 4);
		Assert.True(Player.GetStoredItems().Sum(id => Player.GetStoredItemAmount(id)) > stored);
	}

	[Fact]
	public void TheBankPaysTheLoanOffAndTheTopPanelFollows()
	{
		OpenShop();
		Play("click " + Bottom + "Grid/Bank", "click " + Bank + "Grid/PayAll");
		Assert.Contains("You don't have enough money", Line(Front + "Container_SimpleMessage/Message"));
		Assert.Equal(1600, Player.GetOwedAmount());

		Play("click " + Front + "Container_SimpleMessage/OkButton", "click " + Bank + "Grid/Pay100");
		Assert.Equal(1500, Player.GetOwedAmount());
		Player.AddGold(2000);
		Play("click " + Bank + "Grid/PayAll");
		Assert.Equal(0, Player.GetOwedAmount());
		Assert.True(Player.IsQuestUnlocked(Constants.UnlockId.Pay_Off_Student_Loan));
		Assert.Contains("No payment due", Line(Top + "Owed/Label"));
		Assert.Contains("Loan owed: [ffcc66]0[-] G", Line(Bank + "Info"));

		Play("click " + Front + "Container_Reveal/Popup/OkButton", "click " + Bank + "Grid/Pay100");
		Assert.Contains("Your loan is paid off!", Line(Front + "Container_SimpleMessage/Message"));
	}

	[Fact]
	public void PaymentDayTakesTheWeeksInstalmentAndAMissedOneEndsTheGame()
	{
		Play("click UI Root/Camera/Container_Menu/Container_Start/Grid/NewGame",
			"click UI Root/Camera/Container_Menu/Container_CreateCharacter/Done", "wait 2");
		Assert.Equal(500, Player.GetGold());

		Player.PassDays(6);
		Assert.Equal(400, Player.GetGold());
		Assert.Equal(1500, Player.GetOwedAmount());
		Player.PassDays(1);
		Assert.Equal(400, Player.GetGold());

		Player.SubtractGold(Player.GetGold());
		Player.PassDays(6);
		Play("wait 5");
		Assert.Contains("GAME OVER", Line(Front + "Container_SimpleMessage/Message"));
		Assert.Equal(1500, Player.GetOwedAmount());
		Play("click " + Front + "Container_SimpleMessage/OkButton", "wait 3");
		Assert.True(Shows("Container_Start/Grid/NewGame"));
	}
}
