/*
 * Plays dungeon expeditions end to end through the GameTest host, checking the outcome through the
 * screen listing and PlayerGlobals. Each test starts a new game and reaches the forest town with
 * ToForest. Enter then starts a battle, either straight from the dungeon list or from the prepare
 * screen's ReadyButton. Pick fills prepare-screen slots from the shared item menu. After the
 * battle timeline runs out, the tests read the chest, the rewards pane, storage, gold and the day
 * counter. Shows and Text match on UI path strings built from the constants here and in GameTest,
 * so every check depends on those exact object names.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Job 12: the prepare screen, the dungeon battle, the chest and the rewards, and back to the map.
/// </summary>
public class ExpeditionTests : GameTest
{
	/// <summary>
	/// Prepare and Battle build on GameTest's Town and Center prefixes, while Pets is a complete
	/// path to the in-battle pet buttons under the bottom container.
	/// </summary>
	private const string Prepare = Town + "Panel_Prepare/";
	private const string Battle = Center + "Container_PuzzleUI/Panel/";
	private const string Pets = "UI Root/Camera/Container_Bottom/ContainerPuzzleMenu/Grid/";
	private const string Collection = Center + "Container_CollectionsPane/Grid/";

	/// <summary>The forest's town screen with its dungeon list.</summary>
	private void ToForest()
	{
		// Dismiss clicks away any reveals or messages that stack up on arrival, so the dungeon
		// list can be checked and clicked.
		Play("click " + Map + "Panel_Mapscroll/WorldMap/forest00", "wait 1");
		Dismiss();
		Assert.True(Shows(Town + "DungeonButtons/dungeon00"));
	}

	/// <summary>Enters the battle (from the list or the prepare screen) and closes the dungeon's tutorial.</summary>
	private void Enter(string button)
	{
		// The tutorial's BackButton is clicked one second after the entry click. Then the asserts
		// require a live BattleManager whose battle has not yet ended.
		Play("click " + button, "wait 1", "click " + Battle + "PaneTutorial/BackButton");
		Assert.True(BattleManager.Instance != null);
		Assert.False(BattleManager.Instance.m_BattleEnded);
	}

	private void Pick(string button, string item)
	{
		// The prepare-screen button (belt AddButton, Buffs/Weapon or Buffs/Buff) opens the item
		// menu, and the item id under Items picks the item for that slot.
		Play("click " + Prepare + button, "click " + Items + item);
	}

	[Fact]
	public void ABattleWonOpensAChestListsTheLootAndReturnsToTheMapAndASecondIsBuiltAfresh()
	{
		NewGame();
		ToForest();
		// Gold and day are captured here, after the travel, so later asserts can measure exactly
		// what the expedition changed.
		long gold = Player.GetGold();
		int day = Player.GetGameTime().Day;

		Enter(Town + "DungeonButtons/dungeon00");
		Assert.True(Shows(Battle + "HealthBar/Label: \"50/50\""));
		// no way out of the battle but through it
		Assert.False(Shows("Container_PuzzleUI/BackButton"));
		// Sixteen seconds of play is what these tests give a battle; the next asserts require a
		// win with the timeline fully at 1.
		Play("wait 16");

		Assert.True(BattleManager.Instance.m_PlayerWon);
		Assert.Equal(1, BattleManager.Instance.GetPercentBattleTimeline());
		// Before any chest is opened, the treasure pane offers an enabled chest and the rewards
		// pane is not yet on screen.
		Assert.True(Shows(Battle + "PaneTreasure/ChestButton2: (button enabled)"));
		Assert.False(Shows(Battle + "PaneRewards"));

		// The assert that follows requires ChestButton to be disabled once a chest has been
		// opened.
		Play("click " + Battle + "PaneTreasure/ChestButton2");
		// one chest a battle
		Assert.True(Shows(Battle + "PaneTreasure/ChestButton: (button disabled)"));
		// The four-second wait lets the chest open and the rewards pane appear before its label is
		// read.
		Play("wait 4");

		// the kill's loot: an item from the dungeon's drops or gold, listed and given
		string rewards = Text(Battle + "PaneRewards/Panel_PuzzleRewardsScrollview/Label");
		Assert.Contains("Completion Rewards", Text(Battle + "PaneRewards/Title"));
		Assert.Contains("Treasure Reward", rewards);
		int killGold = InventoryScript.Instance.TallyGoldEarned();
		var loot = InventoryScript.Instance.ReturnAllItems();
		// The kill must yield gold, items, or both; a kill with neither fails here.
		Assert.True(killGold > 0 || loot.Count > 0);
		if (killGold > 0)
		{
			// The colour tags are part of the label text, so the expected line includes them.
			Assert.Contains("Gold Obtained: [-][B7FFC1]" + killGold + "[-] G", rewards);
		}
		foreach (string id in loot)
		{
			// Each name must appear after the last "Items Obtained" heading, and the item must now
			// sit in storage.
			Assert.Contains(DataGlobals.Instance.GetEquipmentById(id).name, rewards.Split(new[] { "Items Obtained" }, System.StringSplitOptions.None).Last());
			Assert.True(Player.GetStoredItemQuantity(id) > 0);
		}
		// Gold rises by exactly the kill's gold: for example, 500 before plus 12 earned must read
		// 512.
		Assert.Equal(gold + killGold, Player.GetGold());

		Play("click " + Battle + "PaneRewards/BackButton", "wait 1");

		Assert.False(Shows("Container_PuzzleUI"));
		Assert.True(Shows(Map + "Panel_Mapscroll/WorldMap/forest00"));
		Assert.Null(Player.GetCurrentDungeonId());
		// Back on the map, the battle UI is gone, no dungeon is current, and the expedition has
		// used one day.
		Assert.Equal(day + 1, Player.GetGameTime().Day);

		// an entry fee that cannot be paid keeps the player out and earns no exploration points
		Unlock(Constants.UnlockId.Unlock_Desert_Area);
		ToForest();
		int points = Player.GetExplorationPoints();
		gold = Player.GetGold();
		// Taking away all but 50 gold leaves too little for dungeon01's entry fee; the same amount
		// is added back after the refusal is checked.
		Player.SubtractGold(gold - 50);
		Play("click " + Town + "DungeonButtons/dungeon01", "wait 1");
		Assert.Contains("You don't have enough money", Text(Front + "Container_SimpleMessage/Message"));
		// A refused entry must not award exploration points.
		Assert.Equal(points, Player.GetExplorationPoints());
		Player.AddGold(gold - 50);
		// Dismiss closes the money message so the dungeon list can be clicked again.
		Dismiss();

		// the next expedition rebuilds the battle, and its chest pays once
		Enter(Town + "DungeonButtons/dungeon00");
		Play("wait 16", "click " + Battle + "PaneTreasure/ChestButton", "wait 4");
		rewards = Text(Battle + "PaneRewards/Panel_PuzzleRewardsScrollview/Label");
		// Splitting on "Treasure Reward" and skipping the first piece leaves one piece per
		// occurrence. Single therefore requires that the rebuilt battle lists exactly one chest
		// reward.
		Assert.Single(rewards.Split(new[] { "Treasure Reward" }, System.StringSplitOptions.None).Skip(1));
		Play("click " + Battle + "PaneRewards/BackButton", "wait 1");
		Assert.Equal(day + 2, Player.GetGameTime().Day);
		// Every test ends by requiring that nothing was recorded in Engine.Errors while the game
		// ran.
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AnAutosaveFromBeforeTheFirstShopStartsOnTheTitleWithoutABackdrop()
	{
		NewGame();
		ToForest();
		Enter(Town + "DungeonButtons/dungeon00");
		Play("wait 16", "click " + Battle + "PaneTreasure/ChestButton", "wait 4", "click " + Battle + "PaneRewards/BackButton", "wait 1");

		// Restart resets the engine and clears the static fields but keeps this test's data
		// folder. The game therefore starts again on whatever the expedition saved there.
		Restart();
		Assert.True(Shows(StartMenu + "NewGame"));
		Assert.False(Shows("Title Shopfront"));
		Assert.False(Shows("Container_SimpleMessage"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ThePreparedBeltWeaponAndBuffAreUsedInTheBattle()
	{
		NewGame(Constants.UnlockId.Merchant_Selling);
		ToForest();
		Player.AddStrBonus(10);
		Player.AddItemToStorage("potion00");
		Player.AddItemToStorage("potion01");
		Player.AddItemToStorage("sword00");
		Player.AddItemToStorage("powder00");

		Play("click " + Town + "DungeonButtons/dungeon00");
		Assert.True(Shows(Prepare + "ReadyButton"));
		// The belt starts empty, with four slots.
		Assert.Contains("BELT[-] 0/4", Text(Prepare + "Accents/TitleBelt"));

		Pick("AddButton", "potion00");
		Pick("AddButton", "potion01");
		Pick("Buffs/Weapon", "sword00");
		Pick("Buffs/Buff", "powder00");
		// Only the two AddButton picks count toward the belt; the weapon and the buff fill their
		// own slots.
		Assert.Contains("BELT[-] 2/4", Text(Prepare + "Accents/TitleBelt"));
		string desc = Text(Prepare + "Buffs/Desc");
		Assert.Contains("Enemies start with 20% less health.", desc);
		Assert.Contains("Weapon Bonus[-] attack:2", desc);
		// Putting potion01 on the belt removes it from storage.
		Assert.Equal(0, Player.GetStoredItemQuantity("potion01"));

		Enter(Prepare + "ReadyButton");
		Assert.True(Shows(Battle + "PaneInfo/Grid/potion01"));
		Assert.Contains("Enemies start with 20% less health.", Text(Battle + "PaneInfo/Accents/BG_TopLeft/Buff"));
		// the buff's 20% comes off the original hp, rounded, and never below 1
		Assert.Equal(8, BattleManager.Instance._UpdateEnemyHP(10));
		Assert.Equal(1, BattleManager.Instance._UpdateEnemyHP(1));

		// strength level 1 times (1 + tonic 3), plus the sword's 2
		Assert.Equal(3f, HeroScript.Instance.GetTotalDamage());
		Play("click " + Battle + "PaneInfo/Grid/potion01");
		Assert.Equal(6f, HeroScript.Instance.GetTotalDamage());
		// Using a belt item removes its button from the battle grid.
		Assert.False(Shows(Battle + "PaneInfo/Grid/potion01"));

		Play("wait 16", "click " + Battle + "PaneTreasure/ChestButton", "wait 4");
		string rewards = Text(Battle + "PaneRewards/Panel_PuzzleRewardsScrollview/Label");
		// The label carries escaped newlines, so they are turned into real ones before matching.
		// Only the tonic that was drunk is listed.
		Assert.Contains("Items Used:[-]\n - x[B7FFC1]1[-] Strength Tonic", rewards.Replace("\\n", "\n"));
		Assert.DoesNotContain("Healing Draught", rewards);

		// the unused belt item is back in storage, the buff item is spent, the sword stays on
		Assert.Equal(1, Player.GetStoredItemQuantity("potion00"));
		Assert.Equal(0, Player.GetStoredItemQuantity("potion01"));
		Assert.Equal(0, Player.GetStoredItemQuantity("powder00"));
		// Once the rewards show, nothing remains recorded as brought along.
		Assert.Empty(Player.GetItemsBrought());
		Assert.Equal("sword00", Player.GetSelfWeapon());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void APetIsSentFromItsButtonAndComesBackAfterItsCooldown()
	{
		NewGame(Constants.UnlockId.Merchant_Selling, Constants.UnlockId.Pet_Adoptions);
		ToForest();
		Player.AddStrBonus(10);
		Player.AddPet("pet00");
		Player.AddPet("pet01");

		// each companion slot opens the owned pets; the pick fills that slot
		Play("click " + Town + "DungeonButtons/dungeon00",
			"click " + Prepare + "Pets/Companion0", "click " + Collection + "pet00",
			"click " + Prepare + "Pets/Companion1", "click " + Collection + "pet01");
		Assert.Contains("Night Owl", Text(Prepare + "Pets/Companion1/Label"));
		// The active pets are listed in the order of the slots they fill.
		Assert.Equal(new[] { "pet00", "pet01" }, Player.GetActivePets());

		Enter(Prepare + "ReadyButton");
		Assert.Contains("Moss Pup: Fetch (25s)", Text(Pets + "pet00/Label"));

		// Fetch heals its 5, Might adds its 3 attack to the hero
		HeroScript.Instance.ChangeHealth(20);
		Play("click " + Pets + "pet00", "click " + Pets + "pet01");
		Assert.Equal(35f, HeroScript.Instance.m_Health);
		// With no weapon, the damage is 1 from strength plus Might's 3.
		Assert.Equal(4f, HeroScript.Instance.GetTotalDamage());
		Assert.True(Shows(Pets + "pet00: (button disabled)"));

		// a second click while it is out does nothing
		Play("click " + Pets + "pet00");
		// Health is unchanged, so the second click gave no second heal.
		Assert.Equal(35f, HeroScript.Instance.m_Health);

		// The pet's own component is tracked through its states: fetch, then goback after 1.5 s,
		// then follow within a further 26 s, when its button is enabled again.
		PetScript pet = Object.FindObjectsOfType<PetScript>().First(p => p.name == "pet00");
		Assert.Equal("fetch", pet.m_State);
		Play("wait 1.5");
		Assert.Equal("goback", pet.m_State);
		Play("wait 26");
		Assert.Equal("follow", pet.m_State);
		Assert.True(Shows(Pets + "pet00: (button enabled)"));
		// it follows behind the hero again
		Play("wait 3");
		// The pet must stand no more than 80 units behind the hero and never ahead of it.
		Assert.InRange(pet.transform.position.x, HeroScript.Instance.transform.position.x - 80f, HeroScript.Instance.transform.position.x);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ALostBattleGivesNoChestNorLootAndBeltItemsCannotBeUsedAfterIt()
	{
		NewGame(Constants.UnlockId.Merchant_Selling);
		ToForest();
		Player.AddItemToStorage("potion00");
		int day = Player.GetGameTime().Day;
		long gold = Player.GetGold();

		Play("click " + Town + "DungeonButtons/dungeon00");
		Pick("AddButton", "potion00");
		Enter(Prepare + "ReadyButton");
		// the first kill rolls its loot, then the boss wins
		for (int i = 0; i < 20 && BattleManager.Instance.GetPercentBattleTimeline() < 1; i++)
		{
			// The loop runs half-second steps, at most 20 (10 s), until the timeline reaches 1.
			Play("wait 0.5");
		}
		Assert.Equal(1f, BattleManager.Instance.GetPercentBattleTimeline());
		// With health set to 1, the next four seconds of the boss fight end in a loss.
		HeroScript.Instance.m_Health = 1f;
		Play("wait 4");

		Assert.True(BattleManager.Instance.DidYouLose());
		Play("click " + Battle + "PaneInfo/Grid/potion00");
		// After a loss, clicking a belt item does nothing, so its button stays.
		Assert.True(Shows(Battle + "PaneInfo/Grid/potion00"));

		Play("wait 5");
		Assert.False(Shows(Battle + "PaneTreasure"));
		Assert.Contains("You Lost", Text(Battle + "PaneRewards/Title"));
		Assert.Equal(gold, Player.GetGold());
		Assert.Equal(new[] { "potion00" }, Player.GetStoredItems());
		// Gold is unchanged despite the first kill's roll, and the unused belt potion is back as
		// the only stored item.
		Assert.Equal(1, Player.GetStoredItemQuantity("potion00"));

		Play("click " + Battle + "PaneRewards/BackButton", "wait 1");
		Assert.True(Shows(Map + "Panel_Mapscroll/WorldMap/forest00"));
		Assert.Equal(day + 1, Player.GetGameTime().Day);
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ThePrepareScreenStopsAtAFullBeltAndAnEntryFeeThatCannotBePaid()
	{
		NewGame(Constants.UnlockId.Merchant_Selling, Constants.UnlockId.Unlock_Desert_Area, Constants.UnlockId.Pet_Adoptions);
		Player.AddItemToStorage("potion00", 5);
		Player.AddPet("pet02");
		ToForest();
		Assert.True(Shows(Town + "DungeonButtons/dungeon01/Cost: \"100\""));

		Play("click " + Town + "DungeonButtons/dungeon01");
		// The four picks fill the belt, leaving 1 of the 5 potions in storage.
		for (int i = 0; i < 4; i++)
		{
			Pick("AddButton", "potion00");
		}
		Assert.Contains("BELT[-] 4/4", Text(Prepare + "Accents/TitleBelt"));
		// At 4/4 the AddButton is disabled.
		Assert.True(Shows(Prepare + "AddButton: (button disabled)"));
		// a belt slot's click puts its item back
		Play("click " + Prepare + "Belt/BeltItem3");
		Assert.Contains("BELT[-] 3/4", Text(Prepare + "Accents/TitleBelt"));
		Assert.True(Shows(Prepare + "AddButton: (button enabled)"));
		Assert.False(Shows(Prepare + "Belt/BeltItem3"));
		// Five stored, with four on the belt, leaves 1; putting BeltItem3 back makes 2.
		Assert.Equal(2, Player.GetStoredItemQuantity("potion00"));
		// a pet taken along can be sent home again
		Play("click " + Prepare + "Pets/Companion2", "click " + Collection + "pet02");
		Assert.Equal(new[] { "pet02" }, Player.GetActivePets());
		Play("click " + Prepare + "Pets/Companion2/RemoveButton");
		Assert.Empty(Player.GetActivePets());
		Assert.Contains("No Companion Selected", Text(Prepare + "Pets/Companion2/Label"));
		Assert.False(Shows(Prepare + "Pets/Companion2/RemoveButton"));

		// This leaves exactly 50 gold, below the 100 shown on dungeon01's cost label.
		Player.SubtractGold(Player.GetGold() - 50);
		Play("click " + Prepare + "ReadyButton", "wait 1");
		Assert.True(Shows("You don't have enough money"));
		Assert.True(Shows(Prepare + "ReadyButton"));
		Assert.True(BattleManager.Instance == null);
		// After the refusal the screen stays on prepare, no battle is built, and the fee is not
		// taken.
		Assert.Equal(50L, Player.GetGold());
		Assert.Empty(Engine.Errors);
	}
}
