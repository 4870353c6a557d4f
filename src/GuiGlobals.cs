/*
 * Acts as the single access point through which game code opens, closes and updates UI panels,
 * plays audio and steers the shop world. Init must run first: it caches the UI camera, the extra
 * camera, the music controller and every panel component found under fixed child paths. The world
 * controller is looked up only when a shop, ending scene or contest starts, and many calls
 * dereference it without a check. A stack of open windows is shared by the message helpers and the
 * close-all logic. A mode value and a setup flag gate pausing, menus and event handling. Calendar
 * events are filtered per month, one per day.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;


public class GuiGlobals
{
	/// <summary>
	/// Cached audio switches: ToggleMusic and ToggleSound store the requested state here and
	/// forward it to the music controller only when one exists, so the getters can report a state
	/// even before Init.
	/// </summary>
	private bool			_isSoundOn = true;
	private bool			_isMusicOn = true;
	/// <summary>
	/// ToggleFullscreen compares each request against this cached value rather than against the
	/// screen's real state, so a request equal to it returns early and changes nothing.
	/// </summary>
	private bool			_isFullscreen = true;
	/// <summary>
	/// Current interaction mode, written only through SetMode. UnpauseShop refuses to run in None
	/// or Edit, ShowDayEndMenu treats Contest specially, ShowInventoryMenu closes all windows only
	/// in None, and IsActionAllowedMode rejects Polish and Upgrade.
	/// </summary>
	private Constants.MenuButton	_mode = Constants.MenuButton.None;

	/// <summary>
	/// Transform of the main UI camera; every panel lookup in _Initialize searches below it, so it
	/// must be set before that step.
	/// </summary>
	private Transform			_cameraTransform = null;
	private Camera				_camera = null;
	private Camera				_extraCamera = null;
	/// <summary>
	/// Resolved from the UI camera's parent in Init, so that parent must carry a
	/// PersistentController component; overlay visibility, event evaluation and daytime queries all
	/// go through it.
	/// </summary>
	private PersistentController	_persistentController = null;
	/// <summary>
	/// Stays null until StartShop, StartEndingScene or StartDecorationContest finds the "/World"
	/// object. IsWorldStarted only tests this for null, and most world calls here use it without a
	/// check, so they throw if no shop has started.
	/// </summary>
	private WorldController			_worldController = null;
	private NetworkController			_networkController = null;

	/// <summary>
	/// Set true only at the end of _Initialize, after every panel lookup succeeded; a failed lookup
	/// throws before this line, so the flag stays false.
	/// </summary>
	private bool				_isGuiInit = false;
	/// <summary>
	/// Mirrors the last PauseShop or UnpauseShop call; IsPaused reports true anyway while no world
	/// controller exists.
	/// </summary>
	private bool				_isPaused = false;
	/// <summary>
	/// True while the shop is in setup: set by StopWorld, the three Suspend paths and
	/// DisableWorldMapButton, cleared only by StartWorld. It blocks UnpauseShop and is required by
	/// ShowBulkBinMenu and ShowSellablesMenu.
	/// </summary>
	private bool				_isSetup = false;

	/// <summary>
	/// Windows opened through the message and menu helpers, pushed once each by AddToStack.
	/// CloseAllWindows drains it and RemoveFromStack takes out one entry. Menus opened without
	/// AddToStack, such as the crafting or merchant menu, are not tracked here and so are not
	/// closed by CloseAllWindows.
	/// </summary>
	private Stack				_windows = null;
	// camera ui elements
	private PanelTopMenu			_panelTopMenu = null;
	private PanelBottomMenu			_panelBottomMenu = null;
	private ContainerStartMenu		_containerStartMenu = null;
	private ContainerMapScroll		_containerWorldMap = null;
	private ContainerGameData		_containerGameData = null;
	private ContainerCreateCharacter	_containerCreateCharacter = null;
	// build fixtures stuff
	private ContainerBuildOverlap	_containerBuildOverlap = null;
	private ContainerBuildMenu		_containerBuildMenu = null;
	private ContainerSelectItemMenu	_containerSellablesMenu = null;	// All infinity sellables are loaded here
	private ContainerSelectCraftMenu	_containerCraftablesMenu = null;	// All crafted items are loaded here
	private ContainerActionMenu		_containerActionMenu = null;
	private ContainerCraftingMenu	_containerCraftingMenu = null;
	private ContainerMerchantMenu	_containerMerchantMenu = null;
	private ContainerDecorateMenu	_containerDecorateMenu = null;
	private ContainerTrainingMenu	_containerTrainingMenu = null;
	private ContainerClosetMenu		_containerClosetMenu = null;
	private ContainerCollectionsPane	_containerCollectionsPane = null;
	private ContainerUpgrade		_containerUpgrade = null;
	private ContainerDayEnd			_containerDayEnd = null;
	private ContainerFurnishMenu		_containerFurnishMenu = null;
    private ContainerBankMenu _containerBankMenu = null;
    private ContainerSelectWorld _containerSelectWorld = null;
	private ContainerSelectManager	_containerSelectManager = null;
	// bulk bins
	private ContainerBulkBinInventory	_containerBinInventory = null;
	// messages
	private ContainerSimpleMessage	_containerSimpleMessage = null;
	private ContainerSimpleOptionMessage	_containerSimpleOptionMessage = null;
	private ContainerEndingOptionMessage	_containerEndingOptionMessage = null;
    private ContainerMissionMessage _containerMissionMessage = null;
	private ContainerLessSimpleMessage	_containerLessSimpleMessage = null;
	private ContainerSimpleToggleMessage	_containerSimpleToggleMessage = null;
	private ContainerMessageOverlay	_containerMessageOverlay = null;
	private ContainerInputMessage	_containerInputMessage = null;
	private ContainerReveal			_containerReveal = null;
	private ContainerTooltip		_containerTooltip = null;
	// puzzle phase stuff
	private ContainerPuzzleMenu		_containerPuzzleMenu = null;
	private ContainerPuzzleUI		_containerPuzzleUI = null;
	// camera extra UI elements
	private ButtonExtraTooltip		_buttonTooltip = null;
	private StoryTextTooltip		_storyTooltip = null;
	private Gui2DCamera				_container2DUI = null;
	// audio junk
	private MusicController			_musicController = null;

	// active item id
	private string					_currentBuildId = null;

	#region Singleton
	/// <summary>
	/// Created lazily on first access to Instance; the instance has no cameras or panels until Init
	/// is called on it.
	/// </summary>
	private static GuiGlobals instance = null;
    public static GuiGlobals Instance
    {
		get {
			if (instance == null) {
				instance = new GuiGlobals();
			}
            return instance;
        }
    }

    #endregion

    #region Init
    /// <summary>
    /// Requires the camera transform to have a Camera component and a parent holding a
    /// PersistentController, and the extra camera to carry a Gui2DCamera. _Initialize runs last
    /// because it searches below both cameras set here.
    /// </summary>
    public void Init(Transform camera, Camera extraCamera, Transform musicObject)
	{
		_cameraTransform = camera;
		// GetComponent returns null if the component is missing, which only surfaces later when
		// the camera is used.
		_camera = _cameraTransform.GetComponent<Camera>();
		_persistentController = _cameraTransform.parent.GetComponent<PersistentController>();

		_extraCamera = extraCamera;
		// The 2D UI component drives fade transitions, floating text and particle effects, and it
		// is also destroyed in DestroyUndestroyables.
		_container2DUI = _extraCamera.transform.GetComponent<Gui2DCamera>();

        _musicController = musicObject.GetComponent<MusicController>();

		// find all scripted ui elements
		_Initialize();
	}

	// called after data and objects are fully loaded
	private void _Initialize()
	{
		// clear window stack
		_windows = new Stack();
		//
		// setup camera menu
		//
		Transform cameraMenu = _cameraTransform.Find("Container_Top");
		// Transform.Find returns null when a child path is missing, so any renamed child makes the
		// GetComponent call that follows throw, and _isGuiInit is never set.
		_panelTopMenu = cameraMenu.Find("PanelTopMenu").GetComponent<PanelTopMenu>();
		// The same local is reused for each parent container; each lookup below is relative to the
		// container last assigned to it.
		cameraMenu = _cameraTransform.Find("Container_Menu");
		_containerStartMenu = cameraMenu.Find("Container_Start").GetComponent<ContainerStartMenu>();
		_containerWorldMap = cameraMenu.Find("Container_Map").GetComponent<ContainerMapScroll>();
		_containerGameData = cameraMenu.Find("Container_GameData").GetComponent<ContainerGameData>();
		_containerCreateCharacter = cameraMenu.Find("Container_CreateCharacter").GetComponent<ContainerCreateCharacter>();
		//
		// setup camera bottom ui
		//
		Transform cameraUi = _cameraTransform.Find("Container_Bottom");
		_panelBottomMenu = cameraUi.Find("PanelBottomMenu").GetComponent<PanelBottomMenu>();
		_containerBuildOverlap = cameraUi.Find("ContainerBuildOverlap").GetComponent<ContainerBuildOverlap>();
        _containerPuzzleMenu = cameraUi.Find("ContainerPuzzleMenu").GetComponent<ContainerPuzzleMenu>();
		//
		// setup center ui - build menu
		//
		cameraUi = _cameraTransform.Find("Container_Center");
		_containerBuildMenu = cameraUi.Find("Container_BuildMenu").GetComponent<ContainerBuildMenu>();
		_containerActionMenu = cameraUi.Find("Container_ActionMenu").GetComponent<ContainerActionMenu>();
		_containerSellablesMenu = cameraUi.Find("Container_SelectItemMenu").GetComponent<ContainerSelectItemMenu>();
		_containerCraftablesMenu = cameraUi.Find("Container_SelectCraftMenu").GetComponent<ContainerSelectCraftMenu>();
        _containerCraftingMenu = cameraUi.Find("Container_CraftingMenu").GetComponent<ContainerCraftingMenu>();
		_containerMerchantMenu = cameraUi.Find("Container_MerchantMenu").GetComponent<ContainerMerchantMenu>();
		_containerDecorateMenu = cameraUi.Find("Container_DecorateMenu").GetComponent<ContainerDecorateMenu>();
		_containerTrainingMenu = cameraUi.Find("Container_TrainingMenu").GetComponent<ContainerTrainingMenu>();
		_containerClosetMenu = cameraUi.Find("Container_Trunk").GetComponent<ContainerClosetMenu>();
		_containerFurnishMenu = cameraUi.Find("Container_FurnishMenu").GetComponent<ContainerFurnishMenu>();
		_containerBankMenu = cameraUi.Find("Container_BankMenu").GetComponent<ContainerBankMenu>();
		_containerSelectManager = cameraUi.Find("Container_SelectManager").GetComponent<ContainerSelectManager>();
		_containerBinInventory = cameraUi.Find("Container_BulkBinInventory").GetComponent<ContainerBulkBinInventory>();
		_containerCollectionsPane = cameraUi.Find("Container_CollectionsPane").GetComponent<ContainerCollectionsPane>();
		_containerUpgrade = cameraUi.Find("Container_Upgrade").GetComponent<ContainerUpgrade>();
        _containerPuzzleUI = cameraUi.Find("Container_PuzzleUI").GetComponent<ContainerPuzzleUI>();
		//
		// setup center ui - messages
		//
		cameraUi = _cameraTransform.Find("Container_Front");
		_containerSimpleMessage = cameraUi.Find("Container_SimpleMessage").GetComponent<ContainerSimpleMessage>();
		_containerSimpleOptionMessage = cameraUi.Find("Container_SimpleOptionMessage").GetComponent<ContainerSimpleOptionMessage>();
		_containerEndingOptionMessage = cameraUi.Find("Container_EndingOptionMessage").GetComponent<ContainerEndingOptionMessage>();
        _containerMissionMessage = cameraUi.Find("Container_MissionMessage").GetComponent<ContainerMissionMessage>();
		_containerLessSimpleMessage = cameraUi.Find("Container_LessSimpleMessage").GetComponent<ContainerLessSimpleMessage>();
		_containerSimpleToggleMessage = cameraUi.Find("Container_SimpleToggleMessage").GetComponent<ContainerSimpleToggleMessage>();
		_containerMessageOverlay = cameraUi.Find("Container_MessageOverlay").GetComponent<ContainerMessageOverlay>();
		_containerInputMessage = cameraUi.Find("Container_SimpleInputMessage").GetComponent<ContainerInputMessage>();
		_containerSelectWorld = cameraUi.Find("Container_SelectWorld").GetComponent<ContainerSelectWorld>();
		_containerReveal = cameraUi.Find("Container_Reveal").GetComponent<ContainerReveal>();
		_containerDayEnd = cameraUi.Find("Container_DayEnd").GetComponent<ContainerDayEnd>();
		_containerTooltip = cameraUi.Find("Container_Tooltip").GetComponent<ContainerTooltip>();
		//
		// find extra ui element scripts
		//
		Transform extraUi = _extraCamera.transform;
		_buttonTooltip = extraUi.Find("Tooltip").GetComponent<ButtonExtraTooltip>();
		_storyTooltip = extraUi.Find("StoryText").GetComponent<StoryTextTooltip>();
		//
		// set init flag
		//
		Debug.Log("*********GUI Initialized*********");
		// Marks the point after which the panel fields are non-null and the show and hide helpers
		// can be called.
		_isGuiInit = true;
	}

	public bool IsGuiInit()
	{
		return _isGuiInit;
	}
	//# do all puzzle stuff
	public void HideUIForPuzzle()
	{
		// Closes the start menu and the bottom panel; the top panel and overlay are handled
		// separately by ShowPuzzleUI.
		_containerStartMenu.Close();
		_panelBottomMenu.Close();
	}
    public void ShowEndEarlyTutorial()
    {
        // Forwards straight to the bottom panel; nothing here changes.
        _panelBottomMenu.EndEarlyTutorial();
    }
    public void DisableWorldMapButton()
    {
        // Besides disabling the button, this enters setup and pauses the shop, so a later
        // UnpauseShop does nothing until StartWorld clears the setup flag.
        _panelBottomMenu.DisableWorldMapButton();
        _isSetup = true;
        PauseShop();
    }

    public Transform GetUICameraTransform()
	{
		return _cameraTransform;
	}

	public Camera GetUICamera()
	{
		return _camera;
	}

	public Camera GetExtraCamera()
	{
		return _extraCamera;
	}

	public void AddToStack(BaseWindow newWin)
	{
		// Contains keeps each window on the stack at most once, so reopening an already tracked
		// window does not add a second entry.
		if (!_windows.Contains(newWin))
		{
			_windows.Push( newWin );
		}
	}

	// returns whether or not the specified window was in the stack
	public bool RemoveFromStack(BaseWindow win)
	{
		// Before Init the stack does not exist yet, so this reports the window as not open instead
		// of throwing.
		if (_windows == null)
		{
			return false;
		}
		bool windowIsOpen = false;
		// Windows above the target are parked here and pushed back afterwards, so the rest of the
		// stack keeps its order. Example: stack A, B, C with C on top; removing A pops C then B
		// into this stack, closes A, then pushes B and then C back, leaving B under C.
		Stack tempStack = new Stack();
		BaseWindow currWin = null;
		while (_windows.Count > 0)
		{
			currWin = (BaseWindow) _windows.Pop();
			if (currWin == win)
			{
				// Only the matched window is closed; if it is not found the whole stack is
				// restored unchanged and false is returned.
				currWin.Close();
				windowIsOpen = true;
				break;
			}
			else
			{
				tempStack.Push(currWin);
			}
		}
		while (tempStack.Count > 0)
		{
			currWin = (BaseWindow) tempStack.Pop();
			_windows.Push(currWin);
		}
		return windowIsOpen;
	}

	public void CloseAllWindows()
	{
		if (_windows == null)
		{
			return;
		}
		// Every entry is popped, but only windows whose game object is still active get Close, so
		// windows already hidden elsewhere are dropped without a second close.
		while (_windows.Count > 0)
		{
			BaseWindow currWin = (BaseWindow) _windows.Pop();
			if (currWin != null && currWin.gameObject.activeSelf)
			{
				currWin.Close();
			}
		}
		// The tooltip is not on the stack, so it is hidden here explicitly once all windows are
		// closed.
		if( this._containerTooltip != null )
		{
			this._containerTooltip.ForceHide();
		}
	}

	public int GetNumOpenWindows()
	{
		if (_windows == null)
		{
			return 0;
		}
		// Counts only windows pushed through AddToStack, not every visible panel.
		return _windows.Count;
	}

    // File Interactions--------------------------
	public void ShowStartMenu()
	{
        // The bottom panel is hidden first so it does not show over the start menu.
        if (_panelBottomMenu != null)
		{
			_panelBottomMenu.Close();
		}
		_containerStartMenu.Open();
	}

	public void OpenLoadData()
	{
		// Hides the top panel and the overlay before the game data screen opens in load mode;
		// HideGameFiles undoes both.
		HideTopPanel();
		ShowOverlayUI(false);
		_containerGameData.Open(Constants.GameData.Load);
	}

	public void OpenSaveData()
	{
		HideTopPanel();
		ShowOverlayUI(false);
		// Same screen as OpenLoadData, opened in save mode.
		_containerGameData.Open(Constants.GameData.Save);
	}

	//first time back
	public void HideGameFiles()
	{
		// Closes the game data screen and brings back the top panel and the overlay that the load
		// and save openers hid.
		_containerGameData.Close();
		ShowTopPanel();
		ShowOverlayUI(true);
	}

	public void ShowTopPanel()
	{
		_panelTopMenu.gameObject.SetActive(true);
	}

	public void HideTopPanel()
	{
		_panelTopMenu.gameObject.SetActive(false);
	}

	public void RestartGameDemo()
	{
		// Shows a closing message whose close callback restarts the game, so the restart happens
		// only after the player dismisses it.
		Instance.ShowSimpleMessage
		(
			string.Format("[00ff99]THANKS FOR PLAYING![-]\n\n" +
				"You've reached the end of the demo. Your participation is greatly appreciated! " +
				"Please send comments/suggestions/bugs to [E68F8F]contact@shop-studio.example[-] :)"),
			true, new VoidCallback(RestartGame)
		);
	}

	public void RestartGameFromGameOver()
	{
		// Both restart methods delegate to the same forced restart on the game data screen.
		_containerGameData.ForceRestart();
	}

	public void RestartGame()
	{
		_containerGameData.ForceRestart();
	}

	public void DestroyUndestroyables()
	{
		// Windows are closed before the persistent controller and the 2D UI are torn down, because
		// closing may still touch them.
		CloseAllWindows();
		_persistentController.DestroyYoSelf();
		_container2DUI.DestroyYoSelf();
	}

	public void ForceLoadAutosave()
	{
		// StopWorld dereferences the world controller, so this needs a started shop. It puts the
		// world into setup and pauses it before the autosave is loaded.
		StopWorld(false, true);
		_containerGameData.ForceLoadAutosave();
	}

	//first time
	public void ShowCharacterCreation()
	{
		_panelBottomMenu.Close();
		_containerCreateCharacter.Open();
	}

	public void ShowWorldMap()
	{
		// Clears every tracked window and the bottom panel before the map opens, then restores the
		// top panel and overlay and switches to menu music.
		CloseAllWindows();
		_panelBottomMenu.Close();
		_containerWorldMap.Open();
		ShowTopPanel();
		ShowOverlayUI(true);
        instance.PlayMusic(Constants.Music.MENU);
       
        // The bool result is discarded here; the call is made only for whatever the persistent
        // controller does inside it.
        CheckPreemptiveExit();
	}
    public void DarkestPlz()
    {
        _worldController.DarkestPlz();
    }

    public bool CheckPreemptiveExit()
    {
        return _persistentController.CheckPreemptiveExit();

    }

    public void HideWorldMap()
	{
		_containerWorldMap.Close();
	}

	public bool IsOnWorldMap()
	{
		// Before Init the map field is null, so this answers false rather than throwing.
		if (_containerWorldMap == null)
		{
			return false;
		}
		// Map visibility is read straight from its game object's active state.
		return _containerWorldMap.gameObject.activeSelf;
	}

	public string GetShopName()
	{
		return _containerWorldMap.GetShopName();
	}

	public void UpdatePrepareBuffText()
	{
		_containerWorldMap.UpdatePrepareBuffText();
	}
	public void UpdatePrepareBeltText()
	{
		_containerWorldMap.UpdatePrepareBeltText();
	}
	public void AddCompanion(string id)
	{
		_containerWorldMap.AddCompanion(id);
	}

	public void ShowSetupPhase()
	{
		// The setup phase banner is shown only when a world controller exists.
		if (IsWorldStarted())
		{
			_panelTopMenu.ShowSetupPhase();
		}
	}

	public void ShowSellPhase()
	{
		_panelTopMenu.ShowSellPhase();
	}
	public void UpdateGold(long n, int change)
	{
		_panelTopMenu.SetGold(n, change);
	}

	public void UpdateOwed(int n)
	{
		_panelTopMenu.SetOwed(n);
	}

	public string UpdateDateDisplay()
	{
        // Before Init there is no top panel, so an empty string is returned instead of a date.
        if (_panelTopMenu == null) return string.Empty;
		return _panelTopMenu.UpdateDateDisplay();
	}

	public bool UpdateReviews(int nLevel, bool bShow = true)
	{
		return false;
	}

	public bool UpdateSpecialButtons(Constants.UnlockId uId)
	{
		//# handle button
		return _panelTopMenu.UpdateSpecialButtons(uId);
	}

	public bool UpdateSpecialEvent(string msg, bool show = false)
	{
		// Returns whether the top panel existed; CheckDayEvents uses this result as its test for
		// whether the UI is ready before rolling a special event.
		if (_panelTopMenu != null)
		{
			_panelTopMenu.SetEvent(msg, show);
			return true;
		}
		return false;
	}

	public bool IsEventEvaluated()
	{
		return _persistentController.IsEventEvaluated();
	}

	public float GetDaytimePercent()
	{
		// Without a persistent controller this logs an error and returns 1.0, the top of the
		// percent range.
		if (_persistentController != null)
		{
			return _persistentController.GetDaytimePercent();
		}

		HelperGlobals.Instance.SendMessage("Persistent Controller is NULL!", Constants.DebugType.Error);
		return 1.0f;
	}

	// scene changes
	public void KillShopScene()
	{
        // Calls the world controller without a null check, so a shop must be running.
        _worldController.ExitShopModule();
        
	}
	public void DestroyShopDontSave()
	{
		// Unlike KillShopScene, this is a no-op when no world has been started.
		if (_worldController != null)
		{
			_worldController.DestroyShopDontSave();
		}
	}

	// hero messages
	public void SpeakChild(Constants.Emotions emo, string msg)
	{
		_worldController.SpeakChild(emo, msg);
	}

	public void SetCutsceneMode(bool b)
	{
		// Leaving a cutscene resets the mode to None and hides the story tooltip; entering one
		// only hides the overlay UI.
		if (!b)
		{
			SetMode(Constants.MenuButton.None);
			_storyTooltip.Hide();
		}

		// The overlay is hidden while in a cutscene and shown otherwise.
		ShowOverlayUI(!b);
	}

	public void ShowOverlayUI(bool b)
	{
		_persistentController.ShowUI(b);
	}

	public void SetEvaluatedEvent(bool b = true)
	{
		_persistentController.SetEvaluatedEvent(b);
	}

	public void ShowBuildRightClick(ShelfObject shelf, ShelfItemObject shelfItem, PointInt clickPos, bool b = true)
	{
		_persistentController.ShowBuildRightClick(shelf, shelfItem, clickPos, b);
	}

	// right click menu for bin
	public void ShowBulkBinMenu(bool b = true)
	{
		// The bin menu is forwarded only while a world exists and the shop is in setup; otherwise
		// the call is silently ignored.
		if (_worldController != null && IsSetupMode())
		{
			_persistentController.ShowBulkBinMenu(b);
		}
	}

	public void AnimateBin(string msg)
	{
		_worldController.AnimateBin(msg);
	}

	// screen helpers
	public tk2dCamera Get2dCamera()
	{
		return _worldController.Get2dCamera();
	}

	public float GetCameraXPos()
	{
		return _worldController.Get2dCameraX();
	}

	public int ReturnShopWidthGridSize()
	{
		return _worldController.ReturnShopWidthGridSize();
	}

	public int ReturnShopLengthGridSize()
	{
		return _worldController.ReturnShopLengthGridSize();
	}

	public void UpdateCharacterOutfit()
	{
		_worldController.UpdateCharacterOutfit();
	}

	public List<ShelfObject> GetCurrentWorldShelves()
	{
		return _worldController.GetCurrentWorldShelves();
	}

	public Dictionary<string, int> GetCurrentWorldBuffs()
	{
		return _worldController.GetCurrentWorldBuffs();
	}

	public void StartCustomerWave(string heroId)
	{
		_worldController.GenerateCharacterWaveById(heroId);
	}
	// end

	public bool IsWorldStarted()
	{
		// The only check is that a world controller has been found; it says nothing about whether
		// the world is paused or in setup.
		if (_worldController == null)
		{
			return false;
		}
		return true;
	}

	public void ShowAllDisplayItemArrows(bool b = true)
	{
		_worldController.ShowAllDisplayItemArrows(b);
	}

	// starts the world
	public void StartWorld()
	{
		// Leaving cutscene mode sets the mode to None; SetMode(Sell) below replaces it, and that
		// order matters because UnpauseShop refuses to run in None.
		SetCutsceneMode( false );
		_worldController.FocusDarkness(Color.black, 0);
		// Clearing setup before UnpauseShop is required: while setup is true, UnpauseShop returns
		// without resuming the world.
		_isSetup = false;
		Instance.PlayMusic(Constants.Music.TOWN);
		//
		// set mode to select/sell mode
		ShowSellPhase();
		SetMode(Constants.MenuButton.Sell);
		RefreshBottomPanel();
		ShowTopPanel();
		ShowOverlayUI(true);
        
		// Each unlocked class with no liked item loses 0.25 affinity points at every start; for
		// example, with three unlocked classes of which one has a liked item, two of them are each
		// reduced by 0.25.
		foreach(string currClass in PlayerGlobals.Instance.GetUnlockedClasses())
		{
			if(!PlayerGlobals.Instance.HasLikedItem(currClass))
			{
				PlayerGlobals.Instance.SubtractAffinityPoints(currClass, 0.25f);
			}
		}
		_worldController.HideAllowedGrid();
		// Runs last, after the mode is Sell and setup is false, so both early returns in
		// UnpauseShop are passed and the world resumes.
		UnpauseShop();
	}

	public void SuspendWorldForContest()
	{
		// Setting setup first keeps UnpauseShop from resuming the world while the contest script
		// runs.
		_isSetup = true;

		// Contest mode also tells ShowDayEndMenu not to fire an ending event manually.
		SetMode(Constants.MenuButton.Contest);
		CloseAllWindows();
		_worldController.ResetDarkness();
		// The darkness is reset and then refocused at 0.35, the same value StopWorld uses;
		// StartWorld focuses it at 0.
		_worldController.FocusDarkness (Color.black, 0.35f);
		_worldController.ClearCharactersNoSetup();
		HideUIForPuzzle();
		PauseShop();
		PlayerGlobals.Instance.ClearHeroesOnScreen();
		_worldController.PlayDecorationScript();
        

	}
    public void SuspendWorldForManagers(List<string> classes)
    {
        
        // Same suspend sequence as the contest, except that it ends by playing the management
        // script for the given classes.
        _isSetup = true;

        SetMode(Constants.MenuButton.Contest);
        CloseAllWindows();
        _worldController.ResetDarkness();
        _worldController.FocusDarkness(Color.black, 0.35f);
        _worldController.ClearCharactersNoSetup();
        HideUIForPuzzle();
        PauseShop();
        PlayerGlobals.Instance.ClearHeroesOnScreen();
        _worldController.PlayManagementScript(classes);
    }

    // show endings cutscene and then stop the rest of the world
		public void SuspendWorldForEndings()
		{
			// Public entry point that forwards to the protected implementation below.
			this._SuspendWorldForEndings();
		}

    protected void _SuspendWorldForEndings()
    {
		_isSetup = true;
		// Unlike the other suspend paths, characters are cleared before the mode changes and the
		// windows close.
		_worldController.ClearCharactersNoSetup();
		SetMode(Constants.MenuButton.Contest);
		CloseAllWindows();
		_worldController.ResetDarkness();
		_worldController.FocusDarkness (Color.black, 0.35f);
		HideUIForPuzzle();
		PauseShop();
		PlayerGlobals.Instance.ClearHeroesOnScreen();
        _worldController.PlayEndingsScript();
	}

	/// <summary>
	/// Puts the shop into setup: the mode becomes Build, items are enabled, windows close, the
	/// world pauses and crops are unwatered. If showTransition is true a fade runs and clears
	/// characters in its callback, and showsetup is then ignored; otherwise showsetup controls
	/// whether the setup banner appears.
	/// </summary>
	public void StopWorld(bool showTransition = false, bool showsetup = true)
	{
		// display info
		_isSetup = true;
		// Build mode plus the setup flag keep UnpauseShop from resuming the world until StartWorld
		// runs.
		SetMode(Constants.MenuButton.Build);
		PlayerGlobals.Instance.EnableItems(true);
		CloseAllWindows();
        _worldController.ResetDarkness();
		_worldController.FocusDarkness (Color.black, 0.35f);
		// A character wave is generated even while entering setup.
		_worldController.GenerateCharacterWave(4, 0.1f, 5);
		//panel
		RefreshBottomPanel();
		_worldController.UnspeakChild();
		
		// pause stock and shipments
		PauseShop();
		if(showTransition)
		{
			// The characters are cleared inside the fade callback rather than immediately, so they
			// are removed only once the fade reaches its callback.
			ShowTransition( new VoidCallback(this._worldController.ClearCharacters) );
		}
		else if(showsetup)
		{
			this.ShowSetupPhase();
		}
		PlayerGlobals.Instance.ClearHeroesOnScreen();
		//Killing Crops

		_worldController.UnwaterAllCrops();
	}

	public void ShowBlack()
	{
		_container2DUI.ShowBlack();
	}

	public void ShowTransition(VoidCallback cb)
	{
		// The numbered and game over variants below differ only in which fade the 2D UI runs; each
		// calls the given callback through that component.
		_container2DUI.DoFadeTransition(cb);
	}

	public void ShowTransition3(VoidCallback cb)
	{
		_container2DUI.DoFadeTransition3(cb);
	}

	public void ShowTransition2(VoidCallback cb)
	{
		_container2DUI.DoFadeTransition2(cb);
	}

	public void ShowTransitionGameOver( VoidCallback cb)
	{
		_container2DUI.DoFadeTransitionGameOver(cb);
	}

	public void ShowTransitionGameOver2(VoidCallback cb)
	{
		_container2DUI.DoFadeTransitionGameOver2(cb);
	}

	public bool UpdateDecoration(string s)
	{
		return _worldController.UpdateDecoration(s);
	}

	public WorldDataStyle GetCurrentStyle()
	{
		return _worldController.GetCurrentStyle();
	}

	public void ShowBulkBin(bool b = true)
	{
		// Silently ignored when no world has started or when the bulk bin unlock quest is not
		// done.
		if (!IsWorldStarted())
		{
			return;
		}
		// do not allow bulk bin use
		if (PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.Unlock_Bulk_Bin) == false)
		{
			return;
		}

		if (b)
		{
			_worldController.ShowBulkBin();
		}
		else
		{
			_worldController.HideBulkBin();
		}
	}
	#endregion

	#region Action                                                    

	public void ApplySkillOrBoost(string id)
	{
		// The second argument is always true here; its meaning is given only by the inline note.
		_worldController.ApplySkillOrBoost(id, /*no backsies*/true);
	}

	public List<CropStruct> GetCurrentWorldCrops()
	{
		return _worldController.GetCurrentWorldCrops();
	}

    public void EnableShop(Constants.DungeonEffect cat)
    {
        // No shop is loaded when the first seed comes from a dungeon; the shop shows the farm when
        // it starts.
        if (_worldController != null)
            _worldController.EnableShop(cat, true);
        
    }

    public void StartShop(string shopName, bool showSetup = true)
    {
        // The world controller is found by the absolute path "/World", so a root object with that
        // exact name and a WorldController component must exist in the loaded scene.
        _worldController = GameObject.Find("/World").transform.GetComponent<WorldController>();
        _worldController.Initialize(PlayerGlobals.Instance.GetCurrentWorld(), shopName);
        // A freshly started shop always enters setup through StopWorld without a transition;
        // showSetup only decides whether the setup banner appears.
        StopWorld(false, showSetup);
    }

    public void StartEndingScene()
    {
        Instance.PlayMusic(Constants.Music.MENU);

		// Uses the same lookup as StartShop but initializes with the stored world name and then
		// runs the endings suspend sequence instead of setup.
		_worldController = GameObject.Find("/World").transform.GetComponent<WorldController>();
		_worldController.Initialize(PlayerGlobals.Instance.GetCurrentWorld(), PlayerGlobals.Instance.GetWorldName());
		SuspendWorldForEndings();

    }
	public void StartDecorationContest()
	{
		Instance.PlayMusic(Constants.Music.MENU);

		// Same lookup and initialization as StartEndingScene, followed by the contest suspend
		// sequence.
		_worldController = GameObject.Find("/World").transform.GetComponent<WorldController>();
		_worldController.Initialize(PlayerGlobals.Instance.GetCurrentWorld(), PlayerGlobals.Instance.GetWorldName());
		SuspendWorldForContest();
	}

	public void EndShopCustscene()
	{
		// The world controller must exist; the mode is reset before cutscene mode ends, and
		// SetCutsceneMode(false) sets None again and shows the overlay.
		KillShopScene();
		SetMode( Constants.MenuButton.None );
		SetCutsceneMode(false);
	}

	public void StartPuzzle()
	{
		// Bottom and start menus are hidden first; ShowPuzzleUI(true) then also hides the top
		// panel and overlay.
		HideUIForPuzzle();
		ShowPuzzleMenu(true);
		ShowPuzzleUI(true);
	}

	public void QueuePurchase(string id, ShelfItemObject item, CustomerCharacterObject character)
	{
		_worldController.QueuePurchase(id, item, character);
	}

	public Constants.MenuButton GetMode()
	{
		return _mode;
	}

	public void SetMode(Constants.MenuButton mode)
	{
		_mode = mode;
	}

	public bool IsPolishMode()
	{
		return GetMode() == Constants.MenuButton.Polish;
	}

	/// <summary>
	/// Reads the setup flag, not the mode, so it stays true through contest, management and ending
	/// suspensions as well as Build mode.
	/// </summary>
	public bool IsSetupMode()
	{
		return _isSetup;
	}

	public void SetPolishMode(bool b = true)
	{
		if (b)
		{
			SetMode( Constants.MenuButton.Polish );
		}
		else
		{
			SetMode( Constants.MenuButton.None );
		}
	}
	public bool IsUpgradeMode()
	{
		return GetMode() == Constants.MenuButton.Upgrade;
	}
	
	public bool IsActionAllowedMode()
	{
		// Upgrade and Polish modes block actions; every other mode, None included, allows them.
		if(IsUpgradeMode())
		{
			return false;
		}
		else if(IsPolishMode())
		{
			return false;
		}
		return true;
	}

	public void GenerateAffinityCharacter(Constants.HeroClass heroClass, Constants.Gender gender)
	{
		_worldController.GenerateAffinityCharacter(heroClass, gender);
	}

	public void PauseShop()
	{
		// The flag is set even when no world exists, so a later world starts in a paused state
		// until UnpauseShop succeeds.
		_isPaused = true;
		if (_worldController != null)
		{
			_worldController.PauseWorld();
		}
	}

	public void UnpauseShop()
	{
		// don't unpause if we're just anticipating a shop start
		if (_isSetup)
		{
			return;
		}
		// don't unpause if we're editing something
		if ( GetMode() == Constants.MenuButton.None ||
            GetMode() == Constants.MenuButton.Edit)
		{
			return;
		}
		_isPaused = false;
		if (_worldController != null)
		{
			_worldController.UnpauseWorld();
		}
		// Resuming also takes the message overlay off the window stack.
		ShowMessageOverlay(string.Empty, false);
	}

	public bool IsPaused() 
	{
		// With no world, the shop is reported paused no matter what the flag says.
		if (!IsWorldStarted())
		{
			return true;
		}
		return _isPaused;
	}

	public void RefreshBottomPanel()
	{
		_panelBottomMenu.Open();
	}
	#endregion

	#region Messages                                                    
	
	// simple messages
	public void ShowSimpleMessage(string s, bool b = true, VoidCallback onClose = null)
	{
		// Showing sets the text, opens the window, stores the close callback and tracks it on the
		// stack; hiding only removes it from the stack, which closes it if it was tracked.
		if (b)
		{
			_containerSimpleMessage.SetMessage(s);
			_containerSimpleMessage.Open();
			_containerSimpleMessage.SetCloseCallback(onClose);
			AddToStack(_containerSimpleMessage);
		}
		else
		{
			RemoveFromStack(_containerSimpleMessage);
		}
	}

	/// <summary>
	/// Same show and hide pattern as ShowSimpleMessage; showBack is passed through to the overlay
	/// with the text.
	/// </summary>
	public void ShowMessageOverlay(string s, bool b = true, VoidCallback onClose = null, bool showBack = false)
	{
		if (b)
		{
			_containerMessageOverlay.SetMessage(s, showBack);
			_containerMessageOverlay.Open();
			_containerMessageOverlay.SetCloseCallback(onClose);
			AddToStack(_containerMessageOverlay);
		}
		else
		{
			RemoveFromStack(_containerMessageOverlay);
		}
	}

	/// <summary>
	/// s is the prompt and n the preset name; the typed string comes back through onReturn.
	/// </summary>
	public void ShowInputMessage(string s, string n, bool b = true, GenericCallback<string> onReturn = null)
	{
		if (b)
		{
			_containerInputMessage.SetMessage(s);
			_containerInputMessage.SetName(n);
			_containerInputMessage.Open();
			_containerInputMessage.SetReturnCallback(onReturn);
			AddToStack(_containerInputMessage);
		}
		else
		{
			RemoveFromStack(_containerInputMessage);
		}
	}

	/// <summary>
	/// Unlike the other message helpers there is no hide flag; HideMissionMessage is its
	/// counterpart.
	/// </summary>
	public void ShowMissionMessage(string id, string face, string reward, VoidCallback onOk = null, VoidCallback onNo = null)
	{
        _containerMissionMessage.SetInfo(id, face, reward);
       
		_containerMissionMessage.SetOkCallback(onOk);
		_containerMissionMessage.SetNoCallback(onNo);
        _containerMissionMessage.Open();
        AddToStack(_containerMissionMessage);
    }

	public void HideMissionMessage()
	{
        // The OK callback is cleared before closing.
        _containerMissionMessage.SetOkCallback(null);
        _containerMissionMessage.Close();
        RemoveFromStack(_containerMissionMessage);
    }

	public void ShowSimpleOptionMessage(string s, bool b = true, VoidCallback onOk = null,VoidCallback onNo = null)
	{
		if (b)
		{
			_containerSimpleOptionMessage.SetMessage(s);
			_containerSimpleOptionMessage.Open();
			_containerSimpleOptionMessage.SetOkCallback(onOk);
            _containerSimpleOptionMessage.SetNoCallback(onNo);
			AddToStack(_containerSimpleOptionMessage);
		}
		else
		{
			// The OK callback is cleared before the window is removed from the stack.
			_containerSimpleOptionMessage.SetOkCallback(null);
            RemoveFromStack(_containerSimpleOptionMessage);
		}
	}

	public void ShowSimpleOptionMessage(string s, string title1, string title2, bool b = true, VoidCallback onOk = null, VoidCallback onNo = null)
	{
		// Titles are set before delegating, even when b is false and the window is only being
		// hidden.
		_containerSimpleOptionMessage.SetTitles( title1, title2 );

		this.ShowSimpleOptionMessage( s, b, onOk, onNo );
	}

	public void ShowEndingOptionMessage(string s, Constants.Badge badgeType, string title1, string title2, bool b = true, VoidCallback onOk = null, VoidCallback onNo = null)
	{
		// Titles and badge are applied on both branches; the message and both callbacks are set
		// only when showing, and both callbacks are cleared when hiding.
		_containerEndingOptionMessage.SetTitles( title1, title2 );
        _containerEndingOptionMessage.SetBadge(badgeType);
        if (b)
		{
			_containerEndingOptionMessage.SetMessage(s);
			_containerEndingOptionMessage.Open();
			_containerEndingOptionMessage.SetOkCallback(onOk);
			_containerEndingOptionMessage.SetNoCallback(onNo);
			AddToStack(_containerEndingOptionMessage);
		}
		else
		{
			_containerEndingOptionMessage.SetOkCallback(null);
			_containerEndingOptionMessage.SetNoCallback(null);
			RemoveFromStack(_containerEndingOptionMessage);
		}
	}
    public void EnableNowBadgesButtons()
    {
        _containerEndingOptionMessage.EnableNow();
    }


    public void ShowBadgeCollection()
    {
        _containerCollectionsPane.ShowMenu(Constants.CollectionButton.Badges);
    }

	/// <summary>
	/// The default sprite and title are used when the caller passes none; show and hide follow the
	/// same pattern as ShowSimpleMessage.
	/// </summary>
	public void ShowLessSimpleMessage(string s, string sprite = "chest00", string t = "A Thing Happened!", bool b = true, VoidCallback onClose = null)
	{
		if (b)
		{
			_containerLessSimpleMessage.SetMessage(s);
			_containerLessSimpleMessage.Open();
			_containerLessSimpleMessage.SetTitle(t);
			_containerLessSimpleMessage.SetSprite(sprite);
			_containerLessSimpleMessage.SetCloseCallback(onClose);
			AddToStack(_containerLessSimpleMessage);
		}
		else
		{
			RemoveFromStack(_containerLessSimpleMessage);
		}
	}

	public void ShowSimpleToggleMessage(string id, string s, string o1, string o1r, string o2, string o2r, string t = "Take a Poll!", string sprite = "chest00", CustomCallbackStringInt onClose = null, bool b = true)
	{
		if (b)
		{
			_containerSimpleToggleMessage.SetMessage(s);
			_containerSimpleToggleMessage.Open( );
			_containerSimpleToggleMessage.SetTitle(t);
			_containerSimpleToggleMessage.SetOptions(id, o1, o2, o1r, o2r);
			// The sprite is applied only when non-null and non-empty, so passing either keeps
			// whatever sprite the window already shows.
			if( sprite != null && sprite != string.Empty )
			{
				_containerSimpleToggleMessage.SetSprite(sprite);
			}
			_containerSimpleToggleMessage.SetCloseToggleCallback(onClose);
			AddToStack(_containerSimpleToggleMessage);
		}
		else
		{
			RemoveFromStack(_containerSimpleToggleMessage);
		}
	}

	// reveal messages
	public void RevealConversation(ConversationData data)
	{
		// Conversations pass the next conversation id and no reward id; popups below do the
		// reverse.
		_containerReveal.Reveal(Constants.RevealMessageType.Conversation, data.Text, data.SpriteName, data.Name, data.NextId, null);
	}

	public void RevealPopup(UnlockData data)
	{
		// An unlock popup uses the unlock's finish text and its reward id, with no follow-up id.
		_containerReveal.Reveal(Constants.RevealMessageType.Popup, data.finish_desc, data.sprite, data.name, null, data.GetRewardId());
	}

	public void RevealPopup(string text, string title, string sprite = "popup00")
	{
		// A plain popup has neither a next id nor a reward.
		_containerReveal.Reveal(Constants.RevealMessageType.Popup, text, sprite, title, null, null);
	}
	public void RevealAuto(string msg, string sprite, string title, float delay = 4.0f)
	{
		_containerReveal.RevealAuto(msg, sprite, title, delay);
	}

	// day end stuff
	public void ShowDayEndMenu(bool b = true, bool passDay = true)
	{
		if (b)
		{
			// Windows are closed before either branch; if today has an ending event and the mode
			// is not Contest, that event is fired instead of opening the day end screen.
			CloseAllWindows();
			EventStruct tE = Instance.GetTodaysEvent();
			if(tE != null && tE.EventType == Constants.EventCategory.Ending && Instance.GetMode() != Constants.MenuButton.Contest )
			{
				FireTodaysEventManually();
				return;
			}
			else if(!passDay)
			{
				// When passDay is false the screen is told to skip its day pass before opening.
				_containerDayEnd.BypassDayPass();
			}
			_containerDayEnd.Open();
		}
		else
		{
			_containerDayEnd.Close();
		}
	}

	// text that appears outside due to things on screen
	public void ShowContestText(int score)
	{
		_storyTooltip.ShowScore(score);
	}

    public void ShowManagementText(List<string> heroClasses)
    {
        _storyTooltip.ShowManageText(heroClasses);
    }
	public void ShowEndingText()
	{
		// The badge is worked out from player data at the moment the ending text is shown.
		Constants.Badge streakBadge = PlayerGlobals.Instance.CalculateBadge();
		_storyTooltip.ShowEndingText(streakBadge);
	}

	//# these are unity UI's
	// tooltips and vfx
	public void Show2DTooltip(string msg, Vector3 worldPos)
	{
		// The last two arguments are fixed at 0.1 and 1.0 for every tooltip shown through here.
		_buttonTooltip.Show(msg, worldPos, 0.1f, 1.0f);
	}

	public void ForceHide2DTooltip()
	{
		// A missing tooltip is logged instead of throwing, unlike the other tooltip helpers here.
		if (_buttonTooltip != null)
		{
			_buttonTooltip.Hide();
		}
		else
		{
			HelperGlobals.Instance.SendMessage("Trying to hide button tooltip that is null", Constants.DebugType.Error);
		}
	}
	public void Force2DTooltipAlpha( string msg, Vector3 worldPos, float f)
	{
		_buttonTooltip.ForceAlpha(msg, worldPos, f);
	}

	public GameObject GetTooltipGO()
	{
		return _buttonTooltip.gameObject;
	}

	public void ShowAnimatedText(string msg, Vector3 screenPos, float time = 0.75f, bool showShadow = false)
	{
		// A null message is logged and dropped before any text object is created.
		if (msg == null)
		{
			HelperGlobals.Instance.SendMessage("SOMEONE WANTS TO SAY SOMETHING BUT ITS NULL!", Constants.DebugType.Message);
			return;
		}
		// Screen coordinates are converted through the extra camera because the text objects live
		// in that camera's space.
		Vector3 worldPos = Instance.GetExtraCamera().ScreenToWorldPoint( screenPos );
		_container2DUI.CreateNewText(msg, worldPos, time, showShadow);
	}


	/// <summary>
	/// Unlike ShowAnimatedText, the position is passed through unchanged, so callers must already
	/// supply a world position.
	/// </summary>
	public void ShowBattleText(string msg, Vector3 position, Color32 color, float time = 1.5f)
	{
		if (msg == null)
		{
			HelperGlobals.Instance.SendMessage("SOMEONE WANTS TO SAY SOMETHING BUT ITS NULL!", Constants.DebugType.Message);
			return;
		}
		// Builds a 2D Toolkit inline colour code in front of the text: ^c, the high digit of each of
		// R, G and B from the hex string, and a fixed alpha digit f. The hex string must be at least
		// six characters long.
		string hexcode = HelperGlobals.Instance.ColorToHex(color);
		// changes color
		msg = string.Format( "^c{0}{1}{2}f{3}", hexcode[0], hexcode[2], hexcode[4], msg );
		_container2DUI.CreateNewText(msg, position, time, false);
	}


	public void PlayParticleEffectOnce(Constants.ParticleEffect fx, Vector3 screenPos)
	{
		// Converts the screen position through the extra camera, like ShowAnimatedText.
		Vector3 worldPos = Instance.GetExtraCamera().ScreenToWorldPoint( screenPos );
		_container2DUI.PlayParticleEffectOnce(fx, worldPos);
	}

	// plays the particle in the parent's render layer
	public void PlayParticleEffectOneShot(Constants.ParticleEffect fx, Transform parent, Vector3 localPos)
	{
		_container2DUI.PlayParticleEffectOneShot(fx, parent, localPos);
	}

	// plays the particle in the parent's render layer
	public void PlayParticleEffectOneShot(Constants.ParticleEffect fx, Transform parent)
	{
		// Plays at the parent's own origin.
		PlayParticleEffectOneShot(fx, parent, Vector3.zero);
	}

	#endregion

	#region Puzzle

	public void ShowPuzzleMenu(bool b = true)
	{
		if (b)
		{
			_containerPuzzleMenu.Open();
		}
		else
		{
			_containerPuzzleMenu.Close();
		}
	}

	public List<PetScript> SetPuzzlePetButtons()
	{
		return _containerPuzzleMenu.SetPuzzlePetButtons();
	}

	public void ShowPuzzleUI(bool b = true)
	{
		if (b)
		{
			// Opening the puzzle UI hides the top panel and overlay; closing it shows both again.
			_containerPuzzleUI.Open();
			HideTopPanel();
			ShowOverlayUI(false);
		}
		else
		{
			_containerPuzzleUI.Close();
			ShowTopPanel();
			ShowOverlayUI(true);
		}
	}

	public void ShowResultsScreen(List<string> itemsObtained, List<string> warpedItems, int goldObtained, List<string> itemsUsed, bool didWin)
	{
		_containerPuzzleUI.ShowRewards(itemsObtained, warpedItems, goldObtained, itemsUsed, didWin);
	}

	public void UpdateHealth(float hp)
	{
		_containerPuzzleUI.UpdateHealth(hp);
	}

	public void ShowInfoText(string msg)
	{
		_containerPuzzleUI.ShowInfoText(msg);
	}

	public void HideInfoText()
	{
		_containerPuzzleUI.HideInfoText();
	}

	public void ShowCurrentDungeonTutorial()
	{
		_containerPuzzleUI.ShowCurrentDungeonTutorial();
	}
	#endregion

	#region Build Fixtures

	public void ShowBuildMenu(bool show = true)
	{
		if (!show)
		{
			_containerBuildMenu.Close();
		}
		else
		{
			_containerBuildMenu.Open();
		}
	}

	public void OnHoverBuild(string id, int lvl, bool b)
	{
		_containerBuildMenu.OnHoverBuild(id, lvl, b);
	}

	public void OnHoverSelect(string id, bool b)
	{
		_containerSellablesMenu.OnHoverSelect(id, b);
	}

	public void ShowActionMenu(bool show = true)
	{
		if (!show)
		{
			_containerActionMenu.Close();
		}
		else
		{
			_containerActionMenu.Open();
		}
	}

	//prototyping
	public void RememberFixturePositions()
	{
		_worldController.RememberFixturePositions();
	}

	public void ShowBuildOverlap(bool show = true)
	{
		if (!show)
		{
			_containerBuildOverlap.Close();
		}
		else
		{
			_containerBuildOverlap.Open();
		}
	}

	public bool IsBuildOverlapOpen()
	{
		return _containerBuildOverlap.gameObject.activeSelf;
	}

	public void EnableGrid(bool b = true)
	{
		_worldController.EnableGrid(b);
	}

	public void HideAllowedGrid()
	{
		_worldController.HideAllowedGrid();
	}

	public void CreateNewFixture(string id)
	{//prototyping

		// The id is stored before the fixture is created, so DestroyBuildingInProgress and
		// IsCurrentBuildingValid can later read it.
		SetCurrentBuildItemId(id);
		_worldController.CreateNewFixture(id);

	}

	public ShelfObject CreateNewFixtureFromSave(string id, int level, PointInt loc, float dur, bool move, bool store)
	{
		return _worldController.CreateNewFixtureFromSave(id, level, loc, dur, move, store);
	}

	//prototyping
	public ShelfObject CreateFixtureFromStorage(string id, int level, float dur)
	{
		return _worldController.CreateFixtureFromStorage(id, level, dur);
	}
	public string GetCurrentBuildItemId()
	{
		return _currentBuildId;
	}
	//prototyping
	public ShelfObject GetCurrentBuildFixture()
	{
		return _worldController.GetCurrentFixture();
	}

	public GridObject GetGridObject(int col, int row)
	{
		return _worldController.GetGridObject(col, row);
	}

	public ShelfObject GetGridObjectShelf(int col, int row)
	{
		return _worldController.GetGridObjectShelf(col, row);
	}

	public bool HasFocusBuilding()
	{
		return _worldController.HasFocusBuilding();
	}

	/// <summary>
	/// This id is kept separately from the world controller's current fixture;
	/// ResetCurrentBuildItemId sets it back to null.
	/// </summary>
	public void SetCurrentBuildItemId(string id)
	{
		_currentBuildId = id;
	}

	public void ResetCurrentBuildItemId()
	{
		_currentBuildId = null;
	}

	public bool EvaluateBuildingInProgress()
	{
		return _worldController.EvaluateBuildingInProgress();
	}

	/// <summary>
	/// Refunds the stored build id's cost scaled by refundPercent, then destroys the building; the
	/// refund is paid before the destroy result is known. Mathf.RoundToInt rounds halves to even,
	/// so a cost of 150 at 0.5 refunds 75 and a cost of 125 at 0.5 refunds 62.
	/// </summary>
	public bool DestroyBuildingInProgress(bool isDestroy = false, float refundPercent = 1.0f)
	{
		// gold stuff
		FixtureData data = DataGlobals.Instance.GetFixtureById(_currentBuildId);
		PlayerGlobals.Instance.AddGold( Mathf.RoundToInt(data.GetCost() * refundPercent) );

		return _worldController.DestroyBuildingInProgress(isDestroy);
	}

	public bool CurrentFixtureIsFromStorage()
	{
		return _worldController.CurrentFixtureIsFromStorage();
	}

	public bool CancelCreateFromStorage()
	{
		return _worldController.CancelCreateFromStorage();
	}

    
    public bool IsCurrentBuildingValid()
    {
        // A missing build id shows a message and resets the current fixture; no lookup is
        // attempted.
        if (_currentBuildId == null)
        {
            ShowSimpleMessage("No fixture selected");
            _worldController.ResetCurrentFixture(false);
            return false;
        }

        // A fixture that still holds items is rejected the same way, with a message and a reset.
        if( _worldController.CurrentFixtureHasItems())
        {
			ShowSimpleMessage("Fixture should be empty");
			_worldController.ResetCurrentFixture( false );
			return false;
        }

        return true;
    }

    public void FocusShelf(ShelfObject shelf)
	{
		_worldController.FocusBuilding(shelf);
	}

	public bool AddShelfToStorage(bool showRemovedSkills)
	{
        // The fixture goes to storage only after the validity checks pass, and it is stored with
        // the bypass refund argument set to true.
        if (IsCurrentBuildingValid())
        {
            _worldController.AddShelfToStorage(/*bypassRefund*/true);
			return true;
		}
		return false;
	}

	public void SetWorldLevel(int n)
	{
		_worldController.SetWorldLevel(n);
	}

	public void SetShopStyle(string name, WorldDataStyle style)
	{
		_worldController.SetShopStyle(name, style);
	}
	#endregion

	#region Grid Stuff                                                    
	//prototyping

	public void InitializeGrid(string name)
	{
		_worldController.InitializeGrid(name);
	}

	public int GetCurrentWorldLevel()
	{
		// With no world started this logs an error and reports level 1.
		if (!IsWorldStarted())
		{
			HelperGlobals.Instance.SendMessage("Tying to get world level but world is null", Constants.DebugType.Error);
			return 1;
		}
		return _worldController.GetWorldLevel();
	}
	public void AddCrop(CropStruct crop)
	{
		_worldController.AddCropFromLoad(crop); 
	}

	public bool PlantSeed(string id, int position)
	{
		return _worldController.PlantSeed(id, position);
	}
	
	protected void _UpdateCrops()
	{
		// Crops are updated only when a world exists; missions are updated regardless.
		if (!IsWorldStarted())
		{
			return;
		}
		_worldController.UpdateCrops();

	}

    protected void _UpdateMissions()
    {
        PlayerGlobals.Instance.UpdateHeroQuests();
    }

    #endregion
    #region Time
    public void EndBuildPhase()
	{
        // The fixture reset, window close and unpause happen only with a world; the button tooltip
        // is hidden in every case.
        if (_worldController != null)
			{
				_worldController.ResetCurrentFixture( false );
				CloseAllWindows();
				UnpauseShop();
			}
		ForceHide2DTooltip();
	}

	public void CallCustomer()
	{
		_worldController.CallCustomer();
	}

	
		
	/// <summary>
	/// Runs day updates in a fixed order: crops, missions, a chance to pick a special event, then
	/// today's calendar event. If no calendar event fires, shop data is saved when a world exists
	/// and an autosave runs; when an event fires, this method saves nothing.
	/// </summary>
	public void CheckDayEvents()
	{
		// update crop stuffs
		this._UpdateCrops();
        this._UpdateMissions();
		// The event text is cleared first; the roll happens only if the top panel existed and no
		// event has been evaluated yet.
		if (UpdateSpecialEvent(string.Empty, false) && IsEventEvaluated() == false)
		{
			// Random.Range with ints returns 0 to 99, so the chance is the percent out of 100; for
			// example a value of 25 passes on 0 through 24.
			if( Random.Range( 0, 100) < PlayerGlobals.Instance.GetPercentSpecialEvent() )
			{
				PlayerGlobals.Instance.RandomizeSpecialEvent();
			}
		}

		if (_UpdateEvents() == false)
		{
            if (IsWorldStarted() )
            {
                PlayerGlobals.Instance.SaveShopData();
            }

			PlayerGlobals.Instance.AutoSaveExternal( );
		}
	}

	public bool CheckTimeFrameEvents(int daysFromToday)
	{
		// get today's month and date
		int nMonth = PlayerGlobals.Instance.GetGameTime().Month;
		int nDay = PlayerGlobals.Instance.GetGameTime().Day;
		
		foreach( KeyValuePair<int,EventStruct> item in this.GetThisMonthsEvents( 0 ) )
		{
			// Matches days strictly after today and up to daysFromToday ahead, within this month
			// only. Example: today is day 10 and daysFromToday is 3, so days 11, 12 and 13 match
			// and today's own event does not.
			if( item.Key > nDay && item.Key <= nDay + daysFromToday )
			{
                // Days are stored zero-based, so one is added to each for the log text.
                HelperGlobals.Instance.SendMessage(string.Format("Fired future event (Reminder?): {0} is on {1} {2}. Today is day {3}", item.Value.GetId(), Constants.GetMonthName(nMonth), item.Key + 1, nDay + 1), Constants.DebugType.ToDo);
				return true;
			}
		}
		return false;
	}
	public void ExpandShop()
	{
		// Sets the achievement before expanding the shop.
		HelperGlobals.Instance.SetSteamAchievement("EXPANDER");
		_worldController.ExpandShop();
	}
	public EventStruct GetTodaysEvent()
	{
		foreach( KeyValuePair<int,EventStruct> item in this.GetThisMonthsEvents( 0 ) )
		{
			// Today's event is looked up in this month's filtered table, so a locked event does
			// not count as today's.
			if( item.Key == PlayerGlobals.Instance.GetGameTime().Day )
			{
				return item.Value;
			}
		}
		return null;
	}
	//
	public EventStruct GetTomorrowsEvent()
	{
		int nMonth = PlayerGlobals.Instance.GetGameTime().Month;
		int nDay = PlayerGlobals.Instance.GetGameTime().Day;

		// increment date, roll over if needed
		if (nDay >= 27)
		{
			nDay = 0;
			nMonth += 1;
		}
		else
		{
			nDay += 1;
		}

		if (nMonth >= 12)
		{
			nMonth = 0;
		}

		return GetThisDaysEvent( nMonth, nDay );
	}

	public EventStruct GetThisDaysEvent(int month, int day)
	{
		// The difference between the requested month and the game month is passed on as the offset
		// for the monthly lookup.
		int nOffset = month - PlayerGlobals.Instance.GetGameTime().Month; // should be 1 or 0;

		foreach( KeyValuePair<int,EventStruct> item in this.GetThisMonthsEvents( nOffset ) )
		{
			if( item.Key == day )
			{
				return item.Value;
			}
		}
		return null;
	}


	// takes today and next month into account
	public Dictionary<int, EventStruct> GetThisMonthsEvents(int nOffset=0)
	{
		// Builds a day-to-event table for the month at nOffset from the current one, holding at
		// most one event per day.
		Dictionary< int, EventStruct > upcomingEvents = new Dictionary< int, EventStruct >();
		
		foreach (EventStruct evt in DataGlobals.Instance.GetCalendarEvents())
		{
            if ( evt.IsThisMonth( nOffset ) )
			{
				//Ending event hack
				if( evt.GetUnlock() != Constants.UnlockId.Payment_Event )
				{
					if(evt.GetUnlock() == Constants.UnlockId.Ending_Event || PlayerGlobals.Instance.GetGameTime().Month > 4)
					{
						//cool we good		
					}
					else if ( PlayerGlobals.Instance.IsQuestUnlocked( evt.GetUnlock() ) == false )
					{
						//event not fired yet, dont take it
						continue;
					}
				}
	
				// On a clash for the same day, ending and payment events replace the earlier entry
				// and any other kind is dropped. Example: a festival and then a payment on day 9
				// leave the payment; a payment and then a festival leave the payment.
				if ( upcomingEvents.ContainsKey( evt.Day ) )
				{
					if (evt.EventType == Constants.EventCategory.Ending)
					{
                        HelperGlobals.Instance.SendMessage(string.Format("More than one event found for date {0}/{1}. Max one allowed per day, overwriting {2}", evt.Month + 1, evt.Day + 1, upcomingEvents[evt.Day].GetId()), Constants.DebugType.Message);
						upcomingEvents[evt.Day] = evt;
					}
					else if( evt.EventType == Constants.EventCategory.Payment )
					{
						HelperGlobals.Instance.SendMessage(string.Format("More than one event found for date {0}/{1}. Max one allowed per day, overwriting {2}", evt.Month + 1, evt.Day + 1, upcomingEvents[evt.Day].GetId()), Constants.DebugType.Message);
						upcomingEvents[evt.Day] = evt;
					}
					else
					{
						HelperGlobals.Instance.SendMessage(string.Format("More than one event found for date {0}/{1}. Max one allowed per day, failed adding {2}", evt.Month + 1, evt.Day + 1, evt.GetId()), Constants.DebugType.Message);
					}					
					continue;
				}
				
				upcomingEvents.Add( evt.Day, evt );
			}
		}

		return upcomingEvents;
	}

	/* Private Functions */
	// helper functions
	private bool _UpdateEvents()
	{
		// Scans the full calendar list without the monthly unlock filter and fires only the first
		// event whose IsToday is true; its result tells CheckDayEvents whether to skip saving.
		foreach (EventStruct evt in DataGlobals.Instance.GetCalendarEvents())
		{
			if (evt.IsToday())
			{
				_FireEvent(evt);
				return true;
			}
		}
		return false;
	}

	private void _FireEvent(EventStruct firedEvent)
	{
		// Only payment events act here; events of any other category match no case and do nothing,
		// though _UpdateEvents still reports one as fired.
		switch(firedEvent.EventType)
		{
		case Constants.EventCategory.Payment:
            (firedEvent as PaymentEventStruct).FireEvent();
            break;
		}
	}

	public void ShowWorldSelectionMessage()
	{
		_containerSelectWorld.Open();
	}
		
	// Manually fires the day's event
	
	public void FireTodaysEventManually()
	{
		EventStruct evt = GetTodaysEvent();
		// With no event today this does nothing.
		if (evt == null)
		{
			return;
		}
		
		// Only ending events are fired manually; ShowDayEndMenu calls this when it finds one.
		switch(evt.EventType)
		{
		case Constants.EventCategory.Ending:
            (evt as EndingEventStruct).FireEvent();
            break;
		}
	}
	#endregion

	#region Edit

	public void ShowCraftMenu()
	{
		_containerCraftingMenu.Open();
	}

	public void ShowMerchantMenu()
	{
		_containerMerchantMenu.Open();
	}

	public void HideMerchantMenu()
	{
		_containerMerchantMenu.Close();
	}

	public void ShowDecorateMenu()
	{
		_containerDecorateMenu.Open();
	}

	public void ShowBankMenu()
	{
		_containerBankMenu.Open();
	}

	public void ShowSelectManager()
	{
		_containerSelectManager.Open();
	}

	public void HideSelectManager()
	{
		_containerSelectManager.Close();
	}

	public void ShowTrainingMenu()
	{
		_containerTrainingMenu.Open();
	}
	//
	public void SetTrainingItem(string id, int level)
	{
		_containerTrainingMenu.SetTrainingItem(id, level);
	}

	public void ShowCollectionsMenu(Constants.CollectionButton collectionType)
	{
		_containerCollectionsPane.ShowMenu(collectionType);
	}

	public void ShowBoostsMenu()
	{
		_containerCollectionsPane.ShowMenu(Constants.CollectionButton.Boosts);
	}

	public void ShowUpgradeMenu(bool b = true)
	{
		if (b)
		{
			_containerUpgrade.Open();
		}
		else
		{
			_containerUpgrade.Close();
		}
	}

	// furnish icons
	// set player focus
	public void ShowFurnishMenu(ShelfObject shelf, ShelfItemObject shelfItem, PointInt clickPos)
	{
		_containerFurnishMenu.SetShelfAndItem(shelf, shelfItem, clickPos);
	}

	public void HideFurnishMenu()
	{
		_containerFurnishMenu.Close();
	}

	public void ShowSellablesMenu(ShelfObject sender, PointInt clickPosition)
	{
		// The item menu opens only during setup; otherwise the request is ignored.
		if (!IsSetupMode())
		{
			
			return;
		}
		this._containerSellablesMenu.SetSenderAndPosition(sender, clickPosition);
		this._containerSellablesMenu.Open();
		this.AddToStack(_containerSellablesMenu);
	}

	public void ShowUpgradeMenu(ShelfObject sender)
	{
		this._containerUpgrade.SetSender(sender);
		this._containerUpgrade.Open();
		this.AddToStack(_containerUpgrade);
	}

	public void ShowInventoryMenu()
	{
		// Tracked windows are closed first only when no mode is active.
		if (GetMode() == Constants.MenuButton.None)
		{
			CloseAllWindows();
		}
		_containerSellablesMenu.EnableButtons(false);
		_containerSellablesMenu.Open();
		AddToStack(_containerSellablesMenu);
	}

	public void ShowTrainingItemMenu()
	{
		// Sets the menu to the Other category with no special category and -1 for the seed
		// position, the same default ShowConsumablesMenu uses.
		_containerSellablesMenu.EnableCancelButtonOnly();
		_containerSellablesMenu.SetCategory( Constants.SellablesCategory.Other, Constants.SpecialCategory.None, -1 );
		_containerSellablesMenu.Open();
		AddToStack(_containerSellablesMenu);
	}

	public void ShowBulkBinInventory(bool b = true)
	{
		if (b)
		{
			_containerBinInventory.Open();
			AddToStack(_containerBinInventory);
		}
		else
		{
			_containerBinInventory.Close();
			RemoveFromStack(_containerBinInventory);
		}
	}

	public void ShowBulkBinAdjust(bool b = true)
	{
		_containerBinInventory.ShowAdjust(b);
	}

	public void ShowMissionItemMenu(GenericCallback<string> callback)
	{
		_containerSellablesMenu.EnableButtons(false);
		_containerSellablesMenu.EnableBackOnly();
		_containerSellablesMenu.SetCallback( callback );
		_containerSellablesMenu.Open();
		AddToStack(_containerSellablesMenu);
	}

	public void ShowClosetMenu()
	{
		_containerClosetMenu.Open();
		AddToStack(_containerClosetMenu);
	}

	// show the seeds or consumables menu
	public void ShowConsumablesMenu(Constants.SellablesCategory cat, Constants.SpecialCategory special = Constants.SpecialCategory.None, int seedPos = -1)
	{
		// seedPos defaults to -1 when the call is not tied to a seed slot.
		_containerSellablesMenu.EnableCancelButtonOnly();
		_containerSellablesMenu.SetCategory( cat, special, seedPos );
		_containerSellablesMenu.Open();
		AddToStack(_containerSellablesMenu);
	}

	public void HideSellablesMenu()
	{
		_containerSellablesMenu.Close();
		RemoveFromStack(_containerSellablesMenu);
	}

    public void HideCraftablesMenu()
    {
        _containerCraftablesMenu.Close();
        RemoveFromStack(_containerCraftablesMenu);
    }

    #endregion

    #region Settings

    // fullscreen?
    public bool IsFullscreen()
	{
		return _isFullscreen;
	}

	public void ToggleFullscreen(bool isFull)
	{
		// Requests equal to the cached state return early, so the resolution is not reset
		// needlessly.
		if (isFull == _isFullscreen)
		{
			return;
		}

		_isFullscreen = isFull;

		if (_isFullscreen)
		{
			// Fullscreen uses the display's current resolution and asks for 60 Hz.
			Screen.SetResolution( Screen.currentResolution.width, Screen.currentResolution.height, true, 60 );
		}
		else
		{
			// Windowed mode restores the last saved width and height from PlayerPrefs, needing
			// both keys, and otherwise falls back to 1280 by 720.
			if (PlayerPrefs.HasKey("LastWidth") && PlayerPrefs.HasKey("LastHeight"))
			{
				_persistentController.SetCurrWH(PlayerPrefs.GetInt("LastWidth"), PlayerPrefs.GetInt("LastHeight"));

			}
			else
			{
				_persistentController.SetCurrWH(1280, 720);
			}
		}
	}

	public void RefreshEquipment(Constants.SellablesCategory cat, Constants.MenuButton mode = Constants.MenuButton.Training)
	{
		// Only Training mode with Armor or Weapon refreshes anything; any other mode or category
		// is ignored.
		if (mode == Constants.MenuButton.Training)
		{
			if (cat == Constants.SellablesCategory.Armor)
			{
				_containerTrainingMenu.RefreshArmor();
			}
			else if (cat == Constants.SellablesCategory.Weapon)
			{
				_containerTrainingMenu.RefreshWeapon();
			}
		}
	}
	// music and sound
	public void ToggleMusic(bool isOn)
	{
		_isMusicOn = isOn;
		if (_musicController != null)
		{
			_musicController.ToggleMusic( _isMusicOn );
		}
	}

	public void ToggleSound(bool isOn)
	{
		_isSoundOn = isOn;
		if (_musicController != null)
		{
			_musicController.ToggleSound( _isSoundOn );
		}
	}

	public bool IsSoundOn()
	{
		return _isSoundOn;
	}

	public bool IsMusicOn()
	{
		return _isMusicOn;
	}

	public void PlayMusic(Constants.Music music)
	{
		// Unlike the toggles, no null check is made, so Init must have found a music controller
		// first.
		_musicController.PlayMusic( music );
	}

	public void PlaySoundEffect(Constants.SoundEffect sfx, int layer = 0)
	{
		_musicController.PlaySoundEffect( sfx, layer );
	}
	#endregion
}
