using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Plays _AnimationQueue in order, cross-fading each clip into the next; entry i of _AnimationSpeed
/// sets clip i's speed.
/// </summary>
public class SequenceAnimator : MonoBehaviour {


    /* LIST OF ANIMATIONS TO PLAY SEQUENTIALLY */
    public List<AnimationClip> _AnimationQueue;
    /// <summary>
    /// May be shorter than the queue; indices with no entry play at speed 1.
    /// </summary>
    public List<float> _AnimationSpeed;

    /* CACHE OF RUN TIME VARIABLES */
    int _CurrentAnimation = 0;
    /// <summary>
    /// Set once the next clip is queued, so each step queues it only once.
    /// </summary>
    bool _NextQueued = false;


    /* DEFAULT ONENABLE FUNCTIONS */
    void OnEnable() {

        // Update relies on this component as well.
        if(null == this.GetComponent<Animation>()) {
            Debug.LogError("No animation component found");
            return;
        }

        // An empty queue logs an error and nothing plays.
        if (_AnimationQueue.Count == 0) {
            Debug.LogError("No animations queued");
            return;
        }

        float AnimationSpeed = 1.0f;
        if(_AnimationSpeed.Count != 0) {
            AnimationSpeed = _AnimationSpeed[0];
        }

        /* SET DEFAULT FIRST ANIMATION */
        // Enabled again after a stop, the sequence starts over from the first clip.
        _CurrentAnimation = 0;
        _NextQueued = false;
        if (_AnimationQueue[0]) {
            (this.GetComponent<Animation>())[_AnimationQueue[0].name].speed = AnimationSpeed;
            this.GetComponent<Animation>().Play(_AnimationQueue[0].name);
        }

    }

	// Update is called once per frame
	void Update () {

        /* CHECK FOR AN ACTIVE ANIMATION */
        if (this.GetComponent<Animation>().isPlaying && (_CurrentAnimation + 1) < _AnimationQueue.Count && _AnimationQueue[_CurrentAnimation]) { 

            /* SWITCH TO THE NEXT STATE IF IT STARTS PLAYING */
            if (this.GetComponent<Animation>().IsPlaying(_AnimationQueue[_CurrentAnimation].name)) {

                // No cross-fade is queued when the next entry is null or has the same name as the
                // current clip.
                if (!_NextQueued && null != _AnimationQueue[_CurrentAnimation + 1] && _AnimationQueue[_CurrentAnimation].name != _AnimationQueue[_CurrentAnimation + 1].name) { // if the next animation doesn't start playingyet, queue it

                    float AnimationSpeed = 1.0f;
                    if ((_CurrentAnimation + 1) < _AnimationSpeed.Count) {
                        AnimationSpeed = _AnimationSpeed[_CurrentAnimation + 1];
                    }

                    (this.GetComponent<Animation>())[_AnimationQueue[_CurrentAnimation + 1].name].speed = AnimationSpeed;
                    // CrossFadeQueued starts the 0.2 second fade only after the current clip
                    // completes.
                    this.GetComponent<Animation>().CrossFadeQueued(_AnimationQueue[_CurrentAnimation + 1].name, 0.2f);
                    _NextQueued = true;

                }


            }
            else if (this.GetComponent<Animation>().IsPlaying(_AnimationQueue[_CurrentAnimation + 1].name)) { // if the next animation starts playing, switch to it
                // The queued clip is now playing, so it becomes current and the flag clears for
                // the next step.
                _NextQueued = false;
                _CurrentAnimation++;
            }

        }
        else if((_CurrentAnimation + 1) < _AnimationQueue.Count) { // catch to see if the last animation is null - in that case move to next
            
            // A null next entry stops the sequence here; every later Update returns without
            // advancing.
            if (null == _AnimationQueue[_CurrentAnimation + 1]) {
                return;
            }

            // Reached when nothing plays or the current entry is null: the next clip starts
            // directly, without a fade. With three clips the index stops at 2, since 2 + 1 is not
            // below 3.
            _CurrentAnimation++;

            float AnimationSpeed = 1.0f;
            if (_CurrentAnimation < _AnimationSpeed.Count) {
                AnimationSpeed = _AnimationSpeed[_CurrentAnimation];
            }

            (this.GetComponent<Animation>())[_AnimationQueue[_CurrentAnimation].name].speed = AnimationSpeed;
            this.GetComponent<Animation>().Play(_AnimationQueue[_CurrentAnimation].name);
        }

	}
}
