// Stand-in of NGUI (UI plug-in): UISpriteAnimation, cycling a sprite through the atlas sprites
// whose names start with a prefix.
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(UISprite))]
public class UISpriteAnimation : MonoBehaviour
{
	[SerializeField] int _fps = 30;
	[SerializeField] string _namePrefix = "";
	[SerializeField] bool _loop = true;

	UISprite _sprite;
	float _delta = 0f;
	int _index = 0;
	bool _active = true;
	List<string> _names = new List<string>();

	public int framesPerSecond
	{
		get { return _fps; }
		set { _fps = value; }
	}

	/// <summary>
	/// Goes back to the first frame and plays again.
	/// </summary>
	public void Reset()
	{
		_active = true;
		_index = 0;
		_delta = 0f;
		if (_sprite != null && _names.Count > 0)
		{
			_sprite.spriteName = _names[_index];
			_sprite.MakePixelPerfect();
		}
	}

	void Start()
	{
		_RebuildSpriteList();
	}

	void Update()
	{
		if (_active && _names.Count > 1 && _fps > 0)
		{
			_delta += Time.deltaTime;
			float rate = 1f / _fps;
			while (rate < _delta)
			{
				_delta -= rate;
				if (++_index >= _names.Count)
				{
					_index = 0;
					_active = _loop;
				}
				if (!_active)
				{
					break;
				}
			}
			_sprite.spriteName = _names[_index];
			_sprite.MakePixelPerfect();
		}
	}

	void _RebuildSpriteList()
	{
		if (_sprite == null)
		{
			_sprite = GetComponent<UISprite>();
		}
		_names.Clear();
		if (_sprite != null && _sprite.atlas != null)
		{
			foreach (UIAtlas.Sprite s in _sprite.atlas.spriteList)
			{
				if (string.IsNullOrEmpty(_namePrefix) || s.name.StartsWith(_namePrefix))
				{
					_names.Add(s.name);
				}
			}
			_names.Sort();
		}
	}
}
