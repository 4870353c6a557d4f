/// <summary>
/// Callback handed three values of one shared type T, returning nothing.
/// </summary>
public delegate void GenericCallbackTriple<T>(T first, T second, T third);
