/*
 * These tests drive a running game through GameTest helpers and check both the visible UI and the
 * player's state. Play runs scripted click, wait, hover and type steps on scene object paths,
 * WaitFor polls a condition, and Text and Shows read what is on screen. Each test first sets state
 * directly, through unlocks, gold, affinity points or passed days. It then plays the UI steps that
 * set off one story feature and asserts on the shown text and on Player or GuiGlobals. Every test
 * ends by requiring Engine.Errors to be empty, so a logged error fails a test even when its other
 * assertions pass.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Heroes and missions, managers, calendar events, the contest, endings and badges, hangouts and
/// the royal quests, and the message windows.
/// </summary>
public class StoryTests : GameTest
{
	/// <summary>Sells until the day-end report, clicking a starred customer whenever the hint holds the shop.</summary>
	private bool SellUntilDayEnd()
	{
		// Polls with a limit of 90. On each poll it clicks a starred customer if one is waiting
		// behind the pause, so the day can carry on. It returns true once the day-end scroll view
		// shows, and false if the limit runs out first.
		return WaitFor(() => {
			// All three checks are needed: a pause alone may come from some other window, and
			// clicking needs a starred customer actually present.
			if (GuiGlobals.Instance.IsPaused() && Shows("Container_MessageOverlay/Message") && StarredCustomer() != null)
			{
				Play("click " + StarredCustomer());
			}
			return Shows("Container_DayEnd/Panel_DayEndScrollview");
		}, 90);
	}

	[Fact]
	public void AStarredHeroOffersAMissionAndComesBackWithItsReward()
	{
		OpenShop();
		// Starting to sell raises a reveal popup, which must be closed before customers arrive.
		Play("click " + Bottom + "StartSelling", "wait 1", "click " + Front + "Container_Reveal/Popup/OkButton");
		// Spawns the warrior affinity hero directly, so the starred visitor in this test is always
		// warrior00.
		GuiGlobals.Instance.GenerateAffinityCharacter(Constants.HeroClass.Warrior, Constants.Gender.Male);
		// At the door the first starred visitor brings the hint that holds the shop; clicking it goes on.
		Assert.True(WaitFor(() => GuiGlobals.Instance.IsPaused(), 20));
		Play("click World/Characters/warrior00", "wait 1");
		// Text returns a label's string in quotes with newlines escaped, which is why the expected
		// values carry quotes and a literal backslash-n.
		Assert.Equal("\"Herb Gathering\"", Text(Front + "Container_MissionMessage/Title"));
		Assert.Equal("\"Days away: 2\\nReward: Wild Herb x3\"", Text(Front + "Container_MissionMessage/Message"));
		// The OK button accepts the mission; the wait lets the selling day run on to its day-end
		// report.
		Play("click " + Front + "Container_MissionMessage/OkButton", "wait 70");
		Assert.True(Player.IsHeroOnQuest("warrior00"));
		// Two days away, with the day just ended already counted, leaves 1.
		Assert.Equal(1, Player._missionItems[0].daysLeft);
		Play("click " + Front + "Container_DayEnd/BackButton", "wait 2");
		// One more day brings daysLeft to 0, so the hero is due back on the next selling day.
		Player.PassDays(1);
		Play("click " + Map + "Panel_Mapscroll/WorldMap/world00", "wait 1",
			"click " + Town + "YourShop", "wait 2", "click " + Bottom + "StartSelling", "wait 1");
		// Back from the mission, the hero walks in starred; a click brings the reward.
		GuiGlobals.Instance.StartCustomerWave("warrior00");
		Assert.Equal(0, Player.GetStoredItemQuantity("herb00"));
		ClickStarred("warrior00", 20);
		// Three herbs in storage matches the "Wild Herb x3" promised in the mission message.
		Assert.Equal(3, Player.GetStoredItemQuantity("herb00"));
		Assert.Contains("QUEST COMPLETE", Text(Front + "Container_Reveal/Popup/Message"));
		Assert.False(Player.IsHeroOnQuest("warrior00"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AFriendlyHeroBecomesAManagerWhoRunsTheOtherShop()
	{
		OpenShop();
		// These affinity points are what lets the next day-end offer Sir Rowan as a manager in
		// this test.
		Player.AddAffinityPoints("warrior00", 2);
		// A second town, to buy the shop left in a manager's hands.
		Unlock(Constants.UnlockId.Manage_Shops, Constants.UnlockId.Unlock_Desert_Area);
		// Gold for buying the desert shop later in the test.
		Player.AddGold(2000);
		StartSelling();
		Assert.True(SellUntilDayEnd());
		Play("click " + Front + "Container_DayEnd/BackButton", "wait 3");
		// The announcement appears on screen after the day-end report is closed. The "New manager"
		// message only comes after the further wait.
		Assert.Contains(Screen(), l => l.Contains("Sir Rowan can now be selected to manage an owned shop!"));
		Play("wait 8");
		Assert.Contains("New manager now available", Text(Front + "Container_SimpleMessage/Message"));
		Assert.True(Player.IsManagerUnlocked("warrior00"));
		Play("click " + Front + "Container_SimpleMessage/OkButton", "wait 2", "click " + Front + "Container_Reveal/Popup/OkButton");
		// Purchase opens an input message, and its OK confirms buying the desert shop.
		Play("click " + Map + "Panel_Mapscroll/WorldMap/desert00", "wait 1", "click " + Front + "Container_Reveal/Popup/OkButton",
			"click " + Town + "Purchase", "wait 1", "click " + Front + "Container_SimpleInputMessage/OkButton", "wait 2");
		// The managers menu asks which shop to staff first; world00 is the home shop, which the
		// player has just left for the desert.
		Play("click UI Root/Camera/Container_Top/PanelTopMenu/Special/Managers", "wait 1", "click " + Front + "Container_SelectWorld/Grid/world00", "wait 1");
		Assert.Equal("\"Sir Rowan\"", Text("UI Root/Camera/Container_Center/Container_SelectManager/Grid/warrior00/Label"));
		Play("click UI Root/Camera/Container_Center/Container_SelectManager/Grid/warrior00", "wait 1");
		Assert.Equal("warrior00", Player.GetCurrentManager("world00"));
		// Snapshot taken before selling in the desert shop, so any rise includes the managed
		// shop's profit.
		long gold = Player.GetGold();
		Play("click " + Bottom + "StartSelling", "wait 1");
		Assert.True(SellUntilDayEnd());
		// the other shop's profit is the manager's, added to the gold
		Assert.True(Player.GetGold() > gold);
		// The profit label shows the whole gain since the snapshot, wrapped in a colour tag.
		Assert.Equal(string.Format("\"[B8FFC1]{0} G[-]\"", Player.GetGold() - gold), Text(Front + "Container_DayEnd/Profit/Amount"));
		// ButtonOther switches the report to the managed shop's text.
		Play("click " + Front + "Container_DayEnd/Profit/ButtonOther");
		Assert.Contains("Managed by [F2D8CD]Sir Rowan[-]", Text(Front + "Container_DayEnd/Panel_DayEndScrollview/Text"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void OnTheContestDayTheJudgeRewardsADecoratedShop()
	{
		OpenShop();
		// A cosy shop: five charm points, what the contest asks.
		foreach (string d in new[] { "roof00", "floor00", "carpet00", "mat00" })
		{
			// UpdateDecoration returns true for each piece placed.
			Assert.True(GuiGlobals.Instance.UpdateDecoration(d));
		}
		// Lady Maren opens the contest; it falls on 18 February.
		Player.Unlock(Constants.UnlockId.Try_Decoration_Contest);
		Player.PassDays(45);
		// The contest prompt appears on entering the shop, so the test leaves and walks back in
		// through the map.
		LeaveShop();
		Play("click " + Map + "Panel_Mapscroll/WorldMap/world00", "wait 1", "click " + Town + "YourShop", "wait 1");
		Assert.Equal("\"Today is the decoration contest! Show this shop to the judge?\"", Text(Front + "Container_SimpleOptionMessage/Message"));
		Play("click " + Front + "Container_SimpleOptionMessage/OkButton");
		// The judge, noble01, walks in first; the result message comes after the judging.
		Assert.True(WaitFor(() => Shows("World/Characters/noble01"), 5));
		Assert.True(WaitFor(() => Shows("Container_SimpleMessage/Message"), 30));
		// The score shows in the story text, with a line break before the number.
		Assert.Equal("\"Your Final Score is:\\n5\"", Text("UI 2D Root/StoryText"));
		Assert.Contains("a Display Table!", Text(Front + "Container_SimpleMessage/Message"));
		Assert.True(Player.HasCompletedContest("contest00"));
		// The contest takes the day; closing the message leaves the shop.
		Assert.Equal(46, Player.GetGameTime().Month * 28 + Player.GetGameTime().Day);
		Play("click " + Front + "Container_SimpleMessage/OkButton", "wait 1");
		// Closing the result message takes the game out of the shop world.
		Assert.False(GuiGlobals.Instance.IsWorldStarted());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheYearEndsWithABadgeAndANewChapter()
	{
		OpenShop();
		// Jumps to the ending day. The first click closes the popup raised by the jump, and the
		// option message on the way to the map is confirmed.
		Player.PassDays(110);
		Play("click " + Front + "Container_Reveal/Popup/OkButton", "click " + Bottom + "WorldMap", "wait 1", "click " + Front + "Container_SimpleOptionMessage/OkButton", "wait 3");
		// On the ending day the map hands over to the shop, where the merchant's visit ends the year.
		Assert.True(WaitFor(() => Shows("World/Characters/merchant00"), 5));
		Assert.True(WaitFor(() => Shows("Container_EndingOptionMessage/Message"), 30));
		Assert.Contains("You have earned the [FFD035FF]ADVENTURER[-] Achievement!", Text(Front + "Container_EndingOptionMessage/Message"));
		Assert.Equal("[Adventurer]", Text(Front + "Container_EndingOptionMessage/Badge/Sprite"));
		// The ending message's OK starts disabled; after the "wait 5" below it can be clicked.
		Assert.Equal("(button disabled)", Text(Front + "Container_EndingOptionMessage/OkButton"));
		Assert.True(Player.IsBadgeUnlocked(Constants.Badge.Adventurer));
		// Reaching the ending writes the save file into the data folder.
		Assert.True(System.IO.File.Exists(System.IO.Path.Combine(DataFolder, "SaveData", "binsave.info")));
		// The ending moves the game on to chapter 2.
		Assert.Equal(2, Player.GetCurrentChapter());
		Play("wait 5", "click " + Front + "Container_EndingOptionMessage/OkButton", "wait 5");
		Assert.False(Shows("Container_EndingOptionMessage"));
		Assert.False(GuiGlobals.Instance.IsWorldStarted());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void AWeekendHangoutInTheParkRaisesAffinity()
	{
		NewGame(Constants.UnlockId.Unlock_Park);
		// Starting from 6 points, the later check for at least 7 shows the hangout raised
		// affinity.
		Player.AddAffinityPoints("warrior00", 6);
		Play("click " + Map + "Panel_Mapscroll/WorldMap/commons00", "wait 1");
		// Text reports a sprite graphic by its name in brackets.
		Assert.Equal("[face_rowan]", Text(Town + "CharButtons/warrior00/Graphic"));
		// The park opens on weekends: the sixth day is a Saturday.
		Play("click " + Town + "CharButtons/warrior00");
		Assert.Contains("The park is closed", Text(Front + "Container_SimpleMessage/Message"));
		Dismiss();
		// Five days on is the sixth day, a Saturday, when the park is open.
		Player.PassDays(5);
		Play("hover " + Town + "CharButtons/warrior00 on", "wait 1");
		Assert.Contains("Go with Sir Rowan", Text("UI 2D Root/Tooltip"));
		// Just before the click the tooltip is fully opaque, with alpha 1.
		Assert.Equal(1f, GameHost.Find("UI 2D Root/Tooltip").GetComponent<tk2dTextMesh>().color.a);
		Play("click " + Town + "CharButtons/warrior00", "wait 2");
		// faded out, the tooltip is off the screen
		Assert.False(Shows("UI 2D Root/Tooltip"));
		Assert.Equal("[warrior00]", Text("Cutscene/GenericCustomer"));
		Assert.Equal("\"You had an enjoyable enough time\"", Text(Front + "Container_MessageOverlay/Message"));
		Assert.True(WaitFor(() => Shows("Container_SimpleMessage/Message"), 15));
		Assert.Contains("Sir Rowan", Text(Front + "Container_SimpleMessage/Message"));
		Assert.True(Shows("Container_Map/Panel_Mapscroll"));
		Assert.False(Shows("Cutscene/"));
		// The hangout adds at least one point: 6 becomes 7 or more.
		Assert.True(Player.GetAffinityPoints("warrior00") >= 7f);
		// One hangout a weekend.
		Play("click " + Front + "Container_SimpleMessage/OkButton", "click " + Map + "Panel_Mapscroll/WorldMap/commons00", "wait 1",
			"click " + Town + "CharButtons/warrior00", "wait 1");
		// A second visit in the same weekend is refused with this message.
		Assert.Equal("\"You just visited recently, try again next weekend\"", Text(Front + "Container_SimpleMessage/Message"));
		// a second click while the scene fades in plays one more scene, with nobody, and returns to the map
		Dismiss();
		// Seven days on lands on the next weekend, so visits are allowed again.
		Player.PassDays(7);
		// The second click comes 0.2 after the first, while the first scene is still fading in.
		Play("click " + Town + "CharButtons/warrior00", "wait 0.2", "click " + Town + "CharButtons/warrior00", "wait 1");
		Assert.True(Shows("Cutscene/"));
		Assert.True(WaitFor(() => !Shows("Cutscene/"), 20));
		Assert.True(Shows("Container_Map/Panel_Mapscroll"));
		Assert.Empty(Engine.Errors);
	}

	/// <summary>Opens the park from the map; the royal scenes play on any day.</summary>
	private void VisitPark()
	{
		// The wait lets any royal cutscene start before the caller checks for it.
		Play("click " + Map + "Panel_Mapscroll/WorldMap/commons00", "wait 2");
	}

	[Fact]
	public void TheKingGetsHisCrystalsAndTheQueenHerGold()
	{
		NewGame(Constants.UnlockId.Unlock_Park, Constants.UnlockId.Unlock_King);
		VisitPark();
		Assert.Equal("[king00]", Text("Cutscene/GenericCustomer"));
		// The quest unlock lands when the king's scene ends, so the test polls for it instead of
		// checking right away.
		Assert.True(WaitFor(() => Player.IsQuestUnlocked(Constants.UnlockId.unlock_crystal_info), 30));
		Assert.Contains("Four Crystals", Text(Front + "Container_MessageOverlay/Message"));
		Assert.True(WaitFor(() => !Shows("Cutscene/"), 2));
		// The four crystals brought back from the cave.
		foreach (string c in new[] { "earth", "fire", "wind", "water" })
		{
			// Puts one of each crystal into storage and unlocks the four obtain steps, the state
			// the king's second scene needs.
			Player.AddItemToStorage(c + "_crystal00", 1);
		}
		foreach (Constants.UnlockId id in new[] { Constants.UnlockId.obtain_crystal_1, Constants.UnlockId.obtain_crystal_2, Constants.UnlockId.obtain_crystal_3, Constants.UnlockId.obtain_crystal_4 })
		{
			Player.Unlock(id);
		}
		VisitPark();
		Assert.Equal("[king00]", Text("Cutscene/GenericCustomer"));
		Assert.True(WaitFor(() => Player.IsQuestUnlocked(Constants.UnlockId.finish_kings_quest), 30));
		// The king takes the crystals: the water crystal count falls to 0.
		Assert.Equal(0, Player.GetStoredItemQuantity("water_crystal00"));
		// Finishing the king's quest leaves his affinity at exactly 9.
		Assert.Equal(9f, Player.GetAffinityPoints("king00"));
		Assert.True(WaitFor(() => !Shows("Cutscene/"), 2));

		Player.Unlock(Constants.UnlockId.Unlock_Queen);
		VisitPark();
		Assert.Equal("[queen00]", Text("Cutscene/GenericCustomer"));
		Assert.True(WaitFor(() => Player.IsQuestUnlocked(Constants.UnlockId.unlock_spaceship_info), 30));
		Assert.True(WaitFor(() => !Shows("Cutscene/"), 2));
		// She only comes back once the gold for her ship is there.
		VisitPark();
		// Without the gold her scene does not play. The town stays on screen, so BackButton
		// returns to the map before the next visit.
		Assert.False(Shows("Cutscene/"));
		Play("click " + Town + "BackButton");
		Player.AddGold(500000);
		long gold = Player.GetGold();
		VisitPark();
		Assert.Equal("[queen00]", Text("Cutscene/GenericCustomer"));
		Assert.True(WaitFor(() => Player.IsQuestUnlocked(Constants.UnlockId.finish_queens_quest), 30));
		// Exactly 500000 gold is taken when the queen's quest finishes.
		Assert.Equal(gold - 500000, Player.GetGold());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void ThePollsterAsksAPollThatCountsOnceAnswered()
	{
		OpenShop();
		Player.Unlock(Constants.UnlockId.Unlock_Pollster);
		// Two popups are closed here before the pollster is spawned.
		Play("click " + Bottom + "StartSelling", "wait 1", "click " + Front + "Container_Reveal/Popup/OkButton", "click " + Front + "Container_Reveal/Popup/OkButton");
		GuiGlobals.Instance.GenerateAffinityCharacter(Constants.HeroClass.Pollster, Constants.Gender.Female);
		Assert.True(WaitFor(() => GuiGlobals.Instance.IsPaused(), 20));
		Play("click World/Characters/pollster00", "wait 1");
		string toggle = Front + "Container_SimpleToggleMessage/";
		Assert.Equal("\"Which colour should the town's new banners be?\"", Text(toggle + "Message"));
		Assert.Equal("\"Red\"", Text(toggle + "Option1/Label"));
		// OK stays disabled until an option is chosen.
		Assert.Equal("(button disabled)", Text(toggle + "OkButton"));
		Assert.True(GuiGlobals.Instance.IsPaused());
		// Choosing Option2 shows its reply and hides the options. The choice is only recorded once
		// OK is clicked.
		Play("click " + toggle + "Option2");
		Assert.Equal("\"Calm and classic. Noted!\"", Text(toggle + "Message"));
		Assert.False(Shows(toggle + "Option1"));
		Assert.False(Player.IsChoiceUnlocked("poll_color"));
		Play("click " + toggle + "OkButton");
		Assert.False(Shows(toggle));
		Assert.True(Player.IsChoiceUnlocked("poll_color"));
		// After this answer, GetPollsLeft reports 2.
		Assert.Equal(2, DataGlobals.Instance.GetPollsLeft());
		// Closing the poll ends the pause that the pollster's arrival started.
		Assert.False(GuiGlobals.Instance.IsPaused());
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void EachMessageClosesWithItsOwnCallback()
	{
		OpenShop();
		GuiGlobals g = GuiGlobals.Instance;
		System.Collections.Generic.List<string> log = new System.Collections.Generic.List<string>();
		// A callback that shows the message again keeps the new callback.
		g.ShowSimpleMessage("one", true, () => { log.Add("simple"); g.ShowSimpleMessage("two", true, () => log.Add("again")); });
		Play("click " + Front + "Container_SimpleMessage/BackButton");
		Assert.Equal("\"two\"", Text(Front + "Container_SimpleMessage/Message"));
		Play("click " + Front + "Container_SimpleMessage/OkButton");
		Assert.False(Shows("Container_SimpleMessage"));

		// Custom labels replace the button texts; BackButton runs the second callback, logging
		// "no".
		g.ShowSimpleOptionMessage("sure?", "Yes", "Nope", true, () => log.Add("ok"), () => log.Add("no"));
		Assert.Equal("\"Nope\"", Text(Front + "Container_SimpleOptionMessage/BackButton/Label"));
		Play("click " + Front + "Container_SimpleOptionMessage/BackButton");
		// The overload without labels gives the back button the default "No".
		g.ShowSimpleOptionMessage("sure?", true, () => log.Add("ok"), () => log.Add("no"));
		Assert.Equal("\"No\"", Text(Front + "Container_SimpleOptionMessage/BackButton/Label"));
		Play("click " + Front + "Container_SimpleOptionMessage/OkButton");

		// Like the other windows here, the less simple message pauses the game while it shows.
		g.ShowLessSimpleMessage("less", "chest00", "Title", true, () => log.Add("less"));
		Assert.True(g.IsPaused());
		Play("click " + Front + "Container_LessSimpleMessage/OkButton");

		g.ShowInputMessage("Name?", "Bob", true, n => log.Add("input " + n));
		// The typed name replaces the default "Bob", and the callback receives it.
		Play("type " + Front + "Container_SimpleInputMessage/Name/Label Alice", "click " + Front + "Container_SimpleInputMessage/OkButton");

		g.ShowMessageOverlay("hint", true, () => log.Add("overlay"), true);
		Play("click " + Front + "Container_MessageOverlay/BackButton");

		// The title comes from the mission id: mission01 shows "Gem Hunt". BackButton runs the
		// decline callback, logging "stay".
		g.ShowMissionMessage("mission01", "face_elsa", "Rough Gem x2", () => log.Add("go"), () => log.Add("stay"));
		Assert.Equal("\"Gem Hunt\"", Text(Front + "Container_MissionMessage/Title"));
		Play("click " + Front + "Container_MissionMessage/BackButton");

		g.ShowSimpleToggleMessage("poll_food", "Q?", "A", "a!", "B", "b!", "Poll", "face_pollster", (id, n) => log.Add(id + " " + n));
		// Closing with Back after picking Option1 still calls back with the poll id and option
		// number 1.
		Play("click " + Front + "Container_SimpleToggleMessage/Option1", "click " + Front + "Container_SimpleToggleMessage/BackButton");

		// The log holds one entry per closed window, in call order, plus "again" from the re-shown
		// message.
		Assert.Equal(new[] { "simple", "again", "no", "ok", "less", "input Alice", "overlay", "stay", "poll_food 1" }, log);
		// No front-layer window is left open, apart from the reveal container.
		Assert.DoesNotContain(Screen(), l => l.StartsWith(Front) && !l.StartsWith(Front + "Container_Reveal"));
		Assert.Empty(Engine.Errors);
	}

	[Fact]
	public void TheCalendarListsTheMonthAndNewDaysBringSpecialEvents()
	{
		OpenShop();
		Play("click UI Root/Camera/Container_Top/PanelTopMenu/Date");
		// The calendar lists the month's days with their scheduled entries, among them a payment
		// on day 7.
		Assert.Contains("Day 7: payment00", Text(Front + "Container_SimpleMessage/Message"));
		Play("click " + Front + "Container_SimpleMessage/OkButton");
		// Once Tilda is a close friend, each new day may roll a special event, announced on the top panel.
		Player.PassDays(1);
		// Before the merchant unlocks, a new day brings no event label.
		Assert.False(Shows("PanelTopMenu/Event/Label"));
		Player.Unlock(Constants.UnlockId.Unlock_Merchant);
		Player.Unlock(Constants.UnlockId.Merchant_Affinity_8);
		int days = 0;
		// Events are rolled at random, so the test tries up to 20 days; days below 20 means one
		// appeared.
		while (days < 20 && !Shows("PanelTopMenu/Event/Label"))
		{
			Player.PassDays(1);
			days++;
		}
		Assert.True(days < 20);
		Assert.True(GuiGlobals.Instance.IsEventEvaluated());
		Assert.Contains("!", Text("UI Root/Camera/Container_Top/PanelTopMenu/Event/Label"));
		// a shorter day closes the shop early
		while (Player.CheckSpecialEventPrices("shorter_days") == 0)
		{
			Player.RandomizeSpecialEvent();
		}
		// The shorter day brings the day length below 60 seconds.
		Assert.True(Player.GetDayLengthInSeconds() < 60);
		Assert.Empty(Engine.Errors);
	}
}
