// Stand-in for 2D Toolkit's tk2dSpriteAnimator: records the clip it plays; there are no frames.
using UnityEngine;

public class tk2dSpriteAnimator : MonoBehaviour
{
	public tk2dSpriteAnimationClip CurrentClip;
	public bool Playing;

	// Every name has a clip, there being no animation library.
	public tk2dSpriteAnimationClip GetClipByName(string name)
	{
		return new tk2dSpriteAnimationClip { name = name };
	}

	public void Play(string name)
	{
		Play(GetClipByName(name));
	}

	public void Play(tk2dSpriteAnimationClip clip)
	{
		CurrentClip = clip;
		Playing = true;
	}

	public void PlayFromFrame(int frame)
	{
		Playing = true;
	}

	public void Stop()
	{
		Playing = false;
	}

	public bool IsPlaying(string name)
	{
		return Playing && CurrentClip != null && CurrentClip.name == name;
	}
}
