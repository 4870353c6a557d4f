/*
 * Back-action window that passes its label text, together with the item id and source from
 * SetItemAndSource, to an optional three-string callback, then runs the base back behaviour.
 */
using UnityEngine;

public class SimpleWindow : BaseWindow {

	// callbacks
	private GenericCallbackTriple<string> _backCallback;
	
	private UILabel _label;
	private string _id;
	private string _source;
	//----------------------------------------------------------
	// Standard methods
	//----------------------------------------------------------
	
	public override void _OnAwake() {
		// Get objects
		_label = transform.Find("Label").GetComponent<UILabel>();
		
		base._OnAwake();
	}
	
	public void SetItemAndSource(string id, string source) {
		_id = id;
		_source = source;
	}
	
	public void SetBackCallback(GenericCallbackTriple<string> newCB) {
		_backCallback = newCB;
	}
	
	public override void _OnBack() {
		// was there even a callback done?
		if(_backCallback != null) {
			// callback!
			_backCallback(_label.text, _id, _source);
		}
		
		// call base
		base._OnBack();
	}
	
	//----------------------------------------------------------
	// Unity
	//----------------------------------------------------------
	
	private void OnDisable() {
		// After a reopen the callback receives nulls unless SetItemAndSource is called again.
		_id = null;
		_source = null;
	}
}
