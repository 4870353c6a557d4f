using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A character who can visit the shops: customer, special character, companion or manager.
/// </summary>
public class CharacterData : BaseItemData
{
	public Constants.HeroClass hero_class;
	public Constants.Gender gender;
	public string face_sprite;
	/// <summary>
	/// The looks a customer of this kind is drawn with; null for characters that never walk in.
	/// </summary>
	public AnimatorData animator;

	private List<string> _likedItems;
	private string _sellSkill;
	private string _world;

	public CharacterData(string category, string sprite, string name, string desc, int cost, string unlock,
		Constants.HeroClass heroClass, Constants.Gender gender, string faceSprite, AnimatorData animator,
		List<string> likedItems, string sellSkill, string world)
		: base(category, sprite, name, desc, cost, unlock)
	{
		hero_class = heroClass;
		this.gender = gender;
		face_sprite = faceSprite;
		this.animator = animator;
		_likedItems = likedItems;
		_sellSkill = sellSkill;
		_world = world;
	}

	/// <summary>
	/// Secondary item categories this character prefers to buy.
	/// </summary>
	public List<string> GetLikedItems()
	{
		return _likedItems;
	}

	/// <summary>
	/// Skill id used when this character manages a shop.
	/// </summary>
	public string GetSellSkill()
	{
		return _sellSkill;
	}

	/// <summary>
	/// The only world the character shows up in; null for every world.
	/// </summary>
	public string GetWorld()
	{
		return _world;
	}
}
