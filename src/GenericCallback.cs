/// <summary>
/// Callback handed one value of type T, such as HoverScript's hover id.
/// </summary>
public delegate void GenericCallback<T>(T value);
