using UnityEngine;

/// <summary>
/// The music player (root of Resources/SoundManager/MusicPlayer): plays looping music on its
/// AudioSource across scenes, at the game manager's music volume.
/// </summary>
public class MusicVolumeHook : MonoBehaviour
{
    private AudioSource _source;

    void Awake()
    {
        _source = GetComponent<AudioSource>();
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// Loops the clip; the clip that is already playing goes on without a restart.
    /// </summary>
    public void PlayClip(AudioClip clip)
    {
        if (_source.clip == clip && _source.isPlaying)
            return;
        _source.clip = clip;
        _source.loop = true;
        _source.Play();
    }

    void Update()
    {
        _source.volume = SlimeTools.GM.MusicVolume;
    }
}
