// Stand-in for 2D Toolkit's tk2dSlicedSprite: a sprite stretched to dimensions.
using UnityEngine;

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50f, 50f);
}
