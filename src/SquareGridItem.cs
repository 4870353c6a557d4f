/*
 * Base grid cell that forwards NGUI press, drag, drag-over and drag-out messages to virtual hooks
 * for subclasses. Awake fetches the sprite and sizes it to 20x20. By default, dragging over a cell
 * tints it red and leaving tints it white. _isDragging is true between drag start and drag end,
 * and drag moves are forwarded only in that window.
 */
using UnityEngine;

public class SquareGridItem : MonoBehaviour {
	protected UISprite _sprite;
	protected bool _isDragging;
		
	//-------------------------------------------------
	// Unity
	//-------------------------------------------------
	
	void Awake() {
		_OnAwake();
	}
	
	// Update is called once per frame
	void Update () {
		
	}	
	
	//protected
	public virtual void _OnAwake() {
		_sprite = GetComponent<UISprite>();
		// An override of _OnAwake that skips this base call leaves _sprite null, and SetColor
		// depends on it.
		_sprite.SetDimensions(20, 20);
	}
	
	public virtual void _OnPress(bool isPressed) {
	}
	
	private void OnPress(bool isPressed) {
		_OnPress(isPressed);
	}
	
	private void OnDragStart() {
		_isDragging = true;
	}
	
	public virtual void _OnDrag() {
		
	}
	
	private void OnDrag(Vector2 delta) {
		// Drag deltas that arrive before OnDragStart or after OnDragEnd are ignored.
		if(!_isDragging) {
			return;
		}
		_OnDrag();
	}
	
	public virtual void _OnDragOver(GameObject draggedObject) {
		SetColor(Color.red);
	}
	
	private void OnDragOver(GameObject draggedObject) {
		_OnDragOver(draggedObject);
	}
	
	public virtual void _OnDragOut(GameObject draggedObject) {
		SetColor(Color.white);
	}
	
	private void OnDragOut(GameObject draggedObject) {
		_OnDragOut(draggedObject);
	}
	
	private void OnDragEnd() {
		_isDragging = false;
	}
	
	//-------------------------------------------------
	// Public
	//-------------------------------------------------
	
	public void SetColor(Color c) {
		_sprite.color = c;
	}
}
