// Stands in for 2D Toolkit's sprites and sprite collections: they keep their colour, scale, sorting order and sprite by name and id; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData : MonoBehaviour
{
	// The names of the collection's sprites; an id is a name's index. With no art here, a name asked for is added.
	List<string> spriteNames = new List<string>();

	public int GetSpriteIdByName(string name) { return IdOf(spriteNames, name); }
	internal string GetSpriteName(int id) { return NameOf(spriteNames, id); }

	internal static int IdOf(List<string> names, string name)
	{
		int id = names.IndexOf(name);
		if (id < 0) { names.Add(name); id = names.Count - 1; }
		return id;
	}
	internal static string NameOf(List<string> names, int id) { return id >= 0 && id < names.Count ? names[id] : ""; }
}

public class tk2dBaseSprite : MonoBehaviour
{
	// Names for sprites that have no collection.
	static readonly List<string> _looseNames = new List<string>();

	int _spriteId;
	string _spriteName = "";

	public Color color { get; set; } = new Color(1, 1, 1, 1);
	public Vector3 scale { get; set; } = new Vector3(1, 1, 1);
	public int SortingOrder { get; set; }
	public tk2dSpriteCollectionData Collection { get; set; }
	// For the host: the name of the sprite shown.
	public string SpriteName { get { return _spriteName; } }

	public int spriteId { get { return _spriteId; } set { SetSprite(value); } }
	public int GetSpriteIdByName(string name)
	{
		return Collection != null ? Collection.GetSpriteIdByName(name) : tk2dSpriteCollectionData.IdOf(_looseNames, name);
	}
	public void SetSprite(int newSpriteId)
	{
		_spriteId = newSpriteId;
		_spriteName = Collection != null ? Collection.GetSpriteName(newSpriteId) : tk2dSpriteCollectionData.NameOf(_looseNames, newSpriteId);
	}
	public bool SetSprite(string spriteName)
	{
		SetSprite(GetSpriteIdByName(spriteName));
		return true;
	}
	// A sprite is one unit square (100 pixels) before its scale.
	public Bounds GetBounds()
	{
		return new Bounds(new Vector3(0, 0, 0), new Vector3(System.Math.Abs(scale.x), System.Math.Abs(scale.y), 0));
	}
}

public class tk2dSprite : tk2dBaseSprite { }

public class tk2dClippedSprite : tk2dBaseSprite
{
	public Vector2 clipTopRight { get; set; } = new Vector2(1, 1);
}
