using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Starts a fresh game through the console host, with its own data folder, and plays it by the
/// host's typed commands.
/// </summary>
public abstract class GameTest : IDisposable
{
	protected GameHost Host;
	protected readonly StringWriter Output = new StringWriter();
	protected readonly string DataFolder;

	protected const string StartMenu = "UI Root/Camera/Container_Menu/Container_Start/Grid/";
	protected const string Create = "UI Root/Camera/Container_Menu/Container_CreateCharacter/";
	protected const string Map = "UI Root/Camera/Container_Menu/Container_Map/";
	protected const string Town = Map + "Panel_TownMap/";
	protected const string Top = "UI Root/Camera/Container_Top/PanelTopMenu/";
	protected const string Bottom = "UI Root/Camera/Container_Bottom/PanelBottomMenu/Grid/";
	protected const string Center = "UI Root/Camera/Container_Center/";
	protected const string Items = Center + "Container_SelectItemMenu/Panel_ItemScrollview/Grid/";
	protected const string Front = "UI Root/Camera/Container_Front/";
	protected const string Fixtures = "World/New Game Object/Fixtures/";

	protected static PlayerGlobals Player
	{
		get { return PlayerGlobals.Instance; }
	}

	protected GameTest()
	{
		DataFolder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
		Engine.DataPath = DataFolder;
		Engine.Seed(1);
		Restart();
	}

	/// <summary>
	/// The game's singletons and counters are static; cleared, each test starts as a new process
	/// would, and one test's badges, flags and fixture numbers cannot reach the next.
	/// </summary>
	private static void _ClearGameStatics()
	{
		foreach (Type type in typeof(PlayerGlobals).Assembly.GetTypes())
		{
			foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			{
				if (!field.IsLiteral && !field.IsInitOnly)
				{
					field.SetValue(null, field.FieldType.IsValueType ? Activator.CreateInstance(field.FieldType) : null);
				}
			}
		}
	}

	/// <summary>Starts the game (again, after a quit) on the test's data folder, as a new process would.</summary>
	protected void Restart()
	{
		Engine.Reset();
		_ClearGameStatics();
		Host = new GameHost(Output);
		Host.Start();
	}

	/// <summary>Runs typed commands, one a line, and returns what they printed.</summary>
	protected string Play(params string[] commands)
	{
		Output.GetStringBuilder().Clear();
		foreach (string command in commands)
		{
			Host.Execute(command);
		}
		return Output.ToString();
	}

	protected List<string> Screen()
	{
		return GameHost.ScreenLines();
	}

	protected bool Shows(string pathPart)
	{
		return Screen().Any(l => l.Contains(pathPart));
	}

	/// <summary>What the object at exactly this path shows, or null when it is not on screen.</summary>
	protected string Text(string path)
	{
		string line = Screen().FirstOrDefault(l => l.StartsWith(path + ": "));
		return line == null ? null : line.Substring(path.Length + 2);
	}

	/// <summary>Runs the game half a second at a time until the condition holds or the time is up.</summary>
	protected bool WaitFor(Func<bool> condition, float seconds)
	{
		for (float t = 0f; t < seconds && !condition(); t += 0.5f)
		{
			Play("wait 0.5");
		}
		return condition();
	}

	/// <summary>Clicks away the reveals, tips and messages that stack up on the way.</summary>
	protected void Dismiss()
	{
		string[] oks = { "Container_Reveal/Conversation/OkButton", "Container_Reveal/Popup/OkButton", "Container_LessSimpleMessage/OkButton", "Container_SimpleMessage/OkButton" };
		for (int i = 0; i < 20; i++)
		{
			string ok = oks.FirstOrDefault(p => GameHost.Find(Front + p) != null && GameHost.Find(Front + p).activeInHierarchy);
			if (ok == null)
			{
				return;
			}
			Play("click " + Front + ok, "wait 0.5");
		}
	}

	/// <summary>
	/// Unlocks as the game's quests do (PlayerGlobals.Unlock), clicks the reveals away and, in a
	/// shop, has the bottom panel re-read its unlocks as the next setup phase would.
	/// </summary>
	protected void Unlock(params Constants.UnlockId[] ids)
	{
		foreach (Constants.UnlockId id in ids)
		{
			Assert.True(Player.Unlock(id));
		}
		Dismiss();
		if (GuiGlobals.Instance.IsWorldStarted())
		{
			GuiGlobals.Instance.RefreshBottomPanel();
		}
	}

	/// <summary>A new game (the name left as drawn) with the given quests done, on the world map.</summary>
	protected void NewGame(params Constants.UnlockId[] unlocks)
	{
		Play("click " + StartMenu + "NewGame", "click " + Create + "Done", "wait 2");
		Unlock(unlocks);
		Assert.True(GuiGlobals.Instance.IsOnWorldMap());
	}

	/// <summary>NewGame, then Maple Town's shop front bought and named, the shop entered in its setup phase.</summary>
	protected void OpenShop(params Constants.UnlockId[] unlocks)
	{
		NewGame(unlocks);
		Play("click " + Map + "Panel_Mapscroll/WorldMap/world00", "wait 1");
		Dismiss();
		Play("click " + Town + "Purchase", "wait 1", "click " + Front + "Container_SimpleInputMessage/OkButton", "wait 2");
		Dismiss();
		Assert.True(GuiGlobals.Instance.IsWorldStarted() && GuiGlobals.Instance.IsSetupMode());
	}

	/// <summary>From the shop's setup phase back to the world map, confirmed.</summary>
	protected void LeaveShop()
	{
		Play("click " + Bottom + "WorldMap", "wait 1", "click " + Front + "Container_SimpleOptionMessage/OkButton", "wait 2");
		Dismiss();
		Assert.True(GuiGlobals.Instance.IsOnWorldMap());
	}

	/// <summary>
	/// Starts the selling day. The hint about starred customers is marked seen: it holds the shop
	/// until one is clicked.
	/// </summary>
	protected void StartSelling()
	{
		Player.CompleteTutorial("special_characters");
		Play("click " + Bottom + "StartSelling", "wait 1");
		Dismiss();
		Assert.False(GuiGlobals.Instance.IsSetupMode());
		Assert.False(GuiGlobals.Instance.IsPaused());
	}

	/// <summary>Buys a fixture from the build menu; it appears at cell (0,0) until placed.</summary>
	protected void StartBuilding(string id)
	{
		Play("click " + Bottom + "Build", "click " + Center + "Container_BuildMenu/Panel_BuildScrollview/Grid/" + id);
	}

	/// <summary>The name of the shop's nth wooden shelf (fixtures are numbered across games).</summary>
	protected string Shelf(int n)
	{
		return GameHost.Find(Fixtures).transform.Cast<Transform>().Where(t => t.name.StartsWith("shelf00_")).ElementAt(n).name;
	}

	/// <summary>The path of the first starred customer on screen (of the given id), or null.</summary>
	protected string StarredCustomer(string id = "")
	{
		string star = Screen().FirstOrDefault(l => l.StartsWith("World/Characters/" + id) && l.Contains("/Star:"));
		return star == null ? null : star.Substring(0, star.IndexOf("/Star:"));
	}

	/// <summary>Waits up to the given seconds for the starred customer and clicks it.</summary>
	protected void ClickStarred(string id, float seconds)
	{
		Assert.True(WaitFor(() => StarredCustomer(id) != null, seconds), "no starred " + id + " came");
		Play("click " + StarredCustomer(id), "wait 1");
	}

	public void Dispose()
	{
		Engine.Reset();
		try { Directory.Delete(DataFolder, true); } catch (IOException) { }
	}
}
