using System;
using UnityEngine;

/// <summary>
/// The game's enums and the helpers that turn their names into values and back. Data files store
/// these enums by name, so the names here are the ones the data uses.
/// </summary>
public class Constants
{
	#region Enums

	/// <summary>
	/// Not_Found stays last and Legend just before it: the Legend rule in PlayerGlobals counts every
	/// name but these two.
	/// </summary>
	public enum Badge
	{
		Adventurer,
		Globetrotter,
		Wanderlust,
		Glitterati,
		Tycoon,
		Celebrity,
		Virtuoso,
		Legend,
		Not_Found
	}

	public enum CharacterAttribute
	{
		None,
		Attack,
		Defense,
		Charm,
		Gold
	}

	public enum ClickableType
	{
		Flying,
		Ground
	}

	public enum CollectionButton
	{
		Pets,
		Boosts,
		Badges
	}

	public enum ConsumeType
	{
		Attack,
		Defense,
		Atk_Flat,
		Atk_Multiplier,
		Atk_Percent,
		Def_Flat,
		Def_Multiplier,
		Def_Percent,
		Health_Multiplier,
		Heal_Percent,
		HoT_Flat,
		HoT_Percent,
		HP_Reduce_Flat,
		HP_Reduce_Percent
	}

	public enum CropState
	{
		None,
		Seed,
		Watered,
		Harvestable,
		Wilted
	}

	public enum DebugType
	{
		Message,
		Warning,
		Error,
		ToDo
	}

	/// <summary>
	/// The shop's decoration slots; outfits are decoration data too.
	/// </summary>
	public enum DecorationCategory
	{
		Roof,
		Floor,
		Wallpaper,
		Fence,
		Doors,
		Carpet,
		Front_Mat,
		Left_Decor,
		Right_Decor,
		Prop,
		Outfit
	}

	/// <summary>
	/// The point kinds a decoration gives (DecorationData.Points keys, see GetDecorationStyleString).
	/// </summary>
	public enum DecorationStyle
	{
		Attack,
		Charm,
		Defense,
		Gold
	}

	public enum Direction
	{
		Up,
		Down,
		Left,
		Right
	}

	/// <summary>
	/// A dungeon's kind; the side shops of a town are keyed by it.
	/// </summary>
	public enum DungeonEffect
	{
		None,
		Farm,
		Merchant,
		Training
	}

	/// <summary>
	/// WorldController picks conversation emotions from index 4 on, right after Happy, up to the last
	/// value, in the order its switch lists them.
	/// </summary>
	public enum Emotions
	{
		Disgust,
		Shock,
		Bargain,
		Happy,
		Blush,
		Shady,
		Wink,
		Nerd,
		Sad,
		Cool,
		Tear
	}

	public enum EventCategory
	{
		Holiday,
		Payment,
		Decoration,
		Ending
	}

	public enum GameData
	{
		Load,
		Save
	}

	public enum GameMode
	{
		Normal
	}

	public enum Gender
	{
		Male,
		Female
	}

	/// <summary>
	/// A bag pattern's cell values, cast from the bag data's ints.
	/// </summary>
	public enum GridTileType
	{
		eNormal,
		eBlocked,
		eBonus
	}

	public enum HeroClass
	{
		Plebian,
		Warrior,
		Blacksmith,
		Merchant,
		Critic,
		Noble,
		Actor,
		Actress,
		Crier,
		Pollster,
		King,
		Queen
	}

	public enum MenuButton
	{
		None,
		Build,
		Sell,
		Edit,
		Polish,
		Upgrade,
		Contest,
		Training,
		Dungeon
	}

	/// <summary>
	/// The shop's own mode, compared with GuiGlobals.GetMode: the setup phase, where the build menu
	/// and the crop plots are used.
	/// </summary>
	public static class SelnofenMode
	{
		public const MenuButton Shop = MenuButton.Build;
	}

	public enum Music
	{
		MENU,
		TOWN,
		BATTLE,
		LOL
	}

	public enum ParticleEffect
	{
		BadgeEffect,
		CelebrateEffect,
		LevelUpEffect,
		Polish,
		SoldEffect,
		TreasureEffect,
		WaterPlant
	}

	public enum PieceType
	{
		eNone,
		e0_1x1_ingredient
	}

	public enum ProductCategory
	{
		Furniture,
		Decor,
		Other
	}

	public enum RevealMessageType
	{
		Popup,
		Conversation,
		Celebrate,
		Tutorial
	}

	public enum RewardCategory
	{
		Other,
		Equipment,
		Fixture,
		Recipe,
		Outfit,
		Bag,
		Dungeon,
		Exp,
		Resource
	}

	public enum SecondaryStats
	{
		Alchemy,
		Bartending,
		Capturing,
		Cooking,
		Gathering,
		Healing,
		Hunting,
		Jewelcrafting,
		Magic,
		Sewing,
		Toolmaking
	}

