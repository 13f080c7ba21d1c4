/*
 * Caches sprite atlases by name, built from SpriteSheets/<name> with a "1k" suffix when retina
 * assets are off, and looks up sprites in them.
 */
using UnityEngine;
using System.Collections.Generic;

public class AtlasManager {
	private Dictionary<string, SpriteAtlas> Atlases = new Dictionary<string, SpriteAtlas>();
	
	public SpriteAtlas GetAtlas(string name)
	{
		if(!Atlases.ContainsKey(name))
		{
			// We need to create an Atlas from the name here
			SpriteAtlas atlas = new SpriteAtlas("SpriteSheets/"+name+(BranoRix.Utilities.HardwareUtilities.LoadRetinaAssets()?string.Empty:"1k"));
			// An atlas with no sprites counts as missing and is not cached, so every later request
			// tries to load it again.
			if(0 == atlas.SpriteCount)
			{
				Logger.LogWarning(Logger.Channel.UI, "Could not load Atlas "+name + (BranoRix.Utilities.HardwareUtilities.LoadRetinaAssets()?string.Empty:"1k"));
				return null;
			}
			Atlases.Add(name, atlas);
			return atlas;
		}
		return Atlases[name];
	}
	
	public Sprite GetSprite(string atlas, string spritename)
	{
		SpriteAtlas spriteAtlas = GetAtlas(atlas);
		if(spriteAtlas == null)
			return null;
		
		Sprite sprite = spriteAtlas.GetIcon(spritename);
		if(null == sprite)
			Logger.LogWarning(Logger.Channel.UI, "Could not load image "+spritename + " on atlas " + atlas);
		return spriteAtlas.GetIcon(spritename);
	}
}
