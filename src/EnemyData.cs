using UnityEngine;

/// <summary>
/// A dungeon enemy or boss.
/// </summary>
public class EnemyData
{
	public string name;
	public string sprite;
	/// <summary>
	/// Name of the animation clip the enemy plays.
	/// </summary>
	public string animator;
	public Color TintColor;
	public int hp;
	public int attack;

	public EnemyData(string name, string sprite, string animator, Color tintColor, int hp, int attack)
	{
		this.name = name;
		this.sprite = sprite;
		this.animator = animator;
		TintColor = tintColor;
		this.hp = hp;
		this.attack = attack;
	}
}
