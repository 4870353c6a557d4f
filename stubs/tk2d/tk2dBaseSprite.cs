// Stand-in for 2D Toolkit's tk2dBaseSprite: keeps the sprite (id and name), colour and scale;
// nothing is drawn.
using UnityEngine;

public abstract class tk2dBaseSprite : MonoBehaviour
{
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public int spriteId = -1;

	/// <summary>The current sprite, or null while none is set.</summary>
	public tk2dSpriteDefinition CurrentSprite
	{
		get
		{
			string name = tk2dSpriteCollectionData.NameOf(spriteId);
			return name == null ? null : new tk2dSpriteDefinition { name = name };
		}
	}

	public int GetSpriteIdByName(string name)
	{
		return tk2dSpriteCollectionData.IdOf(name);
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	public void SetSprite(string spriteName)
	{
		spriteId = tk2dSpriteCollectionData.IdOf(spriteName);
	}

	// There is one shared table of names, so the collection changes nothing.
	public void SetSprite(tk2dSpriteCollectionData newCollection, string spriteName)
	{
		SetSprite(spriteName);
	}

	// A sprite without art is taken as 32 by 32 units, scaled, centred on the object.
	public virtual Bounds GetBounds()
	{
		return new Bounds(Vector3.zero, new Vector3(32f * scale.x, 32f * scale.y, 0f));
	}
}
