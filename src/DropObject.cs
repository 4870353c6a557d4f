/// <summary>
/// A reward graphic bursting from an opened chest; ContainerPuzzleUI moves it each frame from its
/// velocities and the time since it was launched.
/// </summary>
public class DropObject
{
	public ShelfItemObject graphic;
	public float startTime;
	public float xVelocity;
	public float yVelocity;
}
