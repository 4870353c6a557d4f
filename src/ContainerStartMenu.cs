using UnityEngine;

/// <summary>
/// Title screen: new game, load game and settings. It sits on GuiGlobals' stack, so the world map
/// closes it once a game starts, while the slot list opens on top of it and goes back to it.
/// </summary>
public class ContainerStartMenu : BaseWindow
{
	public override void _OnAwake()
	{
		_AddButton("Grid/NewGame", "New Game", _OnNewGameClick);
		_AddButton("Grid/LoadGame", "Load Game", _OnLoadGameClick);
		_AddButton("Grid/Settings", "Settings", _OnSettingsClick);

		base._OnAwake();
		// nothing to go back to
		_backButton.gameObject.SetActive(false);
	}

	public override void _OnOpen()
	{
		// The overlay holds the settings window; the top panel (gold, date) waits for a game.
		GuiGlobals.Instance.ShowOverlayUI(true);
		GuiGlobals.Instance.HideTopPanel();
		GuiGlobals.Instance.AddToStack(this);
		base._OnOpen();
	}

	private void Update()
	{
		// The slot list's Back shows the top panel, which waits for a game.
		GuiGlobals.Instance.HideTopPanel();
	}

	private void _OnNewGameClick()
	{
		GuiGlobals.Instance.RemoveFromStack(this);
		GuiGlobals.Instance.ShowCharacterCreation();
	}

	private void _OnLoadGameClick()
	{
		// Cloud saves are copied into the save folder first, so the slot list shows them.
		foreach (string file in HelperGlobals.Instance.GetCloudSaves().Keys)
		{
			HelperGlobals.Instance.LoadFromSteamCloud(file);
		}
		GuiGlobals.Instance.OpenLoadData();
	}

	private void _OnSettingsClick()
	{
		BaseWindow settings = GuiGlobals.Instance.GetUICameraTransform().Find("Container_Top/SettingsWindow").GetComponent<SettingsWindow>();
		settings.Open();
		GuiGlobals.Instance.AddToStack(settings);
	}
}
