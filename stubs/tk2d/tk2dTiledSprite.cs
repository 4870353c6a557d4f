// Stand-in for 2D Toolkit's tk2dTiledSprite: a sprite tiled over dimensions.
using UnityEngine;

public class tk2dTiledSprite : tk2dBaseSprite
{
	public Vector2 dimensions = new Vector2(50f, 50f);
}
