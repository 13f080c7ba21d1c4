using UnityEngine;

using PathologicalGames;

/// <summary>
/// Returns its pooled object to the audio pool once its AudioSource stops. It is disabled while a
/// caller holds the source.
/// </summary>
public class PlayAudioOnceThenDespawn : MonoBehaviour {

    /* LOCAL VARIABLES */
    private bool _alive = false;

    private void OnSpawned() {
        _alive = true;
    }

    private void Update() {

        /* THIS OBJECT HAS FINISHED PLAYING - DESPAWN IT */
        if(null == this.GetComponent<AudioSource>() || !this.GetComponent<AudioSource>().isPlaying) {
            // _alive is set only by OnSpawned, so each spawn is released at most once.
            if(!_alive) {   // this object has already been despawned
                return;
            }

            _alive = false;
            SoundManager.instance.ReleaseAudioSource(this.gameObject);    // despawn
        }
    }

    /// <summary>
    /// Same single-release guard, for an immediate release.
    /// </summary>
    private void DespawnNow() {
        if (!_alive) {   // this object has already been despawned
            return;
        }

        _alive = false;
        SoundManager.instance.ReleaseAudioSource(this.gameObject);    // despawn
    }

}
