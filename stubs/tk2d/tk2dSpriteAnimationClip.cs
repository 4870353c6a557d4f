// Stand-in for 2D Toolkit's tk2dSpriteAnimationClip: a clip without frames.
public class tk2dSpriteAnimationClip
{
}