	public enum SellablesCategory
	{
		Weapon,
		Armor,
		Other
	}

	public enum SoundEffect
	{
		CHIRP2,
		CONSTRUCTION,
		DEFEAT,
		DEFEND,
		ERROR,
		FANFARE,
		FANFARE3,
		FOREST,
		HEAL,
		HIT,
		KACHING,
		POSITIVE,
		PRIZE_FASTER,
		PRIZE_SLOW,
		SPLASH,
		SUCCESS,
		WIND
	}

	public enum SpecialCategory
	{
		None,
		Equipment,
		Buff,
		Seed
	}

	/// <summary>
	/// Quest and unlock ids. None means no unlock is needed; NotFound is what an unknown name gives.
	/// </summary>
	public enum UnlockId
	{
		None,
		NotFound,
		BasicBeginning,
		First_Time_Shop,
		Self_Action,
		Place_Item,
		Obtained_First_Item,
		Sell_10_Items,
		Earn_Total_1000,
		Pay_Off_Student_Loan,
		Payment_Event,
		Ending_Event,
		Badge_Explanation,
		Training_Grounds,
		Blacksmith_Crafting,
		Decorate_Shops,
		Merchant_Selling,
		Merchant_Affinity_8,
		Pet_Adoptions,
		Manage_Shops,
		Advanced_Manager_Unlock,
		Try_Decoration_Contest,
		Purchase_Island_Shop,
		Unlock_Second_Shop,
		Unlock_Park,
		Unlock_Polish_Rag,
		Unlock_Bulk_Bin,
		Unlock_Closet,
		Unlock_Customer_Wave,
		Unlock_Daily_Bag,
		Unlock_Blacksmith,
		Unlock_Merchant,
		Unlock_Noble_M,
		Unlock_Noble_F,
		Unlock_Crier,
		Unlock_Pollster,
		Unlock_Pollster_Minions,
		Unlock_King,
		Unlock_Queen,
		Unlock_Desert_Area,
		Unlock_Plains_Area,
		Unlock_Mountain_Area,
		Unlock_Snow_Area,
		Unlock_Island_Area,
		Unlock_Forest_Dungeon,
		Unlock_Mixed_Forest_Dungeon,
		Beat_Desert_Area,
		Beat_Plains_Area,
		Beat_Mountain_Area,
		Beat_Snow_Area,
		Beat_Island_Area,
		Unlock_Fish_Bag,
		Unlock_Night_Bag,
		Unlock_Shape_Bag,
		Unlock_Shape_Bag_2,
		Unlock_Decor_Set_4,
		Unlock_Decor_Set_5,
		Unlock_Decor_Set_6,
		Unlock_Decor_Set_7,
		Unlock_Decor_Set_8,
		Unlock_Decor_Set_9,
		Unlock_Decor_Set_10,
		Unlock_Recipe_Set_1,
		Unlock_Recipe_Set_2,
		Unlock_Recipe_Set_3,
		Unlock_Bone_Recipes,
		Unlock_Bone_Recipes_2,
		Unlock_Branch_Recipes,
		Unlock_Branch_Recipes_2,
		Unlock_Cotton_Recipes,
		Unlock_Cotton_Recipes_2,
		Unlock_Fang_Recipes,
		Unlock_Feather_Recipes,
		Unlock_Feather_Recipes_2,
		Unlock_Feather_Recipes_3,
		Unlock_Horn_Recipes,
		Unlock_Horn_Recipes_2,
		Unlock_Horn_Recipes_3,
		Unlock_Paper_Recipes,
		Unlock_Petal_Recipes,
		Unlock_Powder_Recipes,
		Unlock_Powder_Recipes_2,
		Unlock_Scale_Recipes,
		Unlock_Shell_Recipes,
		Unlock_Shell_Recipes_2,
		Unlock_Silk_Recipes,
		Unlock_Stone_Recipes,
		Unlock_Stone_Recipes_2,
		Unlock_String_Recipes,
		Unlock_String_Recipes_2,
		Unlock_Wool_Recipes_2,
		Unlock_Wool_Recipes_3,
		unlock_cave,
		unlock_cave_dungeon,
		unlock_crystal_info,
		unlock_crystal_1,
		unlock_crystal_2,
		unlock_crystal_3,
		unlock_crystal_4,
		obtain_crystal_1,
		obtain_crystal_2,
		obtain_crystal_3,
		obtain_crystal_4,
		unlock_spaceship_info,
		finish_kings_quest,
		finish_queens_quest
	}

	/// <summary>
	/// A hero class and gender that is on screen at the moment.
	/// </summary>
	public class ScreenHero
	{
		public HeroClass HeroClass;
		public Gender Gender;

