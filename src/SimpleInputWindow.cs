/*
 * Quantity prompt whose label text is set by other code through SetInputValue. On back it parses
 * the text to an int, dropping one percent sign, and passes the source id and quantity to the
 * optional callback before the base back handling. Disabling clears the id, so SetSource is needed
 * before each use.
 */
using UnityEngine;

public class SimpleInputWindow : BaseWindow {

	private CustomCallbackStringInt _backCallback;
	
	private UILabel _label;
	private string _id;
	
	//----------------------------------------------------------
	// Standard methods
	//----------------------------------------------------------
	
	public override void _OnAwake() {
		// Get objects
		_label = transform.Find("Label").GetComponent<UILabel>();
		
		base._OnAwake();
	}
		
	public override void _OnOpen() {

		// Every open resets the display to "1".
		_label.text = "1";
		base._OnOpen();
	}
	
	public void SetInputValue(string strInput){

		_label.text = strInput;
	}

	public void SetSource(string id) {
		_id = id;
	}
	public string GetSource () {
		return _id;
	}

	public void SetBackCallback(CustomCallbackStringInt newCB) {
		_backCallback = newCB;
	}
	
	public override void _OnBack() {
		int qty = 1;
		try{
			string text = _label.text;
			// Only the first '%' is removed: "50 %" becomes "50", which parses to 50.
			if(text.Contains("%")){
				int index = text.IndexOf('%');
				text = text.Remove(index, 1);
				text = text.Trim ();
			}
			// If parsing fails, for example on "abc" or empty text, the error is logged and qty
			// stays 1.
			qty = int.Parse (text);
		}catch(System.Exception exc){
			HelperGlobals.Instance.SendMessage ("Cannot parse quantity fron BulkBinInventory: " + exc.Message, Constants.DebugType.Error);
		}
		// The callback runs before base._OnBack.
		if(_backCallback != null) {
			//callback!
			_backCallback(_id, qty);
		}
		
		base._OnBack();
	}
	
	//----------------------------------------------------------
	// Unity
	//----------------------------------------------------------
	
	private void OnDisable() {
		_id = null;
	}
}
