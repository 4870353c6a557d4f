/*
 * Builds and runs a save/load slot picker: Open clears the grid, then fills it with slot buttons
 * for either saving or loading, and each button's click goes to the matching numbered-slot
 * handler. Slot 0 is the autosave, and slots 1 to 10 are listed in order up to and including the
 * first one whose file is missing. Every handler builds the file path the same way, under
 * Application.dataPath/SaveData/, with an extra Steam id folder when cloud storage is enabled for
 * the account. Opening hides the top panel and overlay UI, and going back restores them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class ContainerGameData : BaseWindow
{
    /// <summary>
    /// Prefab cloned once for each slot button shown in the grid.
    /// </summary>
    public GameObject GameDataSlot;
    /// <summary>
    /// These references are looked up in _OnStart, which must run before Open.
    /// </summary>
    private UIScrollView _scrollView;
    private UIGrid _grid;
    private List<ButtonGameSlot> _slots;
    private UIButton _panelBackButton;
    private UIButton _cancelButton;

    public void Open(Constants.GameData state)
    {
        // Slots from the previous opening are removed first, so each call shows only the current
        // mode's buttons.
        HelperGlobals.Instance.DestroyAllChildren(_grid.transform);
        // The new slots wake (find their labels) only under an active window.
        gameObject.SetActive(true);

        if (state == Constants.GameData.Save)
        {
            _OnOpenSave();
        }
        else
        {
            _OnOpenLoad();
        }

        base._OnOpen();
    }

    private void _OnOpenLoad()
    {
        // Up to 11 slots are checked, 0 to 10, and the loop stops early at the first missing
        // numbered file.
        for (int i = 0; i < 11; i++)
        {
            GameObject newObject = NGUITools.AddChild(_grid.gameObject, GameDataSlot);
            ButtonGameSlot button = newObject.GetComponent<ButtonGameSlot>();
            button.Initialize(button.gameObject.name, i, _OnLoadNumberedSlot);
            // Inserting at i keeps the new button at index i, so _slots[i] below is always the
            // button just made.
            _slots.Insert(i, button);

            string dataPath = string.Format("{0}/SaveData/", Application.dataPath);
            int steamId = HelperGlobals.Instance.GetSteamIdInt();
            // Example: with cloud enabled and Steam id 42, slot 3 resolves to
            // <dataPath>/SaveData/42/_SaveFile_3, and without cloud to
            // <dataPath>/SaveData/_SaveFile_3.
            if (Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount())
            {
                dataPath = string.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
            }

            string dataFile = string.Format("{0}{1}{2}", dataPath, "_SaveFile_", i);
            if (!System.IO.File.Exists(dataFile))
            {
                Debug.Log(dataFile + " does not exist");
                // A missing autosave only disables slot 0 and the loop goes on; a missing numbered
                // file becomes the new-game slot and ends the list. Example: with files 0, 1 and 2
                // present, slots 0 to 3 are shown and slot 3 reads "Start New Game".
                if (i != 0)
                {
                    _slots[i].SetText("Start New Game", i);
                    break;
                }
                else
                {
                    _slots[i].SetText("No AutoSave Data", i);
                    _slots[i].GetComponent<UIButton>().isEnabled = false;
                }
            }
            else
            {
                Debug.Log(dataFile + " exists");
                if (i == 0)
                {
                    _slots[i].SetLargeText("Load AutoSave Data", i);
                }
                else
                {
                    _slots[i].SetLargeText("Load Save File", i);
                }
            }
        }

        _scrollView.ResetPosition();
        _grid.repositionNow = true;
        _panelBackButton.gameObject.SetActive(false);
    }

    /// <summary>
    /// Loads the slot's file if it exists. Otherwise the click came from the "Start New Game" slot,
    /// so character creation is shown and the picker closes.
    /// </summary>
    protected void _OnLoadNumberedSlot(int index)
    {
        // The slot number is stored before either branch, so a later save from a new game goes to
        // this slot.
        PlayerGlobals.Instance.SetSaveSlotNumber(index);

        int steamId = HelperGlobals.Instance.GetSteamIdInt();
        string dataPath = string.Format("{0}/SaveData/", Application.dataPath);
        if (Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount())
        {
            dataPath = string.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
        }

        string dataFile = string.Format("{0}{1}{2}", dataPath, "_SaveFile_", index);
        if (System.IO.File.Exists(dataFile))
        {
            PlayerGlobals.Instance.LoadSaveData(dataFile, index);
        }
        else
        {
            GuiGlobals.Instance.ShowCharacterCreation();
            Close();
        }
    }

    private void _OnOpenSave()
    {
        // Same listing as loading, but slot 0 is always shown disabled whether or not an autosave
        // exists, so the player can only save to numbered slots.
        for (int i = 0; i < 11; i++)
        {
            GameObject newObject = NGUITools.AddChild(_grid.gameObject, GameDataSlot);
            ButtonGameSlot button = newObject.GetComponent<ButtonGameSlot>();
            button.Initialize(button.gameObject.name, i, _OnSaveNumberedSlot);
            _slots.Insert(i, button);

            if (i != 0)
            {
                int steamId = HelperGlobals.Instance.GetSteamIdInt();
                string dataPath = string.Format("{0}/SaveData/", Application.dataPath);
                if (Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount())
                {
                    dataPath = string.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
                }

                string dataFile = string.Format("{0}{1}{2}", dataPath, "_SaveFile_", i);
                if (!System.IO.File.Exists(dataFile))
                {
                    // The first missing file is offered as a new save and ends the list, so there
                    // is at most one empty slot.
                    _slots[i].SetLargeText(string.Format("New Save File {0}", i), i);
                    break;
                }
                else
                {
                    _slots[i].SetLargeText(string.Format("Save File {0}", i), i);
                }
            }
            else
            {
                _slots[i].SetText("AutoSave Data", i);
                _slots[i].GetComponent<UIButton>().isEnabled = false;
            }
        }

        _scrollView.ResetPosition();
        _grid.repositionNow = true;
        _panelBackButton.gameObject.SetActive(true);
    }

    /// <summary>
    /// An existing numbered file needs confirmation through an option message before it is
    /// overwritten. Index 0 is saved without asking, and a missing file is saved at once.
    /// </summary>
    protected void _OnSaveNumberedSlot(int index)
    {
        // Sets the target slot before any save path runs.
        PlayerGlobals.Instance.SetSaveSlotNumber(index);

        int steamId = HelperGlobals.Instance.GetSteamIdInt();
        string dataPath = string.Format("{0}/SaveData/", Application.dataPath);
        if (Steamworks.SteamRemoteStorage.IsCloudEnabledForAccount())
        {
            dataPath = string.Format("{0}/SaveData/{1}/", Application.dataPath, steamId);
        }

        string dataFile = string.Format("{0}{1}{2}", dataPath, "_SaveFile_", index);
        if (System.IO.File.Exists(dataFile))
        {
            if (index == 0)
            {
                _OverwriteSave();
            }
            else
            {
                GuiGlobals.Instance.ShowSimpleOptionMessage("This will overwrite current saved data", true, _OverwriteSave, null);
            }
        }
        else
        {
            _SaveNewFile();
        }
    }

    /// <summary>
    /// Saves, then leaves through _OnBack so the top panel and overlay UI are shown again.
    /// </summary>
    protected void _SaveNewFile()
    {
        PlayerGlobals.Instance.ForceSaveData();
        _OnBack();
    }

    /// <summary>
    /// Overwriting and saving new data take the same path; the confirmation dialog is the only
    /// difference.
    /// </summary>
    protected void _OverwriteSave()
    {
        _SaveNewFile();
    }

    public override void _OnStart()
    {
        _scrollView = transform.Find("Panel_DataButtons").GetComponent<UIScrollView>();
        _grid = _scrollView.transform.Find("Grid").GetComponent<UIGrid>();
        _slots = new List<ButtonGameSlot>();
        // The back button is hidden while loading and shown while saving.
        _panelBackButton = transform.Find("Panel/BackButton").GetComponent<UIButton>();
        EventDelegate.Add(_panelBackButton.onClick, _OnBack);
        _panelBackButton.transform.Find("Label").GetComponent<UILabel>().text = "Back";
        // The main menu button asks for confirmation before ForceRestart, because leaving drops
        // unsaved progress.
        _AddButton("Panel/MainMenuButton", "Main Menu", OnClickMainMenu);

        base._OnStart();
    }

    public void OnClickMainMenu()
    {
        GuiGlobals.Instance.ShowSimpleOptionMessage("Unsaved changes will be lost\nGo to Main Menu?", true, ForceRestart, null);
    }

    /// <summary>
    /// Undestroyable objects are destroyed first so they do not carry into the freshly loaded
    /// "Loading" scene, which replaces every open scene.
    /// </summary>
    public void ForceRestart()
    {
        GuiGlobals.Instance.DestroyUndestroyables();
        SceneManager.LoadScene("Loading", LoadSceneMode.Single);
        GuiGlobals.Instance.ShowStartMenu();
    }

    /// <summary>
    /// Unloads the shop scene, resets player state, then goes through slot 0's load path. If no
    /// autosave file exists, that path opens character creation instead.
    /// </summary>
    public void ForceLoadAutosave()
    {
        SceneManager.UnloadSceneAsync("Shop");
        PlayerGlobals.Instance.Init();
        _OnLoadNumberedSlot(0);
    }

    public override void _OnOpen()
    {
        base._OnOpen();
        GuiGlobals.Instance.HideTopPanel();
        GuiGlobals.Instance.ShowOverlayUI(false);
    }

    public override void _OnBack()
    {
        GuiGlobals.Instance.ShowTopPanel();
        GuiGlobals.Instance.ShowOverlayUI(true);

        base._OnBack();
    }

    /// <summary>
    /// Whenever this window is disabled, game time returns to normal speed.
    /// </summary>
    void OnDisable()
    {
        Time.timeScale = 1.0f;
    }
}
