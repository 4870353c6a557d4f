using UnityEngine;
using System.Collections;

/// <summary>
/// The 2D overlay camera on "UI 2D Root": floating battle and animated texts, particle effects and
/// the black fades between screens. A fade darkens the "Fade" child over frames, calls its callback
/// while the screen is black, then clears again. It survives scene loads like the UI root.
/// </summary>
public class Gui2DCamera : MonoBehaviour
{
	private const float TextRise = 20f;
	private const float EffectSeconds = 2f;

	private tk2dSprite _fade;
	private int _fadesRunning = 0;

	private void Awake()
	{
		DontDestroyOnLoad(gameObject);
		_fade = transform.Find("Fade").GetComponent<tk2dSprite>();
		_fade.SetSprite("black");
		_SetFadeAlpha(0f);
	}

	#region Texts

	/// <summary>
	/// A text at a world position that rises and is removed after time seconds.
	/// </summary>
	public void CreateNewText(string msg, Vector3 worldPos, float time, bool showShadow)
	{
		GameObject go = new GameObject("Text");
		go.transform.parent = transform;
		go.transform.position = worldPos;
		go.AddComponent<tk2dTextMesh>().text = msg;
		if (showShadow)
		{
			GameObject shadow = new GameObject("Shadow");
			shadow.transform.parent = go.transform;
			shadow.transform.localPosition = new Vector3(1f, -1f, 1f);
			tk2dTextMesh shadowText = shadow.AddComponent<tk2dTextMesh>();
			shadowText.text = msg;
			shadowText.color = Color.black;
		}
		StartCoroutine(_RiseAndRemove(go, time));
	}

	private IEnumerator _RiseAndRemove(GameObject go, float time)
	{
		float elapsed = 0f;
		while (elapsed < time && go != null)
		{
			float step = Time.unscaledDeltaTime;
			elapsed += step;
			go.transform.position += new Vector3(0f, TextRise * step / Mathf.Max(time, 0.01f), 0f);
			yield return null;
		}
		if (go != null)
		{
			Destroy(go);
		}
	}

	#endregion

	#region Particles

	public void PlayParticleEffectOnce(Constants.ParticleEffect fx, Vector3 worldPos)
	{
		GameObject go = _CreateEffect(fx, transform);
		go.transform.position = worldPos;
	}

	/// <summary>
	/// The effect is a child of parent, so it follows it and draws in its layer.
	/// </summary>
	public void PlayParticleEffectOneShot(Constants.ParticleEffect fx, Transform parent, Vector3 localPos)
	{
		GameObject go = _CreateEffect(fx, parent);
		go.transform.localPosition = localPos;
	}

	private GameObject _CreateEffect(Constants.ParticleEffect fx, Transform parent)
	{
		GameObject go = new GameObject(fx.ToString(), typeof(ParticleSystem));
		go.transform.parent = parent;
		Destroy(go, EffectSeconds);
		return go;
	}

	#endregion

	#region Fades

	public void ShowBlack()
	{
		_SetFadeAlpha(1f);
	}

	public void DoFadeTransition(VoidCallback cb)
	{
		StartCoroutine(_Fade(0.5f, 0f, 0.5f, cb));
	}

	public void DoFadeTransition2(VoidCallback cb)
	{
		StartCoroutine(_Fade(1f, 0.5f, 1f, cb));
	}

	/// <summary>
	/// For a screen already black (ShowBlack): calls back at once and then clears.
	/// </summary>
	public void DoFadeTransition3(VoidCallback cb)
	{
		StartCoroutine(_Fade(0f, 0f, 1f, cb));
	}

	public void DoFadeTransitionGameOver(VoidCallback cb)
	{
		StartCoroutine(_Fade(2f, 1f, 1f, cb));
	}

	public void DoFadeTransitionGameOver2(VoidCallback cb)
	{
		StartCoroutine(_Fade(1.5f, 0.5f, 1f, cb));
	}

	private IEnumerator _Fade(float fadeIn, float hold, float fadeOut, VoidCallback cb)
	{
		_fadesRunning++;
		float start = _fade.color.a;
		for (float t = 0f; t < fadeIn; t += Time.unscaledDeltaTime)
		{
			_SetFadeAlpha(Mathf.Lerp(start, 1f, t / fadeIn));
			yield return null;
		}
		_SetFadeAlpha(1f);
		for (float t = 0f; t < hold; t += Time.unscaledDeltaTime)
		{
			yield return null;
		}

		if (cb != null)
		{
			cb();
		}
		yield return null;

		for (float t = 0f; t < fadeOut; t += Time.unscaledDeltaTime)
		{
			// A fade started meanwhile keeps the screen black until it calls back too.
			if (_fadesRunning == 1)
			{
				_SetFadeAlpha(Mathf.Lerp(1f, 0f, t / fadeOut));
			}
			yield return null;
		}
		_fadesRunning--;
		if (_fadesRunning == 0)
		{
			_SetFadeAlpha(0f);
		}
	}

	/// <summary>
	/// The fade object shows only while it is not fully clear.
	/// </summary>
	private void _SetFadeAlpha(float alpha)
	{
		Color c = Color.black;
		c.a = alpha;
		_fade.color = c;
		_fade.gameObject.SetActive(alpha > 0f);
	}

	#endregion

	public void DestroyYoSelf()
	{
		if (this.gameObject != null)
		{
			Destroy(this.gameObject);
		}
	}
}
