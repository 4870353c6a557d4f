/*
 * Drives the shop side of the game through scripted input and checks the outcome on screen, in the
 * player's state and on the shop grid. Each fact starts from NewGame or OpenShop, feeds clicks,
 * drags, typing and waits to Play as script lines, then reads widgets back through Shows and Text
 * and asserts gold, storage counts and grid occupants. Cell converts a grid cell to a screen point
 * so DragTo can land a fixture on a chosen cell, and Occupant reads a cell back by the name of
 * what fills it. Most facts end by asserting Engine.Errors is empty, so any error logged along the
 * way fails them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 5 to 7: the world map and its towns, building the shop, stocking the shelves.
/// </summary>
public class ShopTests : GameTest
{
	/// <summary>
	/// Widget path prefixes; each ends in a slash so a child name can be appended directly, and
	/// Prepare builds on the inherited Town prefix.
	/// </summary>
	private const string Prepare = Town + "Panel_Prepare/";
	private const string Overlap = "UI Root/Camera/Container_Bottom/ContainerBuildOverlap/";
	private const string Furnish = Center + "Container_FurnishMenu/";
	private const string RightClick = "UI Root/Overlay_Panel/Container_RightClick/";

	/// <summary>Screen point of a grid cell of the 6-wide shop (the 2D camera sits at the origin).</summary>
	private static string Cell(int col, int row)
	{
		// Each cell is 20 pixels square, with column 3 at x 960 and row 0 at y 496, so Cell(2, 3)
		// gives "940 556" and Cell(0, 0) gives "900 496".
		return string.Format("{0} {1}", 960 + (col - 3) * 20, 496 + row * 20);
	}

	/// <summary>
	/// Puts the mouse on cell (0, 0) first and then drags the named fixture so it ends on the given
	/// cell, whichever cell the fixture stood on before.
	/// </summary>
	private void DragTo(string fixture, int col, int row)
	{
		Play("mouse " + Cell(0, 0), "drag " + Fixtures + fixture + " " + Cell(col, row));
	}

	/// <summary>
	/// Returns null for an empty cell, otherwise the name of the item filling it, which the facts
	/// compare with the fixture's object name.
	/// </summary>
	private string Occupant(int col, int row)
	{
		GridObject cell = GuiGlobals.Instance.GetGridObject(col, row);
		return cell.IsEmpty() ? null : cell.GetItemData().name;
	}

	[Fact]
	public void BuyingMapleTownsShopFrontPaysForItNamesItAndOpensTheShop()
	{
		NewGame();
		// A new game marks the starting town as new and the desert as locked, and hovering the
		// locked place shows what unlocks it.
		Assert.True(Shows(Map + "Panel_Mapscroll/WorldMap/world00/New: \"New!\""));
		Assert.True(Shows(Map + "Panel_Mapscroll/WorldMap/desert00/Locked: \"Locked\""));
		Play("hover " + Map + "Panel_Mapscroll/WorldMap/desert00 on");
		Assert.True(Shows("desert00/Info/Desc: \"Clear Mossy Hollow, then buy a storefront here.\""));
		// a locked place cannot be entered
		Play("click " + Map + "Panel_Mapscroll/WorldMap/desert00");
		// The town panel not appearing shows the click on the locked place was ignored.
		Assert.False(Shows(Town));

		Play("click " + Map + "Panel_Mapscroll/WorldMap/world00", "wait 1");
		Assert.True(Shows(Town + "Purchase/Cost: \"300\""));
		Play("click " + Town + "Purchase", "wait 1");
		// Paying the 300 shown as the cost leaves 200, so a new game starts with 500 gold.
		Assert.Equal(200, Player.GetGold());
		Dismiss();
		Play("type " + Front + "Container_SimpleInputMessage/Name/Label Bobs Bits",
			"click " + Front + "Container_SimpleInputMessage/OkButton", "wait 2");
		Dismiss();

		// the first shop's reward is paid when its popup shows
		Assert.Equal(400, Player.GetGold());
		// The text typed into the input popup becomes the world's name.
		Assert.Equal("Bobs Bits", Player.GetWorldName());
		Assert.True(Shows(Bottom + "Build/Label"));
		// Only the first ten characters are compared, since the name continues past register00;
		// the new shop comes with a register in cell (0, 2).
		Assert.Equal("register00", Occupant(0, 2).Substring(0, 10));

		LeaveShop();
		Play("click " + Map + "Panel_Mapscroll/WorldMap/world00", "wait 1");
		// Once owned, the town offers the shop by its name in place of the Purchase button.
		Assert.True(Shows(Town + "YourShop/Label: \"Bobs Bits\""));
		Assert.False(Shows(Town + "Purchase"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ADungeonTownListsItsDungeonsAndASmallerBagSendsBackWhatTheBeltNoLongerHolds()
	{
		// Merchant_Selling is unlocked up front, and AddBag gives the player a second bag to
		// switch to.
		NewGame(Constants.UnlockId.Merchant_Selling);
		Player.AddItemToStorage("potion00", 5);
		Player.AddBag("ShapeBag");
		Dismiss();
		Play("click " + Map + "Panel_Mapscroll/WorldMap/forest00", "wait 1");
		Dismiss();
		Assert.True(Shows(Town + "DungeonButtons/dungeon00/Label: \"Mossy Hollow\""));
		Assert.True(Shows(Town + "YourBag/Label: \"Satchel\""));

		Play("click " + Town + "YourBag", "click " + Town + "Panel_Bag/Panel/Grid/ShapeBag", "click " + Town + "Panel_Bag/BackButton");
		Assert.True(Shows(Town + "YourBag/Label: \"Odd Pouch\""));
		// The belt size is read only after the switch, because it follows the bag in use.
		int belt = Player.GetBeltSize();

		// the bigger bag's belt is filled on the prepare screen
		Play("click " + Town + "DungeonButtons/dungeon00");
		for (int i = 0; i < belt; i++) {
			// Each pass opens the item picker and takes one potion from storage into the next belt
			// slot.
			Play("click " + Prepare + "AddButton", "click " + Items + "potion00");
		}
		Assert.True(Shows(Prepare + "Belt/BeltItem" + (belt - 1) + "/Label: \"Healing Draught\""));
		// With 5 potions stored, a belt of n slots leaves 5 - n in storage.
		Assert.Equal(5 - belt, Player.GetStoredItemQuantity("potion00"));

		// a smaller bag sends what no longer fits back to storage
		Play("click " + Prepare + "BackButton", "click " + Town + "YourBag", "click " + Town + "Panel_Bag/Panel/Grid/DefaultBag");
		// After switching back to the default bag the belt holds exactly its new size, and storage
		// regains the rest, so the potion total stays 5.
		Assert.Equal(Player.GetBeltSize(), Player.GetItemsBrought().Count);
		Assert.Equal(5 - Player.GetBeltSize(), Player.GetStoredItemQuantity("potion00"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AShelfIsBoughtDraggedPlacedMovedStoredRebuiltAndSold()
	{
		OpenShop();
		StartBuilding("shelf00");
		// The shelf is charged as soon as building starts, before OK places it.
		Assert.Equal(300, Player.GetGold());
		string shelf = Shelf(0);
		DragTo(shelf, 2, 3);
		Play("click " + Overlap + "OkButton");
		// The shelf is two cells wide: placed at (2, 3) it fills (2, 3) and (3, 3), and the cell
		// it started on is left empty.
		Assert.Equal(shelf, Occupant(2, 3));
		Assert.Equal(shelf, Occupant(3, 3));
		Assert.Null(Occupant(0, 0));

		Play("rightclick " + Fixtures + shelf);
		Assert.True(Shows(RightClick + "Title: \"Wooden Shelf Lv. 1 (empty)\\nSells for 50G\""));
		// one cell over, onto half of its own footprint
		Play("click " + RightClick + "MoveButton");
		DragTo(shelf, 3, 3);
		Play("click " + Overlap + "OkButton");
		// The move succeeds although the target overlaps the cell the shelf already holds, and the
		// cell it left is freed.
		Assert.Null(Occupant(2, 3));
		Assert.Equal(shelf, Occupant(3, 3));
		Assert.Equal(shelf, Occupant(4, 3));
		Play("rightclick " + Fixtures + shelf, "click " + RightClick + "MoveButton");
		DragTo(shelf, 3, 5);
		Play("click " + Overlap + "OkButton");
		Assert.Null(Occupant(3, 3));
		Assert.Equal(shelf, Occupant(4, 5));

		Play("rightclick " + Fixtures + shelf, "click " + RightClick + "StoreButton");
		Assert.Null(Occupant(4, 5));
		// Storing takes the shelf off the grid and keeps one entry for it in storage.
		Assert.Single(Player.GetShelvesInStorage());

		// rebuilt from storage for free, then sold for half its price
		Play("click " + Bottom + "Build", "click " + Center + "Container_BuildMenu/Panel_BuildScrollview/Grid/shelf00_stored2");
		Play("click " + Overlap + "OkButton");
		Assert.Empty(Player.GetShelvesInStorage());
		// Rebuilding from storage costs nothing, so gold stays at 300; selling then adds the 50
		// the right-click title promised, giving 350.
		Assert.Equal(300, Player.GetGold());
		Play("rightclick " + Fixtures + Shelf(0), "click " + RightClick + "SellButton");
		Assert.Equal(350, Player.GetGold());
		Assert.Null(Occupant(0, 0));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AFixtureOnAnOccupiedSpotIsRefusedAndMovingItAwayLeavesItsNeighbourWhole()
	{
		OpenShop();
		StartBuilding("shelf00");
		string first = Shelf(0);
		// Confirming without a drag places the new shelf where it starts, filling (0, 0) and (1,
		// 0).
		Play("click " + Overlap + "OkButton");
		Assert.Equal(first, Occupant(0, 0));

		StartBuilding("shelf00");
		string second = Shelf(1);
		Play("click " + Overlap + "OkButton");
		// The second shelf also starts on (0, 0), so confirming it there is refused with a
		// message.
		Assert.True(Shows("Container_SimpleMessage/Message: \"Something is in the way!"));
		Dismiss();
		DragTo(second, 2, 4);
		Play("click " + Overlap + "OkButton");
		Assert.Equal(second, Occupant(2, 4));
		// After the second shelf is moved to (2, 4) both cells of the first are still held by it.
		Assert.Equal(first, Occupant(0, 0));
		Assert.Equal(first, Occupant(1, 0));

		// a cancelled one on the same spot does not free it either, and is refunded
		StartBuilding("shelf00");
		Play("click " + Overlap + "BackButton");
		Assert.Equal(first, Occupant(0, 0));
		// Two shelves at 100 each out of 400 leave 200, so the cancelled third was charged and
		// then refunded in full.
		Assert.Equal(200, Player.GetGold());

		// a shelf holding an item is neither stored nor sold
		Player.AddItemToStorage("sword00", 1);
		Dismiss();
		// Clicking the empty slot opens the item picker, and picking the sword moves it from
		// storage onto the shelf.
		Play("click " + Fixtures + first + "/Slot0_0", "click " + Items + "sword00");
		Play("rightclick " + Fixtures + first, "click " + RightClick + "SellButton");
		Assert.True(Shows("Container_SimpleMessage/Message: \"Fixture should be empty\""));
		Assert.Equal(first, Occupant(0, 0));
		// Neither the fixture nor gold changed, so the refused sale paid nothing.
		Assert.Equal(200, Player.GetGold());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AShelfIsUpgradedUntilFullAndTheShopExpandsAtTheDaysEnd()
	{
		OpenShop(Constants.UnlockId.Sell_10_Items);
		// With 400 from OpenShop plus 1000, the shelf at 100 and upgrades at 100 and 200 leave
		// exactly 1000.
		Player.AddGold(1000);
		Player.AddItemToStorage("sword00", 1);
		Dismiss();
		StartBuilding("shelf00");
		string shelf = Shelf(0);
		// The sword goes on the shelf so the day-end expansion can be seen to keep it.
		Play("click " + Overlap + "OkButton", "click " + Fixtures + shelf + "/Slot0_0", "click " + Items + "sword00");
		Dismiss();

		Play("click " + Fixtures + shelf + "/Slot0_0", "click " + Furnish + "UpgradeButton");
		Assert.True(Shows(Center + "Container_Upgrade/UpgradeButton/Label: \"Upgrade (100 G)\""));
		Play("click " + Center + "Container_Upgrade/UpgradeButton");
		Assert.True(Shows(Center + "Container_Upgrade/UpgradeButton/Label: \"Upgrade (200 G)\""));
		Play("click " + Center + "Container_Upgrade/UpgradeButton");
		Assert.Contains("Fully upgraded", Text(Center + "Container_Upgrade/Info"));
		// After two upgrades the shelf is at level 3 and the Upgrade button is gone, so level 3 is
		// the top.
		Assert.False(Shows(Center + "Container_Upgrade/UpgradeButton"));
		Assert.Equal(3, GameHost.Find(Fixtures + shelf).GetComponent<ShelfObject>().GetLevel());
		Assert.Equal(1000, Player.GetGold());
		Play("click " + Center + "Container_Upgrade/BackButton");

		// the clock's end of the day (job 8) brings the report with its Expand button
		GuiGlobals.Instance.ShowDayEndMenu();
		Play("wait 1", "click " + Front + "Container_DayEnd/ExpandButton");
		Assert.Contains("expand your shop for [B7FFC1]500 Gold", Text(Front + "Container_SimpleOptionMessage/Message"));
		int day = Player.GetGameTime().Day;
		// Confirming pays the 500 shown, leaving 500, moves the clock to the next day and returns
		// to the world map.
		Play("click " + Front + "Container_SimpleOptionMessage/OkButton", "wait 3");
		Assert.Equal(500, Player.GetGold());
		Assert.Equal(day + 1, Player.GetGameTime().Day);
		Assert.True(Shows(Map + "Panel_Mapscroll/WorldMap/world00"));

		Dismiss();
		Play("click " + Map + "Panel_Mapscroll/WorldMap/world00", "wait 1", "click " + Town + "YourShop", "wait 2");
		// The expanded shop is 8 cells wide, up from the 6 that Cell assumes.
		Assert.Equal(8, GuiGlobals.Instance.ReturnShopWidthGridSize());
		// the shelf is rebuilt where it stood, at its level, with its item
		Assert.Equal(Shelf(0), Occupant(0, 0));
		Assert.Equal(3, GameHost.Find(Fixtures + Shelf(0)).GetComponent<ShelfObject>().GetLevel());
		Assert.True(Shows(Fixtures + Shelf(0) + "/Slot0_0: [sword00]"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void DecorationsBoughtFromTheMerchantDressTheShopAndScoreItsStyle()
	{
		OpenShop(Constants.UnlockId.Merchant_Selling, Constants.UnlockId.Decorate_Shops);
		Player.AddGold(1000);
		Play("click " + Bottom + "Merchant", "click " + Center + "Container_MerchantMenu/Panel_MerchantScrollview/Grid/roof01",
			"click " + Center + "Container_MerchantMenu/Panel_MerchantScrollview/Grid/mat00");
		// 400 from OpenShop plus 1000 falls to 1140, so the roof and the mat cost 260 together.
		Assert.Equal(1140, Player.GetGold());
		// each is sold once
		Assert.False(Shows("Container_MerchantMenu/Panel_MerchantScrollview/Grid/roof01"));
		Play("click " + Center + "Container_MerchantMenu/BackButton");

		string decor = Center + "Container_DecorateMenu/";
		// The list entries share the name New Game Object, so each click takes the first; the
		// first pass uses the menu's opening table and the second switches to Front_Mat first.
		Play("click " + Bottom + "Decorate", "click " + decor + "Panel_DecorateScrollview/Grid/New Game Object");
		Play("click " + Bottom + "Decorate", "click " + decor + "Table/Front_Mat", "click " + decor + "Panel_DecorateScrollview/Grid/New Game Object");
		Assert.True(Shows("World/New Game Object/Shopfront/WallBase/TileTop: [roof01]"));
		Assert.True(Shows("World/New Game Object/Decoration/Front Mat: [mat00]"));

		WorldDataStyle style = GuiGlobals.Instance.GetCurrentStyle();
		Assert.Equal("roof01", style.Roof);
		Assert.Equal("mat00", style.Front_Mat);
		// The two pieces together give 2 points of Defense and 1 of Charm.
		Assert.Equal(2, Player.GetDecorationScore(Constants.DecorationStyle.Defense));
		Assert.Equal(1, Player.GetDecorationScore(Constants.DecorationStyle.Charm));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ChosenDoorsComeBackWhenTheShopAndTheTitleAreLoadedAgain()
	{
		OpenShop(Constants.UnlockId.Merchant_Selling, Constants.UnlockId.Decorate_Shops);
		Play("click " + Bottom + "Merchant", "click " + Center + "Container_MerchantMenu/Panel_MerchantScrollview/Grid/door00",
			"click " + Center + "Container_MerchantMenu/BackButton");
		string decor = Center + "Container_DecorateMenu/";
		// Picking the door entry under the Doors table fits both the left and the right door with
		// it.
		Play("click " + Bottom + "Decorate", "click " + decor + "Table/Doors", "click " + decor + "Panel_DecorateScrollview/Grid/New Game Object");
		LeaveShop();
		// Leaving and entering again rebuilds the shopfront from the stored style, so the doors
		// must come back from there.
		Play("click " + Map + "Panel_Mapscroll/WorldMap/world00", "click " + Town + "YourShop", "wait 2");
		Assert.True(Shows("World/New Game Object/Decoration/LeftDoor: [door00]"));
		Assert.True(Shows("World/New Game Object/Decoration/RightDoor: [door00]"));

		LeaveShop();
		// After a restart the title screen draws a shopfront of its own, which shows the same
		// doors.
		Restart();
		Assert.True(Shows("Title Shopfront/Decoration/LeftDoor: [door00]"));
		Assert.True(Shows("Title Shopfront/Decoration/RightDoor: [door00]"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void StoredItemsGoOnShelvesArePricedReplacedAndTakenBack()
	{
		OpenShop();
		Player.AddItemToStorage("sword00", 2);
		Player.AddItemToStorage("bow00", 1);
		Dismiss();
		StartBuilding("shelf00");
		string slot = Fixtures + Shelf(0) + "/Slot0_0";
		Play("click " + Overlap + "OkButton", "click " + slot);
		// Clicking the empty slot lists stored items with their counts, here both swords.
		Assert.True(Shows(Items + "sword00/Qty: \"x2\""));
		Play("click " + Items + "sword00");
		Dismiss();
		Assert.True(Shows(slot + ": [sword00]"));
		// One of the two swords went onto the shelf and one remains stored.
		Assert.Equal(1, Player.GetStoredItemQuantity("sword00"));

		Play("click " + slot, "click " + Furnish + "AdjustButton");
		Dismiss();
		// Two raises from the default percentage bring the shown price to 66.
		Play("click " + Furnish + "PopupAdjust/RaiseButton", "click " + Furnish + "PopupAdjust/RaiseButton", "click " + Furnish + "PopupAdjust/OkButton");
		ShelfItemObject item = GameHost.Find(slot).GetComponent<ShelfItemObject>();
		Assert.Equal(66, item.GetCurrentPrice());
		// never below the lowest share the shop allows
		Play("click " + Furnish + "AdjustButton");
		// Twelve lowers go past the floor, and the percentage is compared with the minimum to
		// three decimal places.
		for (int i = 0; i < 12; i++) {
			Play("click " + Furnish + "PopupAdjust/LowerButton");
		}
		Play("click " + Furnish + "PopupAdjust/OkButton");
		Assert.Equal(Player.GetMinPercentSellRate(), item.GetPercent(), 3);

		// replacing sends the sword back; removing sends the bow back
		Play("click " + Furnish + "Item", "click " + Items + "bow00");
		Assert.True(Shows(slot + ": [bow00]"));
		Assert.Equal(2, Player.GetStoredItemQuantity("sword00"));
		Assert.Equal(0, Player.GetStoredItemQuantity("bow00"));
		Play("click " + slot, "click " + Furnish + "RemoveButton");
		// A removed item leaves the slot showing its empty slot graphic, and nothing is on display
		// anymore.
		Assert.True(Shows(slot + ": [slot00]"));
		Assert.Equal(1, Player.GetStoredItemQuantity("bow00"));
		Assert.Equal(0, Player.GetDisplayItemQuantity());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheBulkBinIsFilledFromStoragePricedAndEmptied()
	{
		OpenShop(Constants.UnlockId.Unlock_Bulk_Bin);
		Player.AddItemToStorage("potion00", 3);
		Dismiss();
		string inventory = Center + "Container_BulkBinInventory/";
		Play("click World/New Game Object/BulkBin");
		// With nothing in the bin the Empty button is disabled.
		Assert.True(Shows("Container_BulkBinMenu/EmptyButton: (button disabled)"));
		Play("click UI Root/Overlay_Panel/Container_BulkBinMenu/FillButton");
		// a stored entry asks how many go into the bin; a bin entry how many go back (at most all)
		Play("click " + inventory + "Panel_StorageScrollview/Grid/potion00", "type " + inventory + "SimpleInputWindow/Label 2",
			"click " + inventory + "SimpleInputWindow/BackButton");
		// Putting 2 of the 3 stored potions into the bin leaves 1 in storage.
		Assert.True(Shows(inventory + "Panel_BinScrollview/Grid/potion00/Qty: \"x2\""));
		Assert.Equal(1, Player.GetStoredItemQuantity("potion00"));
		Play("click " + inventory + "Panel_BinScrollview/Grid/potion00");
		// Opening a bin entry offers its whole quantity, here 2.
		Assert.Equal("\"2\"", Text(inventory + "SimpleWindow/Label"));
		Play("type " + inventory + "SimpleWindow/Label 5", "click " + inventory + "SimpleWindow/BackButton");
		// Asking for 5 back returns only the 2 the bin held, so the bin empties and storage is
		// back to 3.
		Assert.True(Player.IsBulkBinEmpty());
		Assert.Equal(3, Player.GetStoredItemQuantity("potion00"));
		Play("click " + inventory + "Panel_StorageScrollview/Grid/potion00", "click " + inventory + "SimpleInputWindow/BackButton");
		// Confirming without typing puts a single potion into the bin.
		Assert.Equal(1, Player.GetBulkBinItemQuantity("potion00"));
		// no more than storage holds
		Assert.False(Player.AddBinItems("potion00", 3));

		Play("click " + inventory + "BackButton", "click World/New Game Object/BulkBin", "click UI Root/Overlay_Panel/Container_BulkBinMenu/AdjustButton",
			"click " + inventory + "Adjust/RaiseButton");
		// One raise sets the bin's share to 60%.
		Assert.True(Shows(inventory + "Adjust/Percent: \"Bin items sell for 60% of their price\""));
		Play("click " + inventory + "Adjust/SetButton");
		Assert.Equal("\"60 %\"", Text(inventory + "SimpleInputWindow/Label"));
		// A typed value replaces the share directly, here 30%.
		Play("type " + inventory + "SimpleInputWindow/Label 30 %", "click " + inventory + "SimpleInputWindow/BackButton");
		Assert.True(Shows(inventory + "Adjust/Percent: \"Bin items sell for 30% of their price\""));

		Play("click " + inventory + "BackButton", "click World/New Game Object/BulkBin", "click UI Root/Overlay_Panel/Container_BulkBinMenu/EmptyButton");
		Assert.True(Player.IsBulkBinEmpty());
		// Emptying returns the one potion in the bin, so storage is back to 3.
		Assert.Equal(3, Player.GetStoredItemQuantity("potion00"));

		// closing the bin is remembered for the next shop
		Play("click World/New Game Object/BulkBin", "click UI Root/Overlay_Panel/Container_BulkBinMenu/ToggleButton");
		Assert.False(Player.IsBulkBinOn());
		// The toggle is saved in PlayerPrefs as 0 for off.
		Assert.Equal(0, PlayerPrefs.GetInt("BulkBinToggle"));
		Assert.Empty(Engine.Errors);
	}

	/// <summary>
	/// A visited place is seen: the forest's map hint stops, and the park hides until it is
	/// unlocked, then greets with its own hint.
	/// </summary>
	[Fact]
	public void VisitedPlacesLoseTheirFirstVisitHints()
	{
		const string places = Map + "Panel_Mapscroll/WorldMap/";
		const string back = Town + "BackButton";
		const string hint = Front + "Container_MessageOverlay/Message: ";
		NewGame();
		Assert.True(Shows(hint + "\"You ended up in some generic world map!"));
		// Visiting the forest and the commons and going back marks both as seen.
		Play("click " + places + "forest00", "wait 1", "click " + back, "click " + places + "commons00", "wait 1", "click " + back);
		GuiGlobals.Instance.ShowWorldMap();
		// The first-visit hint does not come back, and the commons stays hidden while the park is
		// locked.
		Assert.False(Shows(hint));
		Assert.False(Shows(places + "commons00:"));

		Player.Unlock(Constants.UnlockId.Unlock_Park);
		GuiGlobals.Instance.ShowWorldMap();
		Assert.True(Shows(hint + "\"You've made a friend!"));
		// Unlocking the park shows its own hint and marks the commons as new on the map.
		Assert.True(Shows(places + "commons00/New:"));
	}
}
