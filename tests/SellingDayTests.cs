/*
 * Plays selling days in the first shop and checks the outcomes through the screen listing and
 * PlayerGlobals. The tests cover day-end sales, the bulk bin, farm crops, polishing, the customer
 * wave, clickable birds and tumbleweeds, and loan payments. BuildAndStock needs OpenShop to have
 * left the shop in its setup phase. It builds a shelf and records that shelf's path in _shelf,
 * which the polish test reuses. SellADay runs a whole day and starts the next from the report, so
 * each call advances the calendar by one. Several tests skip play entirely and move time with
 * PassDays.
 */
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
	private const string Actions = Center + "Container_ActionMenu/";
	private const string Wave = Center + "PopupWave";
	private const string Bank = Center + "Container_BankMenu/";
	private const string DayEnd = Front + "Container_DayEnd/";
	/// <summary>
	/// This is the farm's first plot; the second, Crop1, is addressed directly in the wilt test.
	/// </summary>
	private const string Plot = "World/farm00/Plots/Crop0";
	/// <summary>
	/// This holds the path of the shelf built by BuildAndStock, ending in a slash, and stays null
	/// until that method runs.
	/// </summary>
	private string _shelf;

	/// <summary>A wooden shelf built, a sword and a vest from storage put on it.</summary>
	private void BuildAndStock()
	{
		Player.AddItemToStorage("sword00", 2);
		Player.AddItemToStorage("armor00", 1);
		// The new shelf appears at cell (0,0), and the overlap OkButton confirms it there.
		StartBuilding("shelf00");
		Play("click UI Root/Camera/Container_Bottom/ContainerBuildOverlap/OkButton", "wait 1");
		// Shelf(0) finds the first shelf00_ child under Fixtures, because fixture names carry a
		// number.
		_shelf = Fixtures + Shelf(0) + "/";
		// Each slot click opens the item menu. The message and reveal OKs in between close popups
		// that appear along the way in a fresh game.
		Play("click " + _shelf + "Slot0_0", "wait 1",
			"click " + Front + "Container_LessSimpleMessage/OkButton",
			"click " + Items + "sword00", "wait 1",
			"click " + _shelf + "Slot1_0", "wait 1",
			"click " + Items + "armor00", "wait 1",
			"click " + Front + "Container_Reveal/Popup/OkButton");
		// Each slot's text shows the placed item's id in brackets.
		Assert.Contains("[sword00]", Text(_shelf + "Slot0_0"));
		Assert.Contains("[armor00]", Text(_shelf + "Slot1_0"));
	}

	/// <summary>Sells until the clock ends the day, then starts the next one from the report.</summary>
	private void SellADay()
	{
		StartSelling();
		// Sixty-four seconds of play must carry the clock to the day-end report.
		Play("wait 64");
		Assert.True(Shows(DayEnd + "RestartButton"));
		Play("click " + DayEnd + "RestartButton", "wait 2");
	}

	[Fact]
	public void ASellingDaySellsTheShelvesEndsWithTheReportAndStartsTheNextDay()
	{
		OpenShop();
		BuildAndStock();
		// On the first day the top panel shows the 100 instalment due.
		Assert.Contains("Payment due: [ffcc33]100[-] G", Text(Top + "Owed/Label"));
		Assert.Contains("Mon 1 January, Year 1", Text(Top + "Date/Label"));
		long gold = Player.GetGold();

		StartSelling();
		Assert.Contains("Open for business!", Text(Top + "Phase/Label"));
		Play("wait 64");

		string report = Text(DayEnd + "Panel_DayEndScrollview/Text");
		Assert.Contains("Bronze Sword[-] sold for", report);
		Assert.Contains("Your next payment of [ffcc33]100[-]G is due", report);
		Assert.True(Player.GetGold() > gold);
		// The gold label formats with thousands separators ({0:n0}).
		Assert.Contains(string.Format("{0:n0} G", Player.GetGold()), Text(Top + "Gold/Label"));
		// The day counter stays at 1 until the report's button starts the next day.
		Assert.Equal(1, Player.GetGameTime().Day);
		Assert.Contains("Next Day", Text(DayEnd + "RestartButton/Label"));

		Play("click " + DayEnd + "RestartButton", "wait 2");
		Assert.False(Shows(DayEnd));
		Assert.Contains("Tue 2 January, Year 1", Text(Top + "Date/Label"));
		// The next day opens in the setup phase, with StartSelling offered again.
		Assert.Contains("Setup: build and stock your shop", Text(Top + "Phase/Label"));
		Assert.True(Shows(Bottom + "StartSelling"));
		Assert.Empty(Engine.Errors);
	}

	/// <summary>Customers take from the open bulk bin at its share of the price.</summary>
	[Fact]
	public void CustomersBuyFromTheOpenBulkBin()
	{
		OpenShop(Constants.UnlockId.Unlock_Bulk_Bin);
		BuildAndStock();
		Player.AddItemToStorage("potion00", 5);
		// Five potions go into the bin from the five just stored.
		Assert.True(Player.AddBinItems("potion00", 5));
		StartSelling();
		Play("wait 64");
		Assert.True(Player.GetBulkBinItemQuantity("potion00") < 5, "nobody bought from the bin");
		// The bin sells at half the item's cost, rounded by Mathf.RoundToInt, which rounds halves
		// to even: a cost of 30 gives 15, and 25 gives 12.
		int price = Mathf.RoundToInt(DataGlobals.Instance.GetEquipmentById("potion00").GetCost() * 0.5f);
		Assert.Contains(string.Format("{0}[-] sold for [86ACBF]{1:n0}[-]", DataGlobals.Instance.GetEquipmentById("potion00").name, price), Text(DayEnd + "Panel_DayEndScrollview/Text"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ACropPlantedAndWateredGrowsOverTwoDaysAndIsHarvestedIntoStorage()
	{
		OpenShop();
		Assert.True(Shows("World/farm00/Closed"));
		Player.AddItemToStorage("seed00", 2);
		// The farm's Closed marker goes away as soon as a seed is in storage.
		Assert.False(Shows("World/farm00/Closed"));

		// The first plot click opens the seed menu; after a seed is picked, a second plot click
		// plants it.
		Play("click " + Plot, "wait 1");
		Assert.Contains("Pick a seed to plant", Text(Center + "Container_SelectItemMenu/Title"));
		Play("click " + Items + "seed00", "wait 1", "click " + Plot);
		Assert.Contains("[seed00]", Text(Plot + "/Sprite"));
		Assert.True(Shows(Plot + "/Water"));
		// Planting uses one of the two seeds.
		Assert.Equal(1, Player.GetStoredItemAmount("seed00"));

		SellADay();
		// A day's passing dries the plot, and clicking it waters the crop for its second day.
		Assert.False(Shows(Plot + "/Water"));
		Play("click " + Plot);
		SellADay();

		Assert.Contains("[turnip00]", Text(Plot + "/Sprite"));
		Play("click " + Plot, "wait 1");
		Assert.Contains("You harvested [66ffff]Turnip[-]", Text(Front + "Container_Reveal/Auto/Message"));
		// A harvest yields at least two turnips into storage and empties the plot.
		Assert.True(Player.GetStoredItemAmount("turnip00") >= 2);
		Assert.False(Shows(Plot + "/Sprite"));

		// a crop harvested while still watered leaves the plot dry for the next seed
		Play("wait 2", "click " + Plot, "wait 1", "click " + Items + "seed00", "wait 1", "click " + Plot);
		// PassDays skips the growing days without play. The plot is still watered at harvest, and
		// harvesting clears the marker.
		Player.PassDays(2);
		Assert.True(Shows(Plot + "/Water"));
		Play("click " + Plot, "wait 1");
		Assert.False(Shows(Plot + "/Water"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CropsWiltUnwateredUnlessHardyAndAPlotHoldsOneSeed()
	{
		// a first seed found away from any shop, even after other items, opens the farm as well
		Play("click " + StartMenu + "NewGame");
		Player.AddItemToStorage("herb00", 1);
		Player.AddItemToStorage("seed01", 1);
		Assert.True(Player.HasSeenTutorial("obtained_first_seed"));
		OpenShop();
		Assert.False(Shows("World/farm00/Closed"));

		// PlantSeed takes a seed id and a plot index; a second seed into an occupied plot is
		// refused.
		Assert.True(GuiGlobals.Instance.PlantSeed("seed00", 0));
		Assert.False(GuiGlobals.Instance.PlantSeed("seed00", 0));
		Assert.True(GuiGlobals.Instance.PlantSeed("seed01", 1));
		for (int i = 0; i < 4; i++)
		{
			Player.PassDays(1);
		}
		// After four dry days the seed in plot 0 has become a small weed, while the one in plot 1
		// is unchanged.
		Assert.Contains("[weed_small]", Text(Plot + "/Sprite"));
		Assert.Contains("[seed01]", Text("World/farm00/Plots/Crop1/Sprite"));
		// The weed still counts as a crop until it is cleared.
		Assert.Equal(2, GuiGlobals.Instance.GetCurrentWorldCrops().Count);

		// Clicking the weed clears the plot and leaves one crop.
		Play("click " + Plot);
		Assert.False(Shows(Plot + "/Sprite"));
		Assert.Single(GuiGlobals.Instance.GetCurrentWorldCrops());
	}

	[Fact]
	public void PolishUnlocksAtTheFifthSaleAndStoppingItKeepsTheShopSelling()
	{
		OpenShop();
		BuildAndStock();
		// Each sale is recorded directly; the unlock stays off through the fourth sale and must be
		// on after the fifth.
		for (int i = 0; i < 5; i++)
		{
			Assert.False(Player.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag));
			Player.AddItemSold("sword00", Constants.HeroClass.Warrior);
		}
		Assert.True(Player.IsQuestUnlocked(Constants.UnlockId.Unlock_Polish_Rag));

		StartSelling();
		long gold = Player.GetGold();
		// The slot is clicked twice, and each click charges the polish cost.
		Play("click World/SelfGraphic", "click " + Actions + "PolishButton", "click " + _shelf + "Slot0_0", "click " + _shelf + "Slot0_0");
		Assert.True(GuiGlobals.Instance.IsPolishMode());
		// For example, a polish cost of 5 would take 10 gold.
		Assert.Equal(gold - 2 * Player.GetPolishCost(), Player.GetGold());
		Assert.True(Shows(_shelf + "Slot0_0/Shine"));
		// the cost rises from where the item stands on screen
		Vector3 item = Camera.main.WorldToScreenPoint(GameHost.Find(_shelf + "Slot0_0").transform.position);
		Vector3 cost = GuiGlobals.Instance.GetExtraCamera().WorldToScreenPoint(GameHost.Find("UI 2D Root/Text").transform.position);
		// The shelf slot and the floating cost text are compared in screen pixels. They must share
		// x, and the text may sit at most 5 pixels above the slot.
		Assert.Equal(item.x, cost.x);
		Assert.InRange(cost.y - item.y, 0f, 5f);

		Play("click World/SelfGraphic");
		Assert.Contains("Stop polishing", Text(Actions + "PolishButton/Label"));
		Play("click " + Actions + "PolishButton",
			"click " + Top + "Settings", "click UI Root/Camera/Container_Top/SettingsWindow/BackButton");
		// After polishing stops and the settings window opens and closes, the game must not be
		// left paused.
		Assert.False(GuiGlobals.Instance.IsPaused());
		float daytime = GuiGlobals.Instance.GetDaytimePercent();
		Play("wait 5");
		// The day clock must keep moving afterwards.
		Assert.True(GuiGlobals.Instance.GetDaytimePercent() > daytime);
	}

	[Fact]
	public void TheCustomerWaveBringsTheCustomersWhoseFaceItStoppedOn()
	{
		OpenShop();
		Unlock(Constants.UnlockId.Unlock_Customer_Wave);
		StartSelling();
		long gold = Player.GetGold();
		// The wave charges its cost, and the wait lets its faces turn before Back stops them.
		Play("click World/SelfGraphic", "click " + Actions + "WaveButton", "wait 1.5");
		Assert.Equal(gold - Player.GetWaveCost(), Player.GetGold());
		Play("click " + Wave + "/BackButton");
		string face = Text(Wave + "/Face/Sprite");
		// Customers are recorded before the wave, so only new arrivals are checked.
		HashSet<string> before = _Customers();
		Play("wait 15");
		// Names are cut at '#' to get the character id, and at least one newcomer must wear the
		// face the wave stopped on.
		Assert.Contains(_Customers().Except(before), n => face.Contains("[" + _Face(n.Split('#')[0]) + "]"));
		Assert.False(Shows(Wave + "/Face"));
		Assert.False(GuiGlobals.Instance.IsPaused());

		// whenever it is stopped, the wave is of the face on show (faceless townsfolk are skipped);
		// opened directly, as the action menu's wave waits out its cooldown
		PopupWave popup = GameHost.Find(Wave).GetComponents<MonoBehaviour>().OfType<PopupWave>().First();
		// The twelve waits run from 0.10 s upward in steps of 0.07 s, reaching 0.87 s, so each
		// stop lands at a different moment. The invariant culture keeps the decimal point a dot in
		// the typed command.
		for (int i = 0; i < 12; i++)
		{
			string waved = null;
			popup.Open();
			Play("wait " + (0.1f + i * 0.07f).ToString(System.Globalization.CultureInfo.InvariantCulture));
			// The callback records the character id the wave was of; after 2.5 s, that character's
			// face must be the one shown when Back was clicked.
			popup.SetBackCallback(id => waved = id);
			Play("click " + Wave + "/BackButton");
			face = Text(Wave + "/Face/Sprite");
			Play("wait 2.5");
			Assert.Contains("[" + _Face(waved) + "]", face);
		}
	}

	private static string _Face(string characterId)
	{
		// This returns the face sprite name of the given character's data.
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
				// The set keys on the last path segment, the object's name.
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
		// The total count of stored items is taken before the clicks, so the gifts can be detected
		// afterwards.
		int stored = Player.GetStoredItems().Sum(id => Player.GetStoredItemAmount(id));
		// The loop runs at most 60 one-second rounds and stops once birds and tumbleweeds together
		// reach four clicks.
		for (int i = 0; i < 60 && Player._birdsClicked + Player._tumbleweedsClicked < 4; i++)
		{
			// the first gift is the first item found, whose tip holds the shop
			Play("wait 1", "click " + Front + "Container_LessSimpleMessage/OkButton");
			foreach (Transform t in GameHost.Find("World/Characters").transform)
			{
				if (t.GetComponents<MonoBehaviour>().OfType<ClickableObject>().Any())
				{
					// Every child carrying a ClickableObject is clicked in each round.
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
		Play("click " + Bottom + "Bank", "click " + Bank + "Grid/PayAll");
		Assert.Contains("You don't have enough money", Text(Front + "Container_SimpleMessage/Message"));
		// PayAll fails on the starting gold and leaves the full 1600 owed.
		Assert.Equal(1600, Player.GetOwedAmount());

		Play("click " + Front + "Container_SimpleMessage/OkButton", "click " + Bank + "Grid/Pay100");
		// Pay100 takes the debt from 1600 to 1500.
		Assert.Equal(1500, Player.GetOwedAmount());
		Player.AddGold(2000);
		Play("click " + Bank + "Grid/PayAll");
		// With 2000 added, PayAll clears the loan and completes its quest.
		Assert.Equal(0, Player.GetOwedAmount());
		Assert.True(Player.IsQuestUnlocked(Constants.UnlockId.Pay_Off_Student_Loan));
		Assert.Contains("No payment due", Text(Top + "Owed/Label"));
		Assert.Contains("Loan owed: [ffcc66]0[-] G", Text(Bank + "Info"));

		Play("click " + Front + "Container_Reveal/Popup/OkButton", "click " + Bank + "Grid/Pay100");
		// Paying again after the loan is cleared only shows a message.
		Assert.Contains("Your loan is paid off!", Text(Front + "Container_SimpleMessage/Message"));
	}

	[Fact]
	public void PaymentDayTakesTheWeeksInstalmentAndAMissedOneEndsTheGame()
	{
		NewGame();
		Assert.Equal(500, Player.GetGold());

		Player.PassDays(6);
		// Six days reach the first payment: gold goes from 500 to 400, and the debt from 1600 to
		// 1500.
		Assert.Equal(400, Player.GetGold());
		Assert.Equal(1500, Player.GetOwedAmount());
		Player.PassDays(1);
		// The following day charges nothing.
		Assert.Equal(400, Player.GetGold());

		// With no gold, the next payment six days on is missed and ends the game, leaving the debt
		// unchanged.
		Player.SubtractGold(Player.GetGold());
		Player.PassDays(6);
		Play("wait 5");
		Assert.Contains("GAME OVER", Text(Front + "Container_SimpleMessage/Message"));
		Assert.Equal(1500, Player.GetOwedAmount());
		Play("click " + Front + "Container_SimpleMessage/OkButton", "wait 3");
		// Confirming the game over returns to the start menu.
		Assert.True(Shows("Container_Start/Grid/NewGame"));
	}

	[Fact]
	public void TheTopPanelFollowsTheDayOnAnEventDay()
	{
		NewGame();
		// day 7 is payment day, a calendar event
		Player.PassDays(6);
		// A tenth of a second of play lets the top panel refresh after PassDays.
		Play("wait 0.1");
		Assert.Contains("Sun 7 January", Text(Top + "Date/Label"));
		// Once day 7's payment is taken, nothing is due; day 8 shows the next 100.
		Assert.Contains("No payment due", Text(Top + "Owed/Label"));
		Player.PassDays(1);
		Play("wait 0.1");
		Assert.Contains("Mon 8 January", Text(Top + "Date/Label"));
		Assert.Contains("Payment due: [ffcc33]100[-] G", Text(Top + "Owed/Label"));
	}

	/// <summary>The first starred customer's hint holds the clock; its Close button lets the day run on.</summary>
	[Fact]
	public void TheStarredCustomerHintHoldsTheClockUntilClosed()
	{
		const string hint = Front + "Container_MessageOverlay/";
		OpenShop();
		// StartSelling is clicked directly rather than through the helper, which would mark the
		// starred-customer hint as seen.
		Play("click " + Bottom + "StartSelling", "wait 1");
		Dismiss();
		// The helper waits up to 60 s for the hint to pause the game.
		Assert.True(WaitFor(() => GuiGlobals.Instance.IsPaused(), 60));
		Assert.True(Shows(hint + "Message: \"Customers with stars"));
		// While the hint is open, a full day's worth of play does not end the day.
		Play("wait 64");
		Assert.False(Shows("Container_DayEnd"));

		// Closing the hint lets the clock run on to the day-end report.
		Play("click " + hint + "BackButton", "wait 64");
		Assert.False(Shows(hint));
		Assert.True(Shows("Container_DayEnd/RestartButton"));
	}
}
