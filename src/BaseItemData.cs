/*
 * Holds the fields every item shares and turns the unlock string into an enum through DataGlobals.
 * Cost stays private and is read only through the virtual GetCost, which subclasses may override.
 */
using UnityEngine;

public class BaseItemData
{
    /// <summary>
    /// Base data to every item
    /// </summary>
    public string category;
    public string sprite;
    public string name;
    public string desc;
    private int cost;
    public Constants.UnlockId unlock;
    public BaseItemData(string category, string sprite, string name, string desc, int cost, string unlock)
    {
        this.category = category;
        this.sprite = sprite;
        this.name = name;
        this.desc = desc;
        this.cost = cost;
        this.unlock = DataGlobals.Instance.GetUnlockIdEnum(unlock);
    }

    public virtual int GetCost()
    {
        return this.cost;
    }
}
