using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A dungeon (or a side shop such as the farm, told apart by DungeonType): its battle, drops and
/// what beating it unlocks. GetCost is the entry fee.
/// </summary>
public class DungeonData : BaseItemData
{
	public Constants.DungeonEffect DungeonType;
	public int Level;
	public int EnemyCount;
	public int MinDropCount;
	public float Speed;
	public Constants.UnlockId UnlocksThis;
	public string background;
	public string ground;
	public string boss;
	public List<string> props;
	public List<string> enemies;
	public List<string> drops;
	public List<string> special_drops;

	public DungeonData(string category, string sprite, string name, string desc, int cost, string unlock,
		Constants.DungeonEffect dungeonType, int level, int enemyCount, int minDropCount, float speed, Constants.UnlockId unlocksThis,
		string background, string ground, string boss, List<string> props, List<string> enemies, List<string> drops, List<string> specialDrops)
		: base(category, sprite, name, desc, cost, unlock)
	{
		DungeonType = dungeonType;
		Level = level;
		EnemyCount = enemyCount;
		MinDropCount = minDropCount;
		Speed = speed;
		UnlocksThis = unlocksThis;
		this.background = background;
		this.ground = ground;
		this.boss = boss;
		this.props = props;
		this.enemies = enemies;
		this.drops = drops;
		special_drops = specialDrops;
	}

	public string GetBossId()
	{
		return boss;
	}

	public string GetRandomEnemyId()
	{
		return enemies[UnityEngine.Random.Range(0, enemies.Count)];
	}
}
