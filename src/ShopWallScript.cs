using UnityEngine;

/// <summary>
/// The shop's back wall as a trigger: it reports whatever comes into the shop's area.
/// </summary>
public class ShopWallScript : MonoBehaviour
{
	private GenericCallback<Collider> _onEnter;

	public void Initialize(GenericCallback<Collider> onEnter)
	{
		_onEnter = onEnter;
		tk2dTiledSprite wall = GetComponent<tk2dTiledSprite>();
		BoxCollider box = GetComponent<BoxCollider>();
		box.isTrigger = true;
		box.size = new Vector3(wall.dimensions.x, wall.dimensions.y, 1f);
	}

	private void OnTriggerEnter(Collider other)
	{
		if (_onEnter != null)
			_onEnter(other);
	}
}
