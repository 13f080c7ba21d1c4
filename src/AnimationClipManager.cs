/*
 * Serves per-breed copies of dog animation clips. The first request for a breed loads that breed's
 * Resources folder. Each clip is copied, renamed back to its asset name and given start, end and
 * sometimes jump events before it is cached, so later calls only read the cache.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationClipManager {
	/// <summary>
	/// Maps breed to a map of clip name to prepared clip; a breed with no clips still gets an empty
	/// inner map, so it is not loaded again.
	/// </summary>
	private Dictionary<string, Dictionary<string, AnimationClip> > BreedClips = new Dictionary<string, Dictionary<string, AnimationClip> >();
	
	// Get the CLIP for a SPECIFIC dog
	public AnimationClip GetClipForDog(string breed, string originalClip)
	{
		if(!BreedClips.ContainsKey(breed))
		{
			LoadClipsForBreed(breed);
		}
		Dictionary<string, AnimationClip> animationPool = BreedClips[breed];
		if(animationPool.ContainsKey(originalClip))
			return animationPool[originalClip];
		
		return null;
	}
	
	protected void LoadClipsForBreed(string breed)
	{
		string resourcesPath = "Dogs/Animations/";

		Object[] resources = Resources.LoadAll(resourcesPath+breed+"/");
		if(BreedClips.ContainsKey(breed))
			return;
		BreedClips.Add(breed, new Dictionary<string, AnimationClip>());

		Dictionary<string, AnimationClip> animationPool = BreedClips[breed];
		for(int i = 0; i < resources.Length; i++)
		{
			AnimationClip clip = Object.Instantiate(resources[i]) as AnimationClip;
			if( null != clip)
			{
				// Instantiate adds a "(Clone)" suffix; stripping it lets callers use the asset's
				// own name, and two assets with one name would make Add throw.
				clip.name = clip.name.Replace("(Clone)", string.Empty);
				animationPool.Add( clip.name, clip);
				RegisterDogEvents(clip);
			}
		}
	}
	
	protected void RegisterDogEvents(AnimationClip clip)
	{
		if( clip.name == "Jump" || 
			clip.name == "RunningJump" || 
			clip.name == "Gallop Jump" || 
			clip.name == "Gallop Jump Fail")
		{
			AnimationEvent jumpEvent = new AnimationEvent();
			jumpEvent.time = clip.length * 0.2f; // The jump starts 20% into the clip.
			jumpEvent.functionName = "AnimationCustom";
			jumpEvent.stringParameter = "JumpInAir";
			clip.AddEvent(jumpEvent);
		}
		AnimationEvent endEvent = new AnimationEvent(); // clip end
		// For a 2 second clip the events fall at 0.1 s (first frame), 0.4 s (jump) and 1.9 s (last
		// frame).
		endEvent.time = clip.length*0.95f;
		endEvent.functionName = "AnimationLastFrame";
		endEvent.stringParameter = clip.name;
		clip.AddEvent(endEvent);

		AnimationEvent startEvent = new AnimationEvent(); // clip start
		startEvent.time = 0f + clip.length*0.05f;
		startEvent.functionName = "AnimationFirstFrame";
		startEvent.stringParameter = clip.name;
		clip.AddEvent(startEvent);
	}

}
