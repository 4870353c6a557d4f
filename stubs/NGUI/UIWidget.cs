// Stand-in for NGUI's UIWidget: the base of labels and sprites; colour, alpha, size and depth are kept.
using UnityEngine;

public abstract class UIWidget : MonoBehaviour
{
	public Color color = Color.white;
	public int width = 100;
	public int height = 100;
	public int depth;

	public float alpha
	{
		get { return color.a; }
		set { color.a = value; }
	}

	public void SetDimensions(int w, int h)
	{
		width = w;
		height = h;
	}

	// Nothing is drawn, so the widget keeps its size.
	public virtual void MakePixelPerfect() { }
}
