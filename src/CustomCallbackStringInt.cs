/// <summary>
/// A callback taking a string id and an int value.
/// </summary>
public delegate void CustomCallbackStringInt(string id, int value);
