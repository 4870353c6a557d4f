// Stand-in for iTween: ValueTo tweens a number over frames, sending "onupdate" the current value
// each frame and "oncomplete" (with "oncompleteparams") at the end, by SendMessage to the tweened
// object (or to "onupdatetarget" / "oncompletetarget"). It runs as a component on that object.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
	private Hashtable _args;
	private float _from;
	private float _to;
	private float _time;
	private float _delay;
	private float _elapsed;
	private bool _stopped;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2) table[args[i]] = args[i + 1];
		return table;
	}

	public static void ValueTo(GameObject target, Hashtable args)
	{
		iTween tween = target.AddComponent<iTween>();
		tween._args = args;
		tween._from = System.Convert.ToSingle(args["from"]);
		tween._to = System.Convert.ToSingle(args["to"]);
		tween._time = args.ContainsKey("time") ? System.Convert.ToSingle(args["time"]) : 1f;
		tween._delay = args.ContainsKey("delay") ? System.Convert.ToSingle(args["delay"]) : 0f;
	}

	public static void Stop(GameObject target)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
		{
			tween._stopped = true;
			Destroy(tween);
		}
	}

	void Update()
	{
		if (_stopped) return;
		_elapsed += Time.deltaTime;
		if (_elapsed < _delay) return;
		float t = _time > 0f ? Mathf.Min(1f, (_elapsed - _delay) / _time) : 1f;
		// iTween's default ease is "easeOutExpo".
		float eased = t >= 1f ? t : 1f - Mathf.Pow(2f, -10f * t);
		_Send("onupdate", "onupdatetarget", _from + (_to - _from) * eased);
		if (t >= 1f && !_stopped)
		{
			_stopped = true;
			_Send("oncomplete", "oncompletetarget", _args["oncompleteparams"]);
			Destroy(this);
		}
	}

	private void _Send(string key, string targetKey, object arg)
	{
		string method = _args[key] as string;
		if (method == null) return;
		GameObject target = (_args[targetKey] as GameObject) ?? gameObject;
		target.SendMessage(method, arg, SendMessageOptions.DontRequireReceiver);
	}
}
