/// <summary>
/// A callback taking an item id, level and durability.
/// </summary>
public delegate void CustomCallbackStringIntFloat(string id, int level, float durability);
