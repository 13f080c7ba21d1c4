/*
 * On Awake, walks a serialized list of image-to-sprite entries, passing over any with an empty
 * atlas or name or no image.
 */
using UnityEngine;
using System.Collections.Generic;

public class AtlastHDSDPicker : MonoBehaviour {
	[SerializeField]
	public List<ImageToSpriteName> ImageToSprite;
	// Just for debugging
	public bool PrintNow = false;

	void Awake()
	{
		RestoreReferences();
	}

	public void RestoreReferences()
	{
		for (int i = 0; i < ImageToSprite.Count; i++) {
			if (ImageToSprite[i].atlas.Length == 0 || ImageToSprite[i].name.Length == 0)
				continue;
			if (ImageToSprite[i].image == null)
				continue;
		}
	}
}
