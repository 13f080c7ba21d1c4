/*
 * Resolves SoundData, a category and id pair, to an AudioClip and plays it. It plays either in 2D
 * through the manager's own AudioSource or in 3D through an object spawned from the audio pool.
 * SoundCollection holds one category's clips and builds an id-to-clip table in its Start;
 * SoundManager indexes collections by category in OneTimeInit, so lookups need OneTimeInit to have
 * run. Spawned sources are placed at the caller. The requester releases them through
 * ReleaseAudioSource, or after Play3dClipOnce the enabled PlayAudioOnceThenDespawn releases them
 * once playback stops. The instance property finds or creates the manager and the audio pool
 * object on first use.
 */
using UnityEngine;
using System.Collections.Generic;

using BranoRix.Utilities;
using PathologicalGames;

/// <summary>
/// One category of clips; entries are authored in the inspector list and only become findable after
/// Start copies them into the private table.
/// </summary>
[System.Serializable]
public class SoundCollection {
    public string _category = "Undefined";

    [System.Serializable]
    public class AudioPod {
        public AudioClip Clip;
        [SerializeField]
        public SoundData Id = new SoundData();
    }

    /// <summary>
    /// Inspector entries; null entries and entries without a clip are tolerated and are never
    /// indexed.
    /// </summary>
    public List<AudioPod> SoundData = new List<AudioPod>();

    /// <summary>
    /// Filled only by Start, so Clip returns null for every id until Start has run.
    /// </summary>
    private Dictionary<string, AudioClip> _hashmap = new Dictionary<string, AudioClip>();

    public void Start() {

        foreach (var Audio in SoundData) {

            if(null == Audio) {
                continue;
            }

            if (null == Audio.Clip) {
                continue;
            }

            // Overwriting the entry's category keeps it consistent with this collection, so a
            // SoundData taken from here passes the category check in Clip.
            Audio.Id.SoundCategory = _category;  // make sure the category matches

            /* CHECK FOR DUPLICATES */
            if(_hashmap.ContainsKey(Audio.Id.SoundID)) {
                // The first entry with a given id wins and later ones are skipped; calling Start a
                // second time reports every id as a duplicate but leaves the table unchanged.
                Debug.LogWarning("Duplicate Key found "+ Audio.Id.SoundID);
                continue;
            }

            /* ADD TO HASH MAP */
            _hashmap[Audio.Id.SoundID] = Audio.Clip;
            Debug.Log("Added " + Audio.Id.SoundID + " to hash " + _category);
        }

    }

    public AudioClip Clip(SoundData data) {

        // Data meant for another collection is rejected instead of matching the id alone; e.g.
        // category "UI" asked of the "Ambient" collection returns null even if the id exists here.
        if (data.SoundCategory != _category) {
            Debug.LogError("Wrong category in sound data");
            return null;
        }

        if(!_hashmap.ContainsKey(data.SoundID)) {
            Debug.LogWarning("Audio id was not found "+ data.SoundID);
            return null;
        }

        return _hashmap[data.SoundID];
    }

}
/// <summary>
/// Address of one sound: the category selects a SoundCollection and the id selects a clip inside
/// it.
/// </summary>
[System.Serializable]
public class SoundData {
    public string SoundCategory = "Undefined";
    /// <summary>
    /// SoundManager.Clip rejects this default value, so an unassigned SoundData plays nothing.
    /// </summary>
    public string SoundID = "Default";
}

public class SoundManager : MonoBehaviour {

    /* SINGLETON ELEMENTS */
    static GameObject s_PoolInstance;
    private class LoopingSounds {
        public GameObject _owner;
        public List<AudioClip> _Clips = new List<AudioClip>();
        public List<Timer> _Timers = new List<Timer>();
    }

    /// <summary>
    /// Guards OneTimeInit so each manager indexes its collections once.
    /// </summary>
    private bool _initialized = false;
    /// <summary>
    /// Static, so it is shared by all managers; once OnApplicationQuit sets it, instance returns
    /// null.
    /// </summary>
    static bool _ApplicationQuitting = false;
    static SoundManager s_Instance = null;
    [SerializeField]
    private List<SoundCollection> _soundCollections = new List<SoundCollection>();  // prefab configurable list of sound collections
    /// <summary>
    /// Pool prefab name spawned by RequestAudioSource; the spawned object needs an AudioSource.
    /// </summary>
    private string _LoopingAudiosourcePrefab = "3dAudiosource";
    private string _audioSourcePool = "Audio";  // object pool used to store audiosources

    /* LOCALS */
    private Dictionary<GameObject, GameObject> _loopingAudiosources = new Dictionary<GameObject, GameObject>();   // dictionary of main gameobject/audiosource
    /// <summary>
    /// Category-to-collection index built by OneTimeInit; collections added later are reached
    /// through Collection's linear fallback instead.
    /// </summary>
    private Dictionary<string, SoundCollection> _runtimeCollection = new Dictionary<string, SoundCollection>();   // lookuptable for all sound collections


    /* SINGLETON IMPLEMENTATION */
    public static bool ApplicationQuitting {
        get { return _ApplicationQuitting; }
    }

