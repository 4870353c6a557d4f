// Stand-in for 2D Toolkit's tk2dSpriteCollectionData: one shared table of sprite names, so each
// name has one stable id for every sprite.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	private static readonly Dictionary<string, int> _ids = new Dictionary<string, int>();
	private static readonly List<string> _names = new List<string>();

	internal static int IdOf(string name)
	{
		if (name == null) return -1;
		int id;
		if (!_ids.TryGetValue(name, out id))
		{
			id = _names.Count;
			_names.Add(name);
			_ids[name] = id;
		}
		return id;
	}

	internal static string NameOf(int id)
	{
		return id >= 0 && id < _names.Count ? _names[id] : null;
	}
}
