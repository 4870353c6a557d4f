/*
 * Draws a text tooltip with a backing sprite on the extra camera and fades both together by alpha.
 * Show sets the text, position and size through _InitShow, then starts an iTween fade that calls
 * _UpdateTooltip on each step and _CompleteTooltip at the end. ForceAlpha applies an alpha at
 * once. Hide, which also runs from Start, stops any fade and sets alpha 0.
 */
using UnityEngine;
using System.Linq;

public class ButtonExtraTooltip : MonoBehaviour
{
	protected tk2dTextMesh _text;
	protected tk2dSlicedSprite _bg;
	protected TweenAlpha _tweenBg;
	protected TweenAlpha _tweenText;

	// Use this for initialization
	void Awake()
	{
		_text = this.GetComponent<tk2dTextMesh>();
		_bg = this.transform.Find("BG").GetComponent<tk2dSlicedSprite>();
	}
	
	// Use this for initialization
	void Start()
	{
		Hide();
	}

	protected void _InitShow(string msg, Vector3 worldPos)
	{
		_text.text = msg;
		
		// The world point is converted into the extra camera's local space and used as the local
		// position.
		this.transform.localPosition = GuiGlobals.Instance.GetExtraCamera().transform.InverseTransformPoint(worldPos);
		
		_bg.dimensions = _text.GetEstimatedMeshBoundsForString(msg).size;
		// Adds 8 units on each axis to the text bounds, so the background is larger than the text.
		_bg.dimensions += new Vector2(8f, 8f);
	}

	public void Show(string msg, Vector3 worldPos, float fadeTime = 0.1f, float delay = 1f)
	{
		if(msg == null) return;
		
		_InitShow(msg, worldPos);

		// Stopping first makes a new Show restart the fade from 0 rather than run beside an old
		// fade.
		iTween.Stop(this.gameObject);

		// Fades from 0 to 1 over fadeTime seconds after delay seconds. _UpdateTooltip and
		// _CompleteTooltip are looked up by name, so renaming them breaks the fade.
		iTween.ValueTo(this.gameObject, iTween.Hash("from", 0f,
		                                            "to", 1f,
		                                            "time", fadeTime,
		                                            "delay", delay,
		                                            "onupdatetarget", this.gameObject,
		                                            "onupdate", "_UpdateTooltip",
		                                            "oncomplete", "_CompleteTooltip"
		                                            ));
	}

	public void ForceAlpha(string msg, Vector3 worldPos, float alpha)
	{
		_InitShow(msg, worldPos);

		_UpdateTooltip(alpha);
	}

	public virtual void Hide()
	{
		// Unity's overloaded equality also makes this true for a destroyed component.
		if(this == null)
		{
			HelperGlobals.Instance.SendMessage("Trying to call ButtonExtraTooltip", Constants.DebugType.Error);
			return;
		}

		iTween.Stop(this.gameObject);

		_UpdateTooltip(0f);
	}

	protected void _UpdateTooltip(float alpha)
	{
		_text.color = new Color(1f, 1f, 1f, alpha);
		_bg.color = new Color(1f, 1f, 1f, alpha);
	}

	protected void _CompleteTooltip()
	{
		_UpdateTooltip(1f);
	}
}
