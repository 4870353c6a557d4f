// Stand-in for 2D Toolkit's tk2dSpriteAnimationClip: a named clip without frames.
public class tk2dSpriteAnimationClip
{
	public string name;
}
