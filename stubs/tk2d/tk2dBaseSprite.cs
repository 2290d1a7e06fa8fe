// Stand-in for tk2dBaseSprite, tk2dSprite, tk2dSlicedSprite and tk2dSpriteDefinition (2D Toolkit): sprites that hold
// their sprite name, colour, scale, sorting order, local bounds (1x1 unit before scale; there is no art) and dimensions.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteDefinition
{
	public string name;
}

public class tk2dBaseSprite : MonoBehaviour
{
	// The sprite names seen so far stand in for the sprite collection, so that ids and names map both ways.
	static readonly List<string> collection = new List<string>();

	[SerializeField] int _spriteId = -1;
	[SerializeField] Color _color = Color.white;
	[SerializeField] Vector3 _scale = Vector3.one;
	[SerializeField] int _sortingOrder;
	[SerializeField] protected Vector3 boundsMin = new Vector3(-0.5f, -0.5f, 0f), boundsMax = new Vector3(0.5f, 0.5f, 0f);
	public tk2dSpriteDefinition CurrentSprite
	{
		get { return _spriteId < 0 || _spriteId >= collection.Count ? null : new tk2dSpriteDefinition { name = collection[_spriteId] }; }
	}
	public Color color { get { return _color; } set { _color = value; } }
	public Vector3 scale { get { return _scale; } set { _scale = value; } }
	public int SortingOrder { get { return _sortingOrder; } set { _sortingOrder = value; } }
	public bool SetSprite(string spriteName)
	{
		if (string.IsNullOrEmpty(spriteName)) return false;
		if (!collection.Contains(spriteName)) collection.Add(spriteName);
		_spriteId = collection.IndexOf(spriteName);
		return true;
	}

	public Bounds GetBounds()
	{
		Bounds b = new Bounds();
		b.SetMinMax(Vector3.Scale(boundsMin, _scale), Vector3.Scale(boundsMax, _scale));
		return b;
	}
}

public class tk2dSprite : tk2dBaseSprite
{
	public void ReshapeBounds(Vector3 dMin, Vector3 dMax)
	{
		boundsMin += dMin;
		boundsMax += dMax;
	}
}

public class tk2dSlicedSprite : tk2dBaseSprite
{
	public Vector2 dimensions { get; set; }
}
