/*
 * Settings window with Options, Credits and Save buttons and a foldout panel of fullscreen, sound
 * and music toggles. On awake it finds each child by path and seeds the toggles from the screen
 * state, GuiGlobals and saved prefs. It pushes those values back into GuiGlobals, subscribes the
 * handlers, sets the captions and then calls base. Each toggle handler applies its change and
 * stores the new value as a 1/0 pref. Closing always restores 1x time and unpauses the shop.
 */
using UnityEngine;

public class SettingsWindow : BaseWindow {

	private UIButton _buttonOptions;
	private UIButton _buttonCredits;
	private UIButton _buttonSave;
	
	private UIToggle _toggleFullscreen;
	private UIToggle _toggleSounds;
	private UIToggle _toggleMusic;
	
	private BaseWindow _panelSettings;	

	//----------------------------------------------------------
	// Standard methods
	//----------------------------------------------------------
	
	public override void _OnAwake() {
		
		// get buttons

		_buttonOptions = transform.Find("Grid/Options").GetComponent<UIButton>();
		// Handlers are attached in awake, so each button gets them once per instance.
		EventDelegate.Add(_buttonOptions.onClick, _OnOptionsClick);
		
		_buttonCredits = transform.Find("Grid/Credits").GetComponent<UIButton>();
		EventDelegate.Add(_buttonCredits.onClick, _OnCreditsClick);

		_buttonSave = transform.Find("Grid/Save").GetComponent<UIButton>();
		EventDelegate.Add(_buttonSave.onClick, _OnSaveClick);
		
		//settings foldout
		_panelSettings = transform.Find("PanelSettings").GetComponent<BaseWindow>();
		_toggleFullscreen = _panelSettings.transform.Find ("FullscreenToggle").GetComponent<UIToggle> ();

		// The value is set before _OnFullscreenToggle is subscribed, so seeding neither logs nor
		// writes a pref.
		_toggleFullscreen.value = Screen.fullScreen;
		// GuiGlobals starts out fullscreen; a windowed start from the pref must reach it too
		GuiGlobals.Instance.ToggleFullscreen(Screen.fullScreen);
		EventDelegate.Add(_toggleFullscreen.onChange, _OnFullscreenToggle);
		
		_toggleSounds = _panelSettings.transform.Find ("SoundToggle").GetComponent<UIToggle> ();
		// GuiGlobals' current state is the default; a saved "SoundOn" pref overrides it and is
		// pushed back so the audio matches the toggle. Only a stored 1 reads as on.
		_toggleSounds.value = GuiGlobals.Instance.IsSoundOn();
		if (PlayerPrefs.HasKey ("SoundOn")) {
			_toggleSounds.value = PlayerPrefs.GetInt("SoundOn")==1 ? true : false;
			GuiGlobals.Instance.ToggleSound(_toggleSounds.value);
		}
		
		_toggleMusic = _panelSettings.transform.Find ("MusicToggle").GetComponent<UIToggle> ();
		_toggleMusic.value = GuiGlobals.Instance.IsMusicOn();
		if (PlayerPrefs.HasKey ("MusicOn")) {
			_toggleMusic.value = PlayerPrefs.GetInt ("MusicOn") == 1 ? true : false;
			GuiGlobals.Instance.ToggleMusic(_toggleMusic.value);
		}
		// Both audio handlers subscribe only after seeding, so loading prefs does not rewrite
		// them.
		EventDelegate.Add(_toggleMusic.onChange, _OnMusicToggle);
		
		EventDelegate.Add(_toggleSounds.onChange, _OnSoundsToggle);

		// captions the scene's labels held
		_Caption(_buttonOptions, "Options");
		_Caption(_buttonCredits, "Credits");
		_Caption(_buttonSave, "Save");
		_Caption(_toggleFullscreen, "Fullscreen");
		_Caption(_toggleSounds, "Sound");
		_Caption(_toggleMusic, "Music");
		// _backButton and _okButton are inherited fields, and they are used here before
		// base._OnAwake runs.
		_Caption(_backButton, "Close");
		_Caption(_okButton, "OK");
		
		// base
		base._OnAwake();
	}

	public override void _OnOpen() {	
		// base
		base._OnOpen();
	}
	
	public override void _OnClose() {
		// always set the speed back to 1x
		Time.timeScale = 1;
		
		// always unpause shop
		GuiGlobals.Instance.UnpauseShop();
		
		// call base
		base._OnClose();
	}
	
	private void _OnSoundsToggle(){
		HelperGlobals.Instance.SendMessage("Sounds Toggled " + _toggleSounds.value, Constants.DebugType.Message);
		GuiGlobals.Instance.ToggleSound(_toggleSounds.value);
		
		// Stored as 1 for on and 0 for off, the same form awake reads back.
		int val = _toggleSounds.value ? 1 : 0;
		PlayerPrefs.SetInt ("SoundOn", val);
	}
	
	private void _OnMusicToggle(){
		HelperGlobals.Instance.SendMessage("Music Toggled " + _toggleMusic.value, Constants.DebugType.Message);
		GuiGlobals.Instance.ToggleMusic(_toggleMusic.value);
		
		int val = _toggleMusic.value ? 1 : 0;
		PlayerPrefs.SetInt ("MusicOn", val);
	}
	
	private void _OnFullscreenToggle(){
		HelperGlobals.Instance.SendMessage("Fullscreen Toggled " + _toggleFullscreen.value, Constants.DebugType.Message);
		GuiGlobals.Instance.ToggleFullscreen(_toggleFullscreen.value);
		// The "Fullscreen" pref is written here, but awake seeds the toggle from Screen.fullScreen
		// and not from this pref.
		if(!_toggleFullscreen.value){
			PlayerPrefs.SetInt ("Fullscreen", 0);
		} else {
			PlayerPrefs.SetInt ("Fullscreen", 1);
		}
	}
	
	
	//----------------------------------------------------------
	// Private
	//----------------------------------------------------------
	
	private static void _Caption(Component control, string text) {
		// Each captioned control needs a direct child named "Label" that carries a UILabel.
		control.transform.Find("Label").GetComponent<UILabel>().text = text;
	}

	private void _OnOptionsClick() {
		_panelSettings.Open();
	}
	
	private void _OnCreditsClick() {
		// Uses NGUI colour tags, with [-] closing each colour; {0} is filled with
		// Application.version.
		GuiGlobals.Instance.ShowSimpleMessage(string.Format("[6C6D7EFF]Version {0}[-]\nDeveloped by Rowan Vale\n[86ACBFFF][ef8e8e]www.gamestudio.example[-]\nAdditional Credits[-]\nArt: Mira Lenz\nMusic: Otto Brandt", Application.version), true, null);
	}
		
	private void _OnSaveClick() {
		// Save opens only on the world map after the First_Time_Shop unlock; otherwise a message
		// points the player to the world map.
		if(GuiGlobals.Instance.IsOnWorldMap() && PlayerGlobals.Instance.IsQuestUnlocked(Constants.UnlockId.First_Time_Shop)){
			GuiGlobals.Instance.OpenSaveData();
		}else{
			GuiGlobals.Instance.ShowSimpleMessage("Cannot Save at this time\nTry saving from the World Map", true, null);
		}

	}
}
