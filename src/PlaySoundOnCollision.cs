using UnityEngine;
using System.Collections.Generic;

using BranoRix.Utilities;

public class PlaySoundOnCollision : MonoBehaviour {

    /* LIST OF SOUND EFFECTS */
    public List<SoundData> _soundEffects;

    /* PARAMETERS */
    public float _soundDelayMS = 100.0f;
    /// <summary>
    /// Each component has its own timer, so the delay applies per object.
    /// </summary>
    private Timer _delay = new Timer();

    /* UPDATE FUNCTION */
    private void Update() {

        _delay.Tick(Time.deltaTime); // update time counter
    }
    
    /* COLLISION ENTER FUNCTION */
    void OnCollisionEnter(Collision cs) {
    
        // Only impacts with a relative speed above 5 count, so gentle contacts are ignored.
        if (cs.relativeVelocity.magnitude > 5.0f) {

            // Restarted only when idle or finished, so collisions during the delay leave the timer
            // running.
            if (!_delay.Started() || _delay.Ticked()) { // play only if the delay time has ended
                _delay.Start(_soundDelayMS); // (re)start timer
                if (_soundEffects.Count > 0) {
                    SoundManager.instance.Play3dClipOnce(_soundEffects[Random.Range(0, _soundEffects.Count)], this.gameObject);
                }
            }

        }

    }


}
