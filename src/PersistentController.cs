/*
 * Keeps one object alive across scene loads that sets the frame rate, background running and
 * screen mode from saved player prefs, caches UI root children and the two right-click menus, and
 * sets the cursor. Start initialises the gui, helper, data and player singletons in that order and
 * opens the start menu, and only after that does Update count world time. While the world is
 * started and not paused, each frame adds elapsed time; reaching the day length passes a day,
 * pauses the shop, opens the day-end menu and resets the counter.
 */
using UnityEngine;

public class PersistentController : MonoBehaviour {
	//Private
	private GameObject _root;
	private Transform _camera;
	private Camera _tkCamera;
	private Transform _music;

	/// <summary>
	/// Set at the end of Start, so Update does nothing until every singleton has been initialised.
	/// </summary>
	private bool _allInit;

	/// <summary>
	/// Seconds elapsed in the current in-game day; set back to zero when a day ends or an early
	/// exit is taken.
	/// </summary>
	private float _lastTimestamp;
	/// <summary>
	/// Written and read by other code through SetEvaluatedEvent and IsEventEvaluated; nothing else
	/// here touches it.
	/// </summary>
	private bool _bEventEvaluated;

	/// <summary>
	/// Window size as floats, kept so a change can be detected and the other side recomputed at
	/// 16:9.
	/// </summary>
	private float _currSW;
	private float _currSH;

	//UI
	private GameObject _overlayGO;
	private GameObject _topGO;
	//Right Click menus
	private GameObject _buildRightClickGO;
	private ContainerRightClick _buildRightClick;
	private GameObject _bulkBinRightClickGO;
	private ContainerBulkBinMenu _bulkBinRightClick;

	public Texture2D cursorTexture;
    public Vector2 hotSpot = Vector2.zero;
    public CursorMode cursorMode = CursorMode.Auto;

	private EventStruct _event;

	private void Awake() {
		//Acquire Main
		DontDestroyOnLoad(transform.gameObject);
		Application.targetFrameRate = 30;
		Application.runInBackground = true;

		_root = GameObject.Find("/UI Root");
		_camera = _root.transform.Find("Camera");
		_tkCamera = GameObject.Find("/UI 2D Root").GetComponent<Camera>();
		_music = _root.transform.Find("Music");

		//-----------------Screen-----------------
		bool b = true;
		if (PlayerPrefs.HasKey("Fullscreen")) {
			int nVal = PlayerPrefs.GetInt("Fullscreen");
			if (nVal == 0) {
				b = false;
			}
		}

		// Fullscreen uses the monitor's current resolution at 60 Hz.
		if (b) {
			//Get into fullscreen mode
			Screen.SetResolution(Screen.currentResolution.width, Screen.currentResolution.height, true, 60);
		} else {
			//We are NOT in fullscreen
			Screen.fullScreen = false;
			//Get the last-used width/height
			if (PlayerPrefs.HasKey("LastWidth") && PlayerPrefs.HasKey("LastHeight")) {
				// The windowed size is restored only when both keys exist; otherwise the window
				// keeps its current size.
				int nWidth = PlayerPrefs.GetInt("LastWidth");
				int nHeight = PlayerPrefs.GetInt("LastHeight");
				Screen.SetResolution(nWidth, nHeight, false, 60);
			}
		}

		//-----------UI Elements-----------
		_overlayGO = _root.transform.Find("Overlay_Panel").gameObject;
		_topGO = _root.transform.Find("Camera/Container_Top").gameObject;
		//Right Click Menus
		_buildRightClickGO = _overlayGO.transform.Find("Container_RightClick").gameObject;
		_buildRightClick = _buildRightClickGO.transform.GetComponent<ContainerRightClick>();
		_bulkBinRightClickGO = _overlayGO.transform.Find("Container_BulkBinMenu").gameObject;
		_bulkBinRightClick = _bulkBinRightClickGO.transform.GetComponent<ContainerBulkBinMenu>();
		//----------------------------------

        _currSW = Screen.width;
		_currSH = Screen.height;

		Cursor.SetCursor(cursorTexture, hotSpot, cursorMode);
	}

