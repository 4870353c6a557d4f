using UnityEngine;

/// <summary>
/// A character's graphic: skin (the body sprite and its walk animation), hair in its colour, and
/// clothing, set by hand or from the character's data; an emotion icon and a speech bubble that
/// fade after a while; a star over special characters.
/// </summary>
public class CharacterObject : BaseObject
{
	protected const float EMOTION_SECONDS = 2.5f;

	protected string _id;
	protected CharacterData _data;
	protected bool _isSpecial;

	protected tk2dSprite _sprite;
	protected tk2dSpriteAnimator _animator;
	protected tk2dSprite _hair;
	protected tk2dSprite _clothing;
	protected tk2dSprite _emotion;
	protected GameObject _speech;
	protected UILabel _speechLabel;
	protected tk2dSprite _bubble;
	protected GameObject _star;

	private float _speechTime;
	private float _emotionTime;

	protected virtual void Awake()
	{
		_sprite = GetComponent<tk2dSprite>();
		_animator = GetComponent<tk2dSpriteAnimator>();
		_hair = transform.Find("Hair").GetComponent<tk2dSprite>();
		_clothing = transform.Find("Clothing").GetComponent<tk2dSprite>();
		_emotion = transform.Find("Emotion").GetComponent<tk2dSprite>();
		_emotion.transform.localPosition = new Vector3(0f, 30f, 0f);
		_emotion.gameObject.SetActive(false);
		_speech = transform.Find("Speech").gameObject;
		_speech.transform.localPosition = new Vector3(0f, 40f, 0f);
		_bubble = _speech.GetComponent<tk2dSprite>();
		_bubble.SetSprite("bubble00");
		_speechLabel = _speech.transform.Find("Label").GetComponent<UILabel>();
		_speech.SetActive(false);
		_star = transform.Find("Star").gameObject;
		_star.transform.localPosition = new Vector3(0f, 26f, 0f);
		_star.GetComponent<tk2dSprite>().SetSprite("star00");
		_star.SetActive(false);
	}

	protected virtual void Update()
	{
		if (_speechTime > 0f && (_speechTime -= Time.deltaTime) <= 0f)
			_speech.SetActive(false);
		if (_emotionTime > 0f && (_emotionTime -= Time.deltaTime) <= 0f)
			_emotion.gameObject.SetActive(false);
	}

	/// <summary>
	/// Hair is drawn fully transparent when the outfit hides it.
	/// </summary>
	public void SetGraphicManually(string hair, Color32 hairColor, string clothing, string skin)
	{
		_sprite.SetSprite(skin);
		_animator.Play(Constants.GetAnimatorByString(skin));
		DecorationData outfit = DataGlobals.Instance.GetDecorationData(DataGlobals.Instance.FindOutfitIdBySprite(clothing));
		byte alpha = (outfit != null && outfit.HideHair()) ? (byte)0 : (byte)255;
		_hair.color = new Color32(hairColor.r, hairColor.g, hairColor.b, alpha);
		_hair.gameObject.SetActive(hair != null);
		if (hair != null)
			_hair.SetSprite(hair);
		_clothing.gameObject.SetActive(clothing != null);
		if (clothing != null)
			_clothing.SetSprite(clothing);
	}

	/// <summary>
	/// Dresses the character as the player.
	/// </summary>
	public void RefreshGraphicAutomatically()
	{
		SetGraphicManually(PlayerGlobals.Instance.GetSelfHair(), PlayerGlobals.Instance.GetSelfHairColor(),
			PlayerGlobals.Instance.GetSelfClothing(), PlayerGlobals.Instance.GetSelfSkin());
	}

	/// <summary>
	/// A look picked at random from the character's data; one without skins is drawn whole by
	/// its own sprite.
	/// </summary>
	protected void _SetGraphicFromData()
	{
		AnimatorData looks = _data.animator;
		if (looks == null || looks.GetSkin().Count == 0)
		{
			_sprite.SetSprite(_data.sprite);
			_hair.gameObject.SetActive(false);
			_clothing.gameObject.SetActive(false);
			return;
		}
		Color32 hairColor = new Color32((byte)Random.Range(40, 256), (byte)Random.Range(30, 220), (byte)Random.Range(20, 160), 255);
		SetGraphicManually(looks.GetHair().Count > 0 ? looks.GetRandomHair() : null, hairColor,
			looks.GetClothing().Count > 0 ? looks.GetRandomClothing() : null, looks.GetSkinByIndex(Random.Range(0, looks.GetSkin().Count)));
	}

	public void ShowText(string msg, float time, bool showBubble = true)
	{
		_speechLabel.text = msg;
		_bubble.enabled = showBubble;
		_speech.SetActive(true);
		_speechTime = time;
	}

	public void HideText()
	{
		_speech.SetActive(false);
		_speechTime = 0f;
	}

	/// <summary>
	/// Shows the emotion unless another one is showing.
	/// </summary>
	public void ShowEmotion(Constants.Emotions emo)
	{
		if (!_emotion.gameObject.activeSelf)
			ForceShowEmotion(emo);
	}

	public void ForceShowEmotion(Constants.Emotions emo)
	{
		_emotion.SetSprite("emo_" + emo.ToString().ToLower());
		_emotion.gameObject.SetActive(true);
		_emotionTime = EMOTION_SECONDS;
	}

	public bool IsSpecial()
	{
		return _isSpecial;
	}

	public Constants.HeroClass GetHeroClass()
	{
		return _data.hero_class;
	}

	public Constants.Gender GetHeroGender()
	{
		return _data.gender;
	}

	public string GetFaceSpriteString()
	{
		return _data.face_sprite;
	}
}
