/*
 * Grid item that reports the pointer's world position on each drag event and keeps its colour when
 * other items are dragged over or out of it.
 */
using UnityEngine;

public class SquareGridItemDraggable : SquareGridItem {
	
	private GenericCallback<Vector3> _dragCallback;
	
	//-------------------------------------------------
	// Public methods
	//-------------------------------------------------
	
	public void SetDragCallback(GenericCallback<Vector3> cb) {
		_dragCallback = cb;
	}
	
	public override void _OnDrag() {
		// Maps the mouse's screen position through the UI camera at depth 0.
		Vector3 newPos = GuiGlobals.Instance.GetUICamera().ScreenToWorldPoint(
			new Vector3(
				Input.mousePosition.x,
				Input.mousePosition.y,
				0));
		if(_dragCallback != null) {
			_dragCallback(newPos);
		}
	}
	
	/// <summary>
	/// Empty overrides drop the base red and white tinting.
	/// </summary>
	public override void _OnDragOver(GameObject draggedObject) {
	}
	
	public override void _OnDragOut(GameObject draggedObject) {
	}
}