    // Signalize that application is quitting.
    void OnApplicationQuit() {
        _ApplicationQuitting = true;
    }

    public static SoundManager instance {
        get {
            // During shutdown no manager or pool is found or created, and callers receive null.
            if(ApplicationQuitting) {
                Debug.LogError("Application is quitting and you are calling Singleton Instance, this will crash or leak objects");
                return null;
            }

            if(s_Instance == null) {
                // A manager already in the scene is reused as found; OneTimeInit is only called on
                // the prefab path below.
                s_Instance = FindObjectOfType(typeof(SoundManager)) as SoundManager;
            }

            if(s_Instance == null) {

                // Falls back to a prefab under Resources; if it is absent the getter returns null.
                GameObject Prefab = (GameObject)Resources.Load("SoundManager/SoundManager");

                if (!Prefab) {
                    return null;
                }

                GameObject Inst = GameObject.Instantiate(Prefab);
                Inst.SetActive(true);

                s_Instance = Inst.GetComponent<SoundManager>();

                s_Instance.OneTimeInit();
            }

            // The pool is looked up by the literal name "Audio", the same value _audioSourcePool
            // holds, and cached in a static field.
            if (null == s_PoolInstance && PoolManager.Pools.ContainsKey("Audio")) {      // locate then pool
                s_PoolInstance = PoolManager.Pools["Audio"].gameObject;
            }

            if (null == s_PoolInstance) {      // null pool instance

                // If no pool is found, the AudioPool prefab is instantiated and kept; a missing
                // prefab makes the getter return null even though the manager exists.
                GameObject Prefab = (GameObject)Resources.Load("SoundManager/AudioPool");
                if (!Prefab) {
                    return null;
                }

                // Instance
                GameObject Inst = GameObject.Instantiate(Prefab);
                Inst.SetActive(true);
                s_PoolInstance = Inst;
            }

            return s_Instance;
        }
    }

    /* ONE TIME INIT */
    public void OneTimeInit() {

        if(_initialized) {
            return;
        }

        /* COLLECTIONS */
        foreach (SoundCollection sc in _soundCollections) {
            // Each collection builds its id table before the category check, so a
            // duplicate-category collection still gets its table filled though it is not indexed.
            sc.Start();

            // Later collections with an already indexed category are never returned by Collection,
            // whose linear fallback also stops at the first match.
            if (_runtimeCollection.ContainsKey(sc._category)) {
                Debug.LogWarning("Duplicate collection category found, ignoring");
                continue;
            }

            _runtimeCollection.Add(sc._category,sc);
        }
        _initialized = true;
    }

    /* GETS THE NAMES OF ALL CATEGORIES */
    public List<string> Categories {
        get {

            // Built fresh on each call in inspector-list order; a duplicated category appears once
            // per collection.
            List<string> categories = new List<string>();

            for (int i=0; i < _soundCollections.Count; i++) {
                categories.Add(_soundCollections[i]._category);
            }

            return categories;
        }
    }


    /* GETS THE LIST OF COLLECTIONS */
    public List<SoundCollection> Collections {
        get {
            // Returns the live list, so a caller's additions or removals change the manager's
            // collections directly.
            return _soundCollections;
        }
    }

    /* GETS A COLLECTION FROM THE CATEGORY NAME */
    public SoundCollection Collection(string category) {

        // The index is tried first; the linear scan finds collections that are listed but not
        // indexed, such as those added by AddCollection after OneTimeInit.
        if(null != _runtimeCollection && _runtimeCollection.ContainsKey(category)) {        // speedy lookup
            return _runtimeCollection[category];
        }
        else {                                                                              // linear lookup if not found in the runtime dictionary

            for (int i = 0; i < _soundCollections.Count; i++) {         // slow linear lookup

                if (_soundCollections[i]._category == category) {
                    return _soundCollections[i];
                }

            }
        }

        // Null when no collection has the category; SoundManager.Clip logs a warning for that
        // case.
        return null;
    }

    /* REMOVES A COLLECTION FROM THE INSPECTOR LIST */
    public void RemoveCollection(SoundCollection col) {
        // Removed from both the list and the index so neither lookup path returns it afterwards.
        _soundCollections.Remove(col);

        if(null != _runtimeCollection && _runtimeCollection.ContainsKey(col._category)) {
            _runtimeCollection.Remove(col._category);
        }
    }

    /* ADDS A NEW COLLECTION TO THE INSPECTOR LIST */
    public void AddCollection(string category) {

        // The new collection is not indexed and its id table stays empty until its Start is
        // called, so Clip finds the collection but no clips in it.
        SoundCollection sc = new SoundCollection();
        sc._category = category;

        _soundCollections.Add(sc);
    }

