// Stand-in for 2D Toolkit's tk2dSpriteAnimator: there are no frames, so it only records the clip it plays.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimationClip CurrentClip { get; private set; }

	// Every name has a clip, there being no animation library.
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return new tk2dSpriteAnimationClip { name = name };
	}

	public void Play(string name) { Play(GetClipByName(name)); }

	public void Play(tk2dSpriteAnimationClip clip) { CurrentClip = clip; }

	public void PlayFromFrame(int frame) { }
}