	private void Start() {
		// GuiGlobals receives the cameras and music transform found in Awake, which Unity runs
		// before Start.
		GuiGlobals.Instance.Init(_camera, _tkCamera, _music);
		HelperGlobals.Instance.Init();
	    DataGlobals.Instance.Init();
		PlayerGlobals.Instance.Init();

		_allInit = true;

		GuiGlobals.Instance.ShowStartMenu();
	}

	private void _UpdateFullscreen() {
		// this is for non-fullscreen only (or when changing fullscreen to windowed mode)
		if (GuiGlobals.Instance.IsFullscreen() == true || Screen.fullScreen == true) {
			return;
		}

		//ws
		if (_currSW != Screen.currentResolution.width) {
			_currSW = Screen.currentResolution.width;
			_currSH = _currSW * (9f / 16f);
		} else //hs
		if (_currSH != Screen.currentResolution.height) {
			_currSH = Screen.currentResolution.height;
			_currSW = _currSH * (16f / 9f);
		}

		Screen.SetResolution(Mathf.RoundToInt(_currSW), Mathf.RoundToInt(_currSH), false, 60);
	}

	/// <summary>
	/// Storing the new size makes later size comparisons start from it.
	/// </summary>
	public void SetCurrWH(int w, int h) {
		Screen.SetResolution(w, h, false, 60);
		_currSW = w;
		_currSH = h;
	}

	private void Update() {
		if (_allInit == false) {
			return;
		}

		//If the game hasn't started yet, do nothing (load game screen)
		if (GuiGlobals.Instance.IsWorldStarted() == false) {
			return;
		}

		if (GuiGlobals.Instance.IsPaused() == true) {
			return;
		}

		_UpdateWorldTime();
	}

	public void SetEvaluatedEvent(bool b) {
		_bEventEvaluated = b;
	}

	public bool IsEventEvaluated() {
		return _bEventEvaluated;
	}

	private void _UpdateWorldTime() {
		_lastTimestamp += Time.deltaTime;
		// With a 300-second day, the day ends after 300 seconds of unpaused, started play; time
		// past that point is dropped by the reset.
		if (_lastTimestamp >= PlayerGlobals.Instance.GetDayLengthInSeconds())  {
			PlayerGlobals.Instance.PassDays(1);
			GuiGlobals.Instance.PauseShop();
            GuiGlobals.Instance.ShowDayEndMenu();
            ResetTimestamp();
		}
	}

	public void ResetTimestamp() {
		_lastTimestamp = 0f;
	}

	public float GetDaytimePercent() {
		// Fraction of the day elapsed, e.g. 150 of 300 seconds gives 0.5.
		return _lastTimestamp / PlayerGlobals.Instance.GetDayLengthInSeconds();
	}

	public bool CheckPreemptiveExit() {
		// Any started day, fraction in (0, 1], is ended at once and true returned, without the
		// pause or day-end menu; at exactly 0 nothing passes.
		if (GetDaytimePercent () <= 1f && GetDaytimePercent () > 0f) {
			PlayerGlobals.Instance.PassDays (1);
			ResetTimestamp ();
			return true;
		}
		return false;
	}

	public void ShowUI(bool b = true) {
		_overlayGO.SetActive(b);
		_topGO.SetActive(b);
	}

	public void ShowBuildRightClick(ShelfObject shelf, ShelfItemObject shelfItem, PointInt clickPos, bool b) {
		// Shelf, item and position are written even when closing, replacing what the menu held.
		_buildRightClick.SetShelf(shelf);
		_buildRightClick.SetShelfItem(shelfItem);
		_buildRightClick.SetClickPos(clickPos);

		if (b) {
			_buildRightClick.Open();
		} else {
			_buildRightClick.Close();
		}
	}

	public void ShowBulkBinMenu(bool b) {
		if (b) {
			_bulkBinRightClick.Open();
		} else {
			_bulkBinRightClick.Close();
		}
	}

	public void DestroyYoSelf() {
        if (this.gameObject != null) {
            Destroy(this.gameObject);
        }
    }
}
