// Stand-in of 2D Toolkit (sprite plug-in): tk2dBaseSprite, a sprite of a collection drawn by its renderer.
using UnityEngine;

/// <summary>
/// Stores the collection, sprite index and colour; an index outside a set collection becomes 0.
/// </summary>
[RequireComponent(typeof(MeshRenderer))]
public class tk2dBaseSprite : MonoBehaviour
{
	[SerializeField] tk2dSpriteCollectionData _collection;
	[SerializeField] int _spriteId = 0;
	[SerializeField] Color _color = Color.white;

	public tk2dSpriteCollectionData collection
	{
		get { return _collection; }
		set { _collection = value; }
	}

	public int spriteId
	{
		get { return _spriteId; }
		set
		{
			if (_collection != null && (value < 0 || value >= _collection.Count))
			{
				value = 0;
			}
			_spriteId = value;
		}
	}

	public Color color
	{
		get { return _color; }
		set { _color = value; }
	}

	public int GetSpriteIdByName(string name)
	{
		return (_collection != null) ? _collection.GetSpriteIdByName(name) : 0;
	}

	public void SwitchCollectionAndSprite(tk2dSpriteCollectionData newCollection, int newSpriteId)
	{
		_collection = newCollection;
		spriteId = newSpriteId;
	}
}
