// Stand-in for NGUI's UITable: stacks its active children top to bottom, in child order.
using UnityEngine;

public class UITable : MonoBehaviour
{
	public float cellHeight = 100f;
	public bool repositionNow = false;

	void Update()
	{
		if (repositionNow) Reposition();
	}

	public void Reposition()
	{
		repositionNow = false;
		int y = 0;
		foreach (Transform child in transform)
		{
			if (!child.gameObject.activeSelf) continue;
			child.localPosition = new Vector3(0f, -(y++) * cellHeight, child.localPosition.z);
		}
	}
}