		public ScreenHero(HeroClass heroClass, Gender gender)
		{
			HeroClass = heroClass;
			Gender = gender;
		}
	}

	#endregion

	#region Helpers

	private static readonly string[] _monthNames = { "January", "February", "March", "April", "May", "June",
		"July", "August", "September", "October", "November", "December" };

	// The game's week starts on day 0 and ends on day 6, when the week's payment falls due.
	private static readonly string[] _dayNames = { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };

	/// <summary>
	/// Case-insensitive; null or an unknown name gives fallback.
	/// </summary>
	private static T _ParseEnum<T>(string name, T fallback) where T : struct
	{
		T value;
		if (name != null && Enum.TryParse<T>(name.Trim().Replace(' ', '_'), true, out value) && Enum.IsDefined(typeof(T), value))
		{
			return value;
		}
		return fallback;
	}

	/// <summary>
	/// The badge id, which is also its sprite name and what the badge file stores.
	/// </summary>
	public static string GetBadgeString(Badge badge)
	{
		return badge.ToString();
	}

	public static Badge GetBadgeEnum(string id)
	{
		return _ParseEnum(id, Badge.Not_Found);
	}

	/// <summary>
	/// The lower-case class name: the key of the affinity, gift and manager tables.
	/// </summary>
	public static string GetHeroClassString(HeroClass heroClass)
	{
		return heroClass.ToString().ToLower();
	}

	public static CharacterAttribute GetCharacterAttributeEnum(string category)
	{
		return _ParseEnum(category, CharacterAttribute.None);
	}

	/// <summary>
	/// Tumbleweeds roll along the ground; every other clickable (birds) flies.
	/// </summary>
	public static ClickableType GetClickableTypeEnum(string id)
	{
		if (id != null && id.ToLower().StartsWith("tumbleweed"))
		{
			return ClickableType.Ground;
		}
		return ClickableType.Flying;
	}

	/// <summary>
	/// Takes names with spaces or underscores ("Front Mat", "Front_Mat"); an unknown name gives Prop.
	/// </summary>
	public static DecorationCategory GetDecorationCategoryEnum(string name)
	{
		return _ParseEnum(name, DecorationCategory.Prop);
	}

	/// <summary>
	/// The lower-case key of DecorationData.Points ("attack", "charm", "defense", "gold").
	/// </summary>
	public static string GetDecorationStyleString(DecorationStyle style)
	{
		return style.ToString().ToLower();
	}

	public static string GetGridTileTypeString(GridTileType type)
	{
		return type.ToString().Substring(1);
	}

	public static Color GetTileColor(GridTileType type)
	{
		switch (type)
		{
			case GridTileType.eBlocked:
				return Color.gray;
			case GridTileType.eBonus:
				return Color.yellow;
			default:
				return Color.white;
		}
	}

	/// <summary>
	/// The lower-case equipment category of a sellable ("weapon", "armor", "other").
	/// </summary>
	public static string GetSellableTypestring(SellablesCategory cat)
	{
		return cat.ToString().ToLower();
	}

	/// <summary>
	/// The display name, in the plural, of an equipment secondary category; "Other" for a key that
	/// is none.
	/// </summary>
	public static string GetPluralSecondaryStringText(string secondaryCategory)
	{
		switch (secondaryCategory)
		{
			case "weapon":
				return "Weapons";
			case "armor":
				return "Armor";
			case "seed":
				return "Seeds";
			case "crop":
				return "Crops";
			case "potion":
				return "Potions";
			case "ingredient":
				return "Ingredients";
			case "accessory":
				return "Accessories";
			default:
				return "Other";
		}
	}

	/// <summary>
	/// Zero-based month, as the game time counts it; wraps past December.
	/// </summary>
	public static string GetMonthName(int month)
	{
		return _monthNames[((month % 12) + 12) % 12];
	}

	/// <summary>
	/// Zero-based day of the week; wraps past Sunday.
	/// </summary>
	public static string GetDayName(int day)
	{
		return _dayNames[((day % 7) + 7) % 7];
	}

	/// <summary>
	/// A character animator's first frame: the sprite a skin shows before it animates
	/// (e.g. "skin00" gives "skin00_0").
	/// </summary>
	public static string GetAnimatorSprite(string animator)
	{
		if (animator == null)
		{
			return null;
		}
		return animator + "_0";
	}

	/// <summary>
	/// The animation clip of a skin sprite: the sprite name without its frame suffix, the reverse of
	/// GetAnimatorSprite (e.g. "skin00_0" gives "skin00").
	/// </summary>
	public static string GetAnimatorByString(string sprite)
	{
		if (sprite == null)
		{
			return null;
		}
		int index = sprite.LastIndexOf('_');
		return index > 0 ? sprite.Substring(0, index) : sprite;
	}

	#endregion
}
