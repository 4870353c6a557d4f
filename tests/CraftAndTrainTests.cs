/*
 * Tests the shop's side rooms from end to end. Each test opens the shop and either unlocks a
 * feature or sets the player's storage and gold directly. It then drives the interface with
 * scripted "click", "hover" and "wait" commands on slash-separated object paths. Results are
 * checked both in Player's state and in the text read back for those paths: controls come back as
 * markers such as "(button disabled)" or "(toggle on)", and labels as quoted strings. Several
 * tests end by asserting that Engine.Errors is empty, so any entry recorded there during the run
 * fails them.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// The shop's side rooms: crafting, the merchant (with pets), the closet, the collections, the
/// shopkeeper's actions and training; and how a player comes to them.
/// </summary>
public class CraftAndTrainTests : GameTest
{
	/// <summary>
	/// Paths under the centre panel. Recipes and Wares end in a slash so that an item id can be
	/// appended to name one row, as in Recipes + "recipe00".
	/// </summary>
	private const string Craft = Center + "Container_CraftingMenu/";
	private const string Recipes = Center + "Container_SelectCraftMenu/Panel_CraftScrollview/Grid/";
	private const string Merchant = Center + "Container_MerchantMenu/";
	private const string Wares = Merchant + "Panel_MerchantScrollview/Grid/";
	private const string Trunk = Center + "Container_Trunk/";
	private const string Collections = Center + "Container_CollectionsPane/";
	private const string Actions = Center + "Container_ActionMenu/";
	private const string Training = Center + "Container_TrainingMenu/";

	[Fact]
	public void CraftingTurnsTheBaseItemIngredientsAndGoldIntoTheResult()
	{
		OpenShop();
		// The Craft button is hidden until the crafting unlock, so this checks that the feature is
		// gated.
		Assert.False(Shows(Bottom + "Craft"));
		// the unlock's popup teaches the Gem Blade recipe
		Unlock(Constants.UnlockId.Blacksmith_Crafting);
		Assert.Equal(new[] { "recipe00" }, Player.GetOwnedRecipes());

		Play("click " + Bottom + "Craft", "click " + Craft + "PickButton");
		// With empty storage, the recipe list marks recipe00 as missing ingredients, yet the
		// recipe can still be selected; the Craft button then stays disabled.
		Assert.Contains("Missing ingredients", Text(Recipes + "recipe00/Description"));
		Play("click " + Recipes + "recipe00");
		Assert.Contains("Bronze Sword", Text(Craft + "Recipe"));
		Assert.Equal("(button disabled)", Text(Craft + "CraftButton"));

		// The stock is one Bronze Sword as the base item, three gems and one herb. The later
		// asserts show the recipe takes two gems, since three drop to one.
		Player.AddItemToStorage("sword00");
		Player.AddItemToStorage("gem00", 3);
		Player.AddItemToStorage("herb00");
		// Reopening the picker re-evaluates the recipes, which now read "Ready to craft", so the
		// recipe is selected again before crafting.
		Play("click " + Craft + "PickButton");
		Assert.Contains("Ready to craft", Text(Recipes + "recipe00/Description"));
		Play("click " + Recipes + "recipe00");
		// Gold is sampled just before crafting, so the 50G fee is checked as a difference and does
		// not depend on the starting amount.
		long gold = Player.GetGold();
		Play("click " + Craft + "CraftButton");

		Assert.Equal(gold - 50, Player.GetGold());
		// The base item sword00 turns into sword02, the Gem Blade. Two of the three gems and the
		// only herb are used up.
		Assert.Equal(1, Player.GetStoredItemAmount("sword02"));
		Assert.Equal(0, Player.GetStoredItemAmount("sword00"));
		Assert.Equal(1, Player.GetStoredItemAmount("gem00"));
		Assert.Equal(0, Player.GetStoredItemAmount("herb00"));
		Assert.Contains("You crafted Gem Blade", Text(Front + "Container_SimpleMessage/Message"));
		// one gem is not enough for another
		Assert.Equal("(button disabled)", Text(Craft + "CraftButton"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void CraftingNeedsABaseItemPerCopyEveryIngredientAndTheGold()
	{
		OpenShop();
		// Strength Tonic: a Healing Draught, two herbs and 10G
		Player.AddRecipe("recipe02");
		Player.AddItemToStorage("potion00");
		Player.AddItemToStorage("herb00", 4);

		// Ingredients are counted per copy. One potion and four herbs cover one Strength Tonic.
		// Two copies fail even though four herbs are enough, because each copy needs its own base
		// item and only one potion is stored.
		Assert.True(Player.HasCraftIngredients("recipe02", 1));
		Assert.False(Player.TryCraftItem("recipe02", 2));
		// An unknown recipe id makes TryCraftItem return false rather than throw.
		Assert.False(Player.TryCraftItem("no_such_recipe"));
		// This leaves exactly 5G, below the 10G price. The failed attempts must leave the potion
		// and the herbs untouched, as the next asserts check.
		Player.SubtractGold(Player.GetGold() - 5);
		Assert.False(Player.TryCraftItem("recipe02"));
		Assert.Equal(1, Player.GetStoredItemAmount("potion00"));
		Assert.Equal(4, Player.GetStoredItemAmount("herb00"));

		// Adding 100 gives 105G. A successful craft costs 10, leaving 95G, one potion01 and two of
		// the four herbs.
		Player.AddGold(100);
		Assert.True(Player.TryCraftItem("recipe02"));
		Assert.Equal(95, Player.GetGold());
		Assert.Equal(1, Player.GetStoredItemAmount("potion01"));
		Assert.Equal(0, Player.GetStoredItemAmount("potion00"));
		Assert.Equal(2, Player.GetStoredItemAmount("herb00"));
	}

	[Fact]
	public void TheMerchantSellsConsumablesAndAfterAdoptionsOpenOnePetOfEachKind()
	{
		OpenShop();
		Unlock(Constants.UnlockId.Merchant_Selling);
		Play("click " + Bottom + "Merchant");
		// Before pet adoptions are unlocked, the merchant lists seeds but neither herbs nor pets.
		Assert.True(Shows(Wares + "seed00"));
		Assert.False(Shows(Wares + "herb00"));
		Assert.False(Shows(Wares + "pet00"));

		long gold = Player.GetGold();
		// The hover comes first so that Info describes potion00. The purchase costs 30G, and Info
		// then reports how many are held.
		Play("hover " + Wares + "potion00 on", "click " + Wares + "potion00");
		Assert.Equal(gold - 30, Player.GetGold());
		Assert.Contains("You have 1", Text(Merchant + "Info"));
		// storage holds 99 of a kind
		Player.AddItemToStorage("potion00", 98);
		// With 99 stored, the click buys nothing: gold stays at the earlier total and Info says
		// there is no more room.
		Play("click " + Wares + "potion00");
		Assert.Equal(gold - 30, Player.GetGold());
		Assert.Contains("can't hold any more", Text(Merchant + "Info"));

		Play("click " + Merchant + "BackButton");
		Unlock(Constants.UnlockId.Pet_Adoptions);
		// The top-up makes the 300G pet affordable, and gold is sampled again after it.
		Player.AddGold(1000);
		gold = Player.GetGold();
		Play("click " + Bottom + "Merchant", "hover " + Wares + "pet00 on");
		Assert.Contains("Pet Power: Fetch", Text(Merchant + "Info"));
		// Two clicks on pet00 charge 300G only once and leave a single pet00, because a second pet
		// of the same kind is refused with a message.
		Play("click " + Wares + "pet00", "click " + Wares + "pet00");
		Assert.Equal(gold - 300, Player.GetGold());
		Assert.Equal(new[] { "pet00" }, Player.GetOwnedPets());
		Assert.Contains("one of each pet", Text(Front + "Container_SimpleMessage/Message"));

		// the collections list it, and their other tabs work
		Play("click " + Front + "Container_SimpleMessage/OkButton", "click " + Merchant + "BackButton", "click " + Bottom + "Collections");
		Assert.Contains("Moss Pup", Text(Collections + "Grid/pet00/Label"));
		Play("click " + Collections + "Tabs/Badges");
		Assert.Equal("\"Badges\"", Text(Collections + "Title"));
		// Counts every badge except Not_Found that the player has not unlocked. The Badges tab
		// must print one "Not earned yet" line per such badge anywhere on the screen.
		int notEarned = System.Enum.GetValues(typeof(Constants.Badge)).Cast<Constants.Badge>().Count(b => b != Constants.Badge.Not_Found && !Player.IsBadgeUnlocked(b));
		Assert.Equal(notEarned, Screen().Count(l => l.Contains("Not earned yet")));
		Play("click " + Collections + "Tabs/Boosts");
		Assert.Equal("\"Boosts\"", Text(Collections + "Title"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ASecondOutfitOpensTheClosetWhichDressesTheShopkeeper()
	{
		OpenShop();
		Assert.False(Shows(Bottom + "Closet"));
		// Adding default00 returns false and leaves the closet quest locked; only adding outfit00
		// flips it.
		Assert.False(Player.AddOutfit("default00"));
		Assert.False(Player.IsQuestUnlocked(Constants.UnlockId.Unlock_Closet));
		// the second outfit unlocks the closet and refreshes the panel itself
		Assert.True(Player.AddOutfit("outfit00"));
		Dismiss();
		Assert.True(Shows(Bottom + "Closet"));

		Play("click " + Bottom + "Closet", "click " + Trunk + "Grid/outfit00");
		// Text keeps the label's colour markup and its escaped newline, so the expected string
		// contains "[-]" and a literal backslash-n.
		Assert.Contains("Knight Plate[-]\\nATK +1  DEF +2", Text(Trunk + "Wearing"));
		Assert.Equal("[knight00]", Text("World/SelfGraphic/Clothing"));
		// The knight outfit brings 2 DEF and sets the hair colour's alpha to 0. Switching back to
		// default00 restores alpha 255 and DEF 0.
		Assert.Equal(0, Player.GetSelfHairColor().a);
		Assert.Equal(2, Player.GetDefBonus());

		Play("click " + Trunk + "Grid/default00");
		Assert.Equal("[clothing00]", Text("World/SelfGraphic/Clothing"));
		Assert.Equal(255, Player.GetSelfHairColor().a);
		Assert.Equal(0, Player.GetDefBonus());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheActionMenuCallsACustomerThenWaitsOutItsCooldown()
	{
		OpenShop();
		StartSelling();
		// the first selling day unlocks the actions; clicking yourself opens them too
		Assert.True(Shows(Bottom + "Action:"));
		Play("click World/SelfGraphic");
		// The call costs 4G, as its label says, and the wave and polish actions are not offered
		// yet.
		Assert.Equal("\"Call a customer (4G)\"", Text(Actions + "CallButton/Label"));
		Assert.False(Shows(Actions + "WaveButton"));
		Assert.False(Shows(Actions + "PolishButton"));

		long gold = Player.GetGold();
		// After "wait 1" the button is disabled and shows a countdown label. It is enabled again
		// after a further "wait 10", so the cooldown ends within that span.
		Play("click " + Actions + "CallButton", "wait 1");
		Assert.Equal(gold - 4, Player.GetGold());
		Assert.Equal("(button disabled)", Text(Actions + "CallButton"));
		Assert.Contains("Call again in", Text(Actions + "CallButton/Label"));
		Play("wait 10");
		Assert.Equal("(button enabled)", Text(Actions + "CallButton"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TrainingWithWeaponAndArmourRaisesTheChosenStatAndALevel()
	{
		OpenShop();
		Unlock(Constants.UnlockId.Training_Grounds);
		Player.AddItemToStorage("sword00");
		Player.AddItemToStorage("bow00");
		Player.AddItemToStorage("armor00");
		Player.AddItemToStorage("gem00");
		Play("click " + Bottom + "Training");
		Assert.Contains("Welcome to the training grounds", Text(Front + "Container_MessageOverlay/Message"));

		// Each equipment slot opens the item picker under Items, and clicking an item there fills
		// the slot. The slot's sprite then shows that item's id in brackets.
		Play("click " + Training + "Equipment/Weapon", "click " + Items + "sword00",
			"click " + Training + "Equipment/Armor", "click " + Items + "armor00");
		Assert.Equal("[sword00]", Text(Training + "Equipment/Weapon/Sprite"));
		Assert.Equal("[armor00]", Text(Training + "Equipment/Armor/Sprite"));
		// a new weapon sends the old one back to storage
		Play("click " + Training + "Equipment/Weapon", "click " + Items + "bow00");
		// Swapping the weapon returns sword00 to storage, while the equipped armour stays out of
		// storage.
		Assert.Equal("bow00", Player.GetSelfWeapon());
		Assert.Equal(1, Player.GetStoredItemAmount("sword00"));
		Assert.Equal(0, Player.GetStoredItemAmount("armor00"));

		// strength is the chosen stat; the gem is used up for bonus experience
		Assert.Equal("(toggle on)", Text(Training + "TrainButtons/Strength"));
		Play("click " + Training + "Item", "click " + Items + "gem00");
		long gold = Player.GetGold();
		// One training session costs 100G. After "wait 4" it has raised only the raw strength
		// bonus and used up the chosen gem.
		Play("click " + Training + "TrainButton", "wait 4");
		Assert.Equal(gold - 100, Player.GetGold());
		Assert.True(Player.GetStrBonusRaw() > 0);
		Assert.Equal(0, Player.GetDefBonusRaw());
		Assert.Equal(0, Player.GetStoredItemAmount("gem00"));
		Assert.Equal("(button enabled)", Text(Training + "TrainButton"));

		// A level costs another 100G, making 200G in all. At level 2 the HP reads 53 and the next
		// level costs 150.
		Play("click " + Training + "LevelButton", "wait 8");
		Assert.Equal(gold - 200, Player.GetGold());
		Assert.Equal(2, Player.GetCharacterLevel());
		Assert.Equal("\"[B8FFC1]2[-]\"", Text(Training + "LVL"));
		Assert.Equal("\"[B8FFC1]53[-]\"", Text(Training + "HP"));
		Assert.Equal("\"Cost: [FFCF34]150[-]G\"", Text(Training + "LevelCost"));

		// Unequipping clears the weapon, returns bow00 to storage and shows the qmark00 sprite in
		// the slot.
		Play("click " + Training + "Equipment/WeaponUnequip");
		Assert.Null(Player.GetSelfWeapon());
		Assert.Equal(1, Player.GetStoredItemAmount("bow00"));
		Assert.Equal("[qmark00]", Text(Training + "Equipment/Weapon/Sprite"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheTrainingTogglesAreOneGroupAndCardioTrainsDefence()
	{
		OpenShop();
		Unlock(Constants.UnlockId.Training_Grounds);
		// Turning Cardio on turns Strength off, so at most one training toggle is on at a time.
		Play("click " + Bottom + "Training", "click " + Training + "TrainButtons/Cardio");
		Assert.Equal("(toggle off)", Text(Training + "TrainButtons/Strength"));
		// the one that is on stays on
		Play("click " + Training + "TrainButtons/Cardio");
		Assert.Equal("(toggle on)", Text(Training + "TrainButtons/Cardio"));
		Play("click " + Training + "TrainButton", "wait 4");
		// Cardio training raises only the raw defence bonus, leaving strength at 0.
		Assert.True(Player.GetDefBonusRaw() > 0);
		Assert.Equal(0, Player.GetStrBonusRaw());
		Assert.Equal("(button enabled)", Text(Training + "TrainButton"));
	}

	[Fact]
	public void ALevelThatCannotBePaidKeepsTheMenuUsableAndLevelTwentyIsTheCap()
	{
		OpenShop();
		Unlock(Constants.UnlockId.Training_Grounds);
		Player.AddItemToStorage("gem00");
		Dismiss();
		// This leaves exactly 50G, less than the 100G a level from 1 cost in the earlier test.
		Player.SubtractGold(Player.GetGold() - 50);
		Play("click " + Bottom + "Training", "click " + Training + "LevelButton", "wait 1");
		Assert.Contains("You don't have enough money", Text(Front + "Container_SimpleMessage/Message"));
		Assert.Equal(1, Player.GetCharacterLevel());
		Assert.Equal(50, Player.GetGold());
		// Back is still enabled after the refused level-up, so the refusal does not leave the menu
		// locked.
		Assert.Equal("(button enabled)", Text(Training + "BackButton"));

		// so is training: the chosen item is kept and the menu stays usable
		Play("click " + Front + "Container_SimpleMessage/OkButton", "click " + Training + "Item", "click " + Items + "gem00",
			"click " + Training + "TrainButton", "wait 1");
		Assert.Contains("You don't have enough money", Text(Front + "Container_SimpleMessage/Message"));
		// The gem is still in storage and no progress bar appears, because training never started.
		Assert.Equal(1, Player.GetStoredItemAmount("gem00"));
		Assert.Equal("(button enabled)", Text(Training + "TrainButton"));
		Assert.Equal("(button enabled)", Text(Training + "LevelButton"));
		Assert.False(Shows(Training + "ProgressBar"));

		Play("click " + Front + "Container_SimpleMessage/OkButton", "click " + Training + "BackButton");
		// IncreaseCharacterLevel returns the new level, capped at 20 even when 30 levels are asked
		// for. At the cap both buttons are disabled and the cost reads MAXED.
		Assert.Equal(20, Player.IncreaseCharacterLevel(30));
		Play("click " + Bottom + "Training");
		Assert.Equal("(button disabled)", Text(Training + "TrainButton"));
		Assert.Equal("(button disabled)", Text(Training + "LevelButton"));
		Assert.Contains("MAXED", Text(Training + "Cost"));
	}

	[Fact]
	public void TheSmithIsMetAsAStarredCustomerAndOpensTrainingOnceFriendly()
	{
		OpenShop();
		StartSelling();
		ClickStarred("blacksmith00", 120);
		Dismiss();
		// Meeting the starred smith unlocks the blacksmith and leaves three herbs in storage, but
		// it does not open the training grounds yet.
		Assert.True(Player.IsQuestUnlocked(Constants.UnlockId.Unlock_Blacksmith));
		Assert.Equal(3, Player.GetStoredItemAmount("herb00"));
		Assert.False(Player.IsQuestUnlocked(Constants.UnlockId.Training_Grounds));

		// three sales to smiths bring a starred smith back, whose click opens the training grounds
		WaitFor(() => !Player.IsOnScreen(Constants.HeroClass.Blacksmith, Constants.Gender.Male), 60);
		// The sales are recorded directly against the Blacksmith class, and only after no male
		// blacksmith is left on screen.
		for (int i = 0; i < 3; i++)
		{
			Player.AddItemSold("herb00", Constants.HeroClass.Blacksmith);
		}
		ClickStarred("blacksmith00", 10);
		Assert.True(Player.IsQuestUnlocked(Constants.UnlockId.Training_Grounds));
		Dismiss();

		// the panel shows it from the next day's setup
		Assert.True(WaitFor(() => Shows(Front + "Container_DayEnd/RestartButton:"), 200));
		// Restart is clicked only once the day-end screen is up, and "wait 2" lets the next day's
		// setup run before the Training button is checked.
		Play("click " + Front + "Container_DayEnd/RestartButton", "wait 2");
		Assert.True(Shows(Bottom + "Training:"));
		Assert.Empty(Engine.Errors);
	}
}
