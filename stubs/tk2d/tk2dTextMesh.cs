// Stand-in for 2D Toolkit's tk2dTextMesh: keeps its text and colour for the host.
using UnityEngine;

public class tk2dTextMesh : MonoBehaviour
{
	public string text = string.Empty;
	public Color color = Color.white;

	// Taken as 8 by 16 units a character, for the longest line.
	public Bounds GetEstimatedMeshBoundsForString(string str)
	{
		string[] lines = str.Split('\n');
		int longest = 0;
		foreach (string line in lines) longest = Mathf.Max(longest, line.Length);
		return new Bounds(Vector3.zero, new Vector3(longest * 8f, lines.Length * 16f, 0f));
	}
}
