/*
 * Serializable pair of a lookup key and its candidate SoundData entries.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class MultiSoundSlot {
    public string key = "NotSet";
    public List<SoundData> sounds = new List<SoundData>();
}
