using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// <para>
///	Loads a series of sprites into a cached on-demand dictionary 
/// </para>
/// </summary>
[Serializable]
public class SpriteAtlas 
{
	/// <summary>
	/// Dictionary of all sprites
	/// </summary>
	private Dictionary<string, Sprite> _Atlas;

	private Dictionary<string, Sprite> Atlas
	{
		get
		{ 
			// PopulateAtlas always creates the dictionary, so this getter never returns null.
			if (_Atlas == null)
			{
				PopulateAtlas(); 
			}

			return _Atlas; 
		}
	}
		
	/// <summary>
	/// Array of all sprites
	/// </summary>
	Sprite[] sprites;

	private string _location;

	public SpriteAtlas(string location)
	{
		if (location == null)
		{
			// A null location becomes empty, which PopulateAtlas rejects with an error.
			location = string.Empty;
		}
			
		_location = location;

		PopulateAtlas();
	}
		
	/// <summary>
	/// Get icon by name
	/// </summary>
	/// <param name="spriteName"></param>
	/// <returns></returns>
	public Sprite GetIcon(string spriteName)
	{
		if (spriteName == null)
		{
			spriteName = string.Empty;
		}

		if (Atlas != null && Atlas.ContainsKey(spriteName))
		{
			return Atlas[spriteName];
		}

		return null;
	}

	/// <summary>
	/// Number of sprites
	/// </summary>
	public int SpriteCount
	{
		get
		{
			if (Atlas == null)
			{
				return 0;
			}

			return Atlas.Count;
		}
	}

	/// <summary>
	/// Check if atlas contains given sprite
	/// </summary>
	/// <param name="spriteName"></param>
	/// <returns>true if found</returns>
	public bool ContainsSprite(string spriteName)
	{
		// Unlike GetIcon, a null name isn't mapped to empty, and ContainsKey throws on null.
		return Atlas.ContainsKey(spriteName);
	}

	/// <summary>
	/// Populate atlas
	/// </summary>
	private void PopulateAtlas()
	{
		if (_Atlas == null)
		{
			_Atlas = new Dictionary<string, Sprite>();
		}

		// With an empty location the dictionary exists but stays empty, so later access doesn't
		// retry the load.
		if (_location == string.Empty)
		{
			Debug.LogError("Invalid location");
			
			// No location
			return;
		}

		// Load sprites
		sprites = Resources.LoadAll<Sprite>(_location);

		if (sprites == null || sprites.Length < 1)
		{
			Debug.Log(_location + " not found.");
			return;
		}
		else
		{
			for (int i = 0; i < sprites.Length; ++i)
			{
				// ".png" is stripped from names. On a duplicate name the first sprite is kept and
				// later ones are logged and skipped.
				string name = sprites[i].name.Replace(".png", string.Empty);

				if (_Atlas.ContainsKey(name) == false)
				{
					_Atlas.Add(name, sprites[i]);
				}
				else
				{
					Debug.Log ("Atlast already contains key:" + name);
				}
			}
		}
	}
}
