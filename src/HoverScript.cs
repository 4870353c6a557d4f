using UnityEngine;

/// <summary>
/// Calls back with its id when the pointer moves over the object and again when it leaves.
/// </summary>
public class HoverScript : MonoBehaviour
{
	private string _id;
	private GenericCallback<string> _onHoverIn;
	private GenericCallback<string> _onHoverOut;

	public void SetHoverCallbacks(string id, GenericCallback<string> onHoverIn, GenericCallback<string> onHoverOut)
	{
		_id = id;
		_onHoverIn = onHoverIn;
		_onHoverOut = onHoverOut;
	}

	private void OnHover(bool isOver)
	{
		GenericCallback<string> callback = isOver ? _onHoverIn : _onHoverOut;
		if (callback != null)
		{
			callback(_id);
		}
	}
}
