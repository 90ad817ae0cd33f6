// Stand-in for 2D Toolkit (tk2d): sprites (tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite) and their collection types.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sprites keep only an id into one shared name table, which name lookups fill, and a size for
/// GetBounds. GetBounds centres the box at the origin and multiplies it by scale. There are no
/// collections, art or rendering.
/// </summary>
public class tk2dSpriteCollectionData
{
}

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dSpriteCollectionSize
{
	public static tk2dSpriteCollectionSize ForTk2dCamera()
	{
		return new tk2dSpriteCollectionSize();
	}
}

public class tk2dBaseSprite : MonoBehaviour
{
	public enum Anchor { LowerLeft, LowerCenter, LowerRight, MiddleLeft, MiddleCenter, MiddleRight, UpperLeft, UpperCenter, UpperRight }

	// One table of sprite names for all collections: a sprite's id is its index here.
	static readonly List<tk2dSpriteDefinition> definitions = new List<tk2dSpriteDefinition>();

	public tk2dSpriteCollectionData Collection;
	public int spriteId = -1;
	public Color color = Color.white;
	public Vector3 scale = Vector3.one;

	public tk2dSpriteDefinition CurrentSprite
	{
		get { return spriteId >= 0 && spriteId < definitions.Count ? definitions[spriteId] : new tk2dSpriteDefinition(); }
	}

	// Unscaled size of the sprite.
	protected virtual Vector2 Size
	{
		get { return new Vector2(1f, 1f); }
	}

	public int GetSpriteIdByName(string name)
	{
		int id = definitions.FindIndex(d => d.name == name);
		if (id < 0)
		{
			id = definitions.Count;
			definitions.Add(new tk2dSpriteDefinition { name = name });
		}
		return id;
	}

	public void SetSprite(string name)
	{
		spriteId = GetSpriteIdByName(name);
	}

	public void SetSprite(int newSpriteId)
	{
		spriteId = newSpriteId;
	}

	public void SetSprite(tk2dSpriteCollectionData collection, int newSpriteId)
	{
		Collection = collection;
		spriteId = newSpriteId;
	}

	public Bounds GetBounds()
	{
		Vector2 s = Size;
		return new Bounds(Vector3.zero, new Vector3(s.x * scale.x, s.y * scale.y, 0f));
	}
}

public class tk2dSprite : tk2dBaseSprite
{
	// 1×1 for a collection sprite (no sprite data here); the texture rect for CreateFromTexture.
	Vector2 size = new Vector2(1f, 1f);

	protected override Vector2 Size
	{
		get { return size; }
	}

	public static GameObject CreateFromTexture(Texture2D texture, tk2dSpriteCollectionSize size, Rect uvRect, Vector2 anchor)
	{
		GameObject go = new GameObject(texture.name);
		tk2dSprite sprite = go.AddComponent<tk2dSprite>();
		sprite.size = new Vector2(uvRect.xMax - uvRect.xMin, uvRect.yMax - uvRect.yMin);
		sprite.SetSprite(texture.name);
		return go;
	}
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions;
	public float borderLeft, borderBottom, borderRight, borderTop;

	protected override Vector2 Size
	{
		get { return dimensions; }
	}

	public void SetBorder(float left, float bottom, float right, float top)
	{
		borderLeft = left;
		borderBottom = bottom;
		borderRight = right;
		borderTop = top;
	}
}
