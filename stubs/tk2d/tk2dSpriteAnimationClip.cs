// Stand-in for 2D Toolkit's tk2dSpriteAnimationClip: only the clip's name.
public class tk2dSpriteAnimationClip
{
	public string name;
}
