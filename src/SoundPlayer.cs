/*
 * Plays a random sound from a keyed slot on this object through SoundManager.Play3dClipOnce,
 * parented to it. Start builds the key-to-slot table once, and PlaySound and getsounds also build
 * it while it is still null.
 */
using UnityEngine;
using System.Collections.Generic;

public class SoundPlayer : MonoBehaviour {

    /* PRIVATE */
    protected Dictionary<string, MultiSoundSlot> runTimeLookup;

    /* SERIALIZABLE FIELDS */
    public List<MultiSoundSlot> sounds = new List<MultiSoundSlot> (); 

    /* START FUNCTION */
    public void Start() {

        // A non-null table means it is already built, so repeated Start calls keep it.
        if (null != runTimeLookup) {
            return;
        }

        runTimeLookup = new Dictionary<string, MultiSoundSlot>();

        for (int i = 0; i < sounds.Count; i++) {

            // Empty keys are skipped; the default "NotSet" is not empty and is indexed like any
            // other key.
            if (sounds[i].key == string.Empty) {
                Debug.LogWarning("Empty key, ignoring");
                continue;
            }

            // For duplicate keys the first slot is kept.
            if (runTimeLookup.ContainsKey(sounds[i].key)) {
                Debug.LogError("Duplicate key " + sounds[i].key + " on " + this);
                continue;
            }

            runTimeLookup.Add(sounds[i].key, sounds[i]);
        }
    }

    /* PLAYS A SOUND VIA AN ANIMATION EVENT */
    public void SoundEvent(string key) {
        PlaySound(key);
    }

    /* PLAYS A SOUND */
    public void PlaySound(string key) {
        // Unknown keys do nothing; like getsounds, this builds the lookup when Start has not run yet.
        if(null == runTimeLookup) {
            Start();
        }

        if (runTimeLookup.ContainsKey(key)) {

            MultiSoundSlot Ms = runTimeLookup[key];
            if(Ms.sounds.Count == 0) {
                return;
            }

            // Integer Range excludes the upper bound, so with three sounds the index is 0, 1 or 2.
            SoundManager.instance.Play3dClipOnce(Ms.sounds[UnityEngine.Random.Range(0,Ms.sounds.Count)], this.gameObject, true);
        }
    }

    public MultiSoundSlot getsounds(string key) {
        if(null == runTimeLookup) {
            Start();
        }

        if(runTimeLookup.ContainsKey(key)) {
            return runTimeLookup[key];
        }

        return null;
    }

}
