/*
 * Component that checks its AudioSource's playing state every frame.
 */
using UnityEngine;

public class MainMenuMusicPlay : MonoBehaviour {

    /* UPDATE FUNCTION */
    private void Update() {

        if (!this.GetComponent<AudioSource>().isPlaying) {
        }
    }
}
