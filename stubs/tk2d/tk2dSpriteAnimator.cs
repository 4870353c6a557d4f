// Stand-in for 2D Toolkit's tk2dSpriteAnimator: there are no frames, so playing does nothing.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	// Every name has a clip, there being no animation library.
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return new tk2dSpriteAnimationClip();
	}

	public void Play(string name) { }

	public void Play(tk2dSpriteAnimationClip clip) { }

	public void PlayFromFrame(int frame) { }
}