    /* RETRIEVES A CLIP FROM THE SOUNDDATA PASSED IN */
    public AudioClip Clip(SoundData sd) {

        // Each guard returns null without logging; only a missing collection below logs a warning.
        if(null == sd) {
            return null;
        }

        /* INVALID DATA */
        if(sd.SoundID.Length == 0) {
            return null;
        }

        // The SoundData field default, treated as unassigned.
        if("Default" == sd.SoundID) {
            return null;
        }

        /* EMPTY LIST OF SOUNDS COLLECTED */
        if(_soundCollections.Count == 0) {
            return null;    
        }

        /* FIND THE RIGHT COLLECTION */
        SoundCollection Sc = Collection(sd.SoundCategory);

        // Example: category "Ambient" with id "Wind" goes to Collection("Ambient") and then that
        // collection's table lookup of "Wind"; an unknown category stops here.
        if(null == Sc) {
            Debug.LogWarning("Collection for cagetory "+ sd.SoundCategory + "  was not found");
            return null;
        }

        /* RETRIEVE THE CLIP */
        return Sc.Clip(sd);
    }

    /* PLAYS A CLIP */
    public void PlayClip(SoundData sd, float volume = 1.0f) {

        AudioClip Ac = Clip(sd);

        /* PLAY BACK */
        if(null != Ac) {
            // PlayOneShot on the manager's own AudioSource plays without position and lets clips
            // overlap; it needs an AudioSource on the manager's object.
            this.GetComponent<AudioSource>().PlayOneShot(Ac, volume);
        }
        else {
            return;
        }
    }


    /* PLAYS A 3D CLIP ONCE */
    public void Play3dClipOnce(SoundData sd, GameObject caller, bool reParent = true, float volume = 1.0f) {

        /* CLIP PLAYING BACK */
        AudioClip Ac = Clip(sd);

        // Checking the clip first means no pooled object is spawned for an unknown sound;
        // RequestAudioSource resolves it once more.
        if(null == Ac) {
            return;
        }

        GameObject Instance = RequestAudioSource(sd,caller,reParent);

        if(null == Instance) {
            return;
        }

        /* ENABLE DESPAWNING */
        PlayAudioOnceThenDespawn DespawnUpdate = Instance.GetComponent<PlayAudioOnceThenDespawn>();
        // RequestAudioSource leaves the despawn component disabled; enabling it here hands the
        // object over, so it is released once the source stops playing.
        if(DespawnUpdate) {
            DespawnUpdate.enabled = true;
        }

        // The object and its source are enabled before Play, since a disabled AudioSource does not
        // play.
        Instance.gameObject.SetActive(true);
        Instance.GetComponent<AudioSource>().enabled = true;
       
        /* PLAY BACK */
        Instance.GetComponent<AudioSource>().Play();
    }


    /* REQUEST AUDIOSOURCE AND CLIP. REMEMBER TO RELEASE IT WHEN FINISHED */
    public GameObject RequestAudioSource(SoundData sd, GameObject caller, bool reParent = true) {

        // The caller owns the returned object until it passes it to ReleaseAudioSource; a null
        // caller yields null before anything is spawned.
        if(null == caller) {
            return null;
        }

        GameObject Instance = null;

        /* CREATE NEW (SPAWN) */
        Transform t = PoolManager.Pools[_audioSourcePool].Spawn(_LoopingAudiosourcePrefab);
        // A null spawn result is treated as the pool having reached its limit.
        if (null == t) {
            Debug.LogError("Maximum number of looping audio sources reached");
            return null;
        }
        Instance = t.gameObject;

        /* PLAYBACK CLIP */
        AudioClip Ac = Clip(sd);

        // An unresolvable clip sends the just-spawned object straight back to the pool.
        if (null == Ac) {
            ReleaseAudioSource(Instance);
            return null;
        }

        if (null == Instance.GetComponent<AudioSource>()) {
            Debug.LogError("Audiosource Component not found");
            return null;
        }

        // The despawn component is added when missing but left disabled, so a requested source is
        // not released when it stops; Play3dClipOnce re-enables it.
        PlayAudioOnceThenDespawn DespawnUpdate = Instance.GetComponent<PlayAudioOnceThenDespawn>();
        if(null == DespawnUpdate) {
            DespawnUpdate = Instance.AddComponent<PlayAudioOnceThenDespawn>();
        }
        DespawnUpdate.enabled = false;

        Instance.GetComponent<AudioSource>().clip = Ac;
        // Loop is cleared on every request, so each returned source plays its clip once unless the
        // caller sets loop again.
        Instance.GetComponent<AudioSource>().loop = false;

        /* SET POSITION */
        if (reParent) {
            Instance.transform.parent = caller.transform;
            Instance.transform.localPosition = Vector3.zero;
            Instance.transform.localRotation = Quaternion.identity;
        }
        else {
            Instance.transform.position = caller.transform.position;
            Instance.transform.rotation = Quaternion.identity;
        }

        return Instance;
    }

    /* VOLUNTARILY RELEASES AUDIOSOURCE BACK TO RESERVE POOL */
    public void ReleaseAudioSource(GameObject instance) {

        if(null == instance) {
            return;
        }

        // Moving it under the pool's group first detaches it from the caller, so the pooled object
        // is not left under, or destroyed with, the caller.
        instance.transform.parent = PoolManager.Pools[_audioSourcePool].group;
        PoolManager.Pools[_audioSourcePool].Despawn(instance.transform);
    }
}
