using UnityEngine;

/// <summary>
/// The "Music" object: keeps the music that is playing, the last sound effect asked for and
/// whether music and sound are on. Nothing is heard.
/// </summary>
public class MusicController : MonoBehaviour
{
	private bool _isMusicOn = true;
	private bool _isSoundOn = true;
	private bool _hasMusic = false;
	private Constants.Music _currentMusic;
	private Constants.SoundEffect _lastSoundEffect;
	private int _lastSoundLayer;

	/// <summary>
	/// Asking for the music already playing keeps it going.
	/// </summary>
	public void PlayMusic(Constants.Music music)
	{
		_currentMusic = music;
		_hasMusic = true;
	}

	/// <summary>
	/// Dropped while sound is off.
	/// </summary>
	public void PlaySoundEffect(Constants.SoundEffect sfx, int layer = 0)
	{
		if (!_isSoundOn)
		{
			return;
		}
		_lastSoundEffect = sfx;
		_lastSoundLayer = layer;
	}

	/// <summary>
	/// The current music is kept while music is off, so turning it back on resumes it.
	/// </summary>
	public void ToggleMusic(bool isOn)
	{
		_isMusicOn = isOn;
	}

	public void ToggleSound(bool isOn)
	{
		_isSoundOn = isOn;
	}
}
