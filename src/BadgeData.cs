/*
 * Extends the shared item data with the character attribute a badge boosts, derived from the
 * item's category string, and a badge type read from bType that falls back to Adventurer when
 * bType is null or empty.
 */
using UnityEngine;

public class BadgeData : BaseItemData {

    public Constants.CharacterAttribute Attribute; //Determines which attribute that the bagde boosts
    public Constants.Badge BadgeType; //Determines the badge type
    
    public BadgeData(string category, string sprite, string name, string desc, int cost, string unlock, string bType) : base(category, sprite, name, desc, cost, unlock)
    {
        Attribute = Constants.GetCharacterAttributeEnum(category);
        if(bType == null || bType == string.Empty)
        {
            BadgeType = Constants.Badge.Adventurer;
        }
        else
        {
            BadgeType = Constants.GetBadgeEnum(bType);
        }
    }
    
}
