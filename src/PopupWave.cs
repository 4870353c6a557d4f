/*
 * Shows a rapidly changing character face while the game runs in slow motion, and reports the face
 * left on screen when the player presses back. Opening sets _hasStarted. From then on FixedUpdate
 * re-applies the slowed scale that OnEnable worked out and picks a new face each physics step.
 * Back first undoes the slowdown and stops the cycling. With a callback set, it then runs a
 * delayed coroutine that reports the id, closes all windows and unpauses the shop; without one, it
 * closes and unpauses at once.
 */
using UnityEngine;
using System.Collections;

public class PopupWave : BaseWindow {
	
	/// <summary>
	/// Set through SetBackCallback. When it is null, _OnBack closes at once instead of waiting and
	/// reporting the id.
	/// </summary>
	private GenericCallback<string> _callback;
	private UISprite _graphic;
	
	private string _id;
	/// <summary>
	/// True only between _OnOpen and _OnBack or OnDisable; FixedUpdate does nothing while it is
	/// false.
	/// </summary>
	private bool _hasStarted = false;
	/// <summary>
	/// Worked out once per enable: a scale of 1 with a rate of 4 gives 0.25.
	/// </summary>
	private float newTimeScale;
	/// <summary>
	/// Pairs each division of the delta times with exactly one multiplication in _ResetTimeScale.
	/// </summary>
	private bool _stepsSlowed = false;
	
	//----------------------------------------------------------
	// Unity 
	//----------------------------------------------------------
	
	private void FixedUpdate() {
		if(!_hasStarted){
			return;
		}
		// Puts the slowdown back whenever something else changed the scale mid-spin.
		if(Time.timeScale != newTimeScale){
			_UpdateTimeScale();
		}
		string id = DataGlobals.Instance.GetRandomCharacterId();
		if(id == "noble00" || id == "noble01" || id == "crier00" || id == "pollster00" || id == "plebian00" || id == "plebian01" || id == "king00" || id == "queen00") return;//don't display non-face human characters
		// When a listed id is drawn, the previous face and _id stay in place for that step.
		_id = id;
		_graphic.spriteName = DataGlobals.Instance.GetCharacterDataById(_id).face_sprite;
	}

	private void _UpdateTimeScale(){
		Time.timeScale = newTimeScale;
		// The steps are shortened once a spin, however often the scale is set again.
		if (_stepsSlowed) return;
		_stepsSlowed = true;
		// With rate 4, a fixed step of 0.02 becomes 0.005, so at 0.25 scale there are still 50
		// steps per real second and the faces change just as fast.
		Time.fixedDeltaTime /= PlayerGlobals.Instance.GetSlotSlowdownRate();
		Time.maximumDeltaTime /= PlayerGlobals.Instance.GetSlotSlowdownRate();
	}
	private void _ResetTimeScale(){
		// Only undoes the slowdown if it is still the one applied, so a scale another script set
		// is kept; the shortened steps are put back once either way.
		if (Time.timeScale == newTimeScale) {
			Time.timeScale = 1;
		}
		if (_stepsSlowed) {
			_stepsSlowed = false;
			// Multiplies by the same rate, so 0.005 returns to 0.02.
			Time.fixedDeltaTime *= PlayerGlobals.Instance.GetSlotSlowdownRate();
			Time.maximumDeltaTime *= PlayerGlobals.Instance.GetSlotSlowdownRate();
		}
	}
	
	//----------------------------------------------------------
	// Public methods
	//----------------------------------------------------------
	
	public void SetBackCallback(GenericCallback<string> cb) {
		_callback = cb;
	}
	
	//----------------------------------------------------------
	// Protected
	//----------------------------------------------------------
	
	public override void _OnAwake() {
		_graphic = transform.Find("Face/Sprite").GetComponent<UISprite>();
		
	}
	
	public override void _OnOpen() {
		_hasStarted = true;
		// _backButton is inherited and is re-enabled on every open.
		_backButton.isEnabled = true;
		base._OnOpen();
	}
	
	/// <summary>
	/// Two seconds in total: the id is reported after 1.5 s and the windows close 0.5 s later.
	/// </summary>
	private IEnumerator _DelayCloseAndCallback() {
		yield return new WaitForSeconds(1.5f);
		
		_callback(_id);
		yield return new WaitForSeconds(0.5f);
		GuiGlobals.Instance.CloseAllWindows();
		GuiGlobals.Instance.UnpauseShop();
		
	}
	
	public override void _OnBack() {
		// Resetting and clearing _hasStarted first freezes the face, so the id reported later is
		// the one on screen.
		_ResetTimeScale();
		_hasStarted = false;
		if(_callback != null) {
			StartCoroutine("_DelayCloseAndCallback");
		} else {
			GuiGlobals.Instance.CloseAllWindows();
			GuiGlobals.Instance.UnpauseShop();
		}
	}	
	
	//----------------------------------------------------------
	// Private
	//----------------------------------------------------------
	private void OnEnable(){
		// Divides whatever scale is current at enable time, so a scale that is already slowed ends
		// up lower still.
		newTimeScale = Time.timeScale / PlayerGlobals.Instance.GetSlotSlowdownRate();
	}
	private void OnDisable() {
		_hasStarted = false;
	}
}
