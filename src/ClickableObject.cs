using UnityEngine;

/// <summary>
/// A bird or tumbleweed that crosses the shop while it sells. Clicking it is counted, may drop a
/// gift into storage, and sends it off in a hurry; it is gone once it leaves the view.
/// </summary>
public class ClickableObject : BaseObject
{
	private const float SPEED = 40f;
	private const float GROUND_Y = -80f;

	private Constants.ClickableType _type;
	private Constants.ClickableType _moveType;
	private GenericCallback<ClickableObject> _onDestroy;
	private Vector3 _target;
	private float _speed = SPEED;
	private float _y; // height without the flutter
	private bool _isClicked;

	/// <summary>
	/// type is what it is (counted when clicked); it crosses as moveType says, though whatever
	/// belongs on the ground rolls along it.
	/// </summary>
	public void Initialize(string id, Constants.ClickableType type, GenericCallback<ClickableObject> onDestroy, Constants.ClickableType moveType)
	{
		_type = type;
		_moveType = (type == Constants.ClickableType.Ground) ? Constants.ClickableType.Ground : moveType;
		_onDestroy = onDestroy;
		GetComponent<tk2dSprite>().SetSprite(id);
		GetComponent<BoxCollider>().size = new Vector3(16f, 16f, 1f);

		float side = (Random.value < 0.5f) ? -1f : 1f;
		float edge = GuiGlobals.Instance.ReturnShopWidthGridSize() * 10f + 240f;
		_y = (_moveType == Constants.ClickableType.Flying) ? Random.Range(70f, 140f) : GROUND_Y;
		transform.localPosition = new Vector3(side * edge, _y, 0f);
		_target = new Vector3(-side * edge, _y, 0f);
	}

	void Update()
	{
		if (_onDestroy == null || !_isMoving)
			return;
		Vector3 pos = Vector3.MoveTowards(new Vector3(transform.localPosition.x, _y, 0f), _target, _speed * Time.deltaTime);
		_y = pos.y;
		float bob = (_moveType == Constants.ClickableType.Flying && !_isClicked) ? Mathf.Sin(Time.time * 3f) * 4f : 0f;
		transform.localPosition = new Vector3(pos.x, pos.y + bob, 0f);
		if (Vector3.Distance(pos, _target) < 0.01f)
			_onDestroy(this);
	}

	private void OnClick()
	{
		if (_isClicked || GuiGlobals.Instance.IsPaused())
			return;
		_isClicked = true;
		PlayerGlobals.Instance.AddTotalClickablesClicked(_type);
		GuiGlobals.Instance.PlaySoundEffect(Constants.SoundEffect.CHIRP2);
		if (Random.Range(0, 100) < PlayerGlobals.Instance.GetPercentGiftRate())
		{
			string gift = PlayerGlobals.Instance.GetRandomGiftForClickable();
			int amount = 1 + PlayerGlobals.Instance.GetGiftBonus();
			PlayerGlobals.Instance.AddItemToStorage(gift, amount);
			GuiGlobals.Instance.ShowAnimatedText(string.Format("+{0} {1}", amount, DataGlobals.Instance.GetEquipmentById(gift).name),
				HelperGlobals.Instance.GetLocalShopWorldToScreen(transform), 1.5f);
		}
		// Off it goes: up and away when flying, faster along the ground otherwise; gone on arrival.
		_speed = SPEED * 4f;
		if (_moveType == Constants.ClickableType.Flying)
			_target = new Vector3(transform.localPosition.x + (_target.x - transform.localPosition.x) * 0.2f, 320f, 0f);
	}
}
