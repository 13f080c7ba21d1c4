using UnityEngine;

using PathologicalGames;

public class RunOnceThenDespawn : MonoBehaviour {


    /* LOCAL VARIABLES */
    private Animation _cachedAnimation; // cached reference to animation component

    /* GAME PARAMETERS */
    public string _ObjectPoolName = "Ingame"; // object pool where this object is stored on spawn


    /// <summary>
    /// Pool callback on each spawn; the found Animation is cached so later spawns skip the search.
    /// </summary>
    private void OnSpawned() {

        /* NULL ANIMATION */
        if(null == _cachedAnimation) {
            _cachedAnimation = this.gameObject.GetComponentInChildren<Animation>();

            // The field stays null here, so the search is repeated on the next spawn.
            if(null == _cachedAnimation) {
                Debug.LogError("Null animation component");
                return;
            }

        }

        _cachedAnimation.Play();

    }


    /* UPDATE */
    void Update () {

        /* CHECK WHETHER THIS OBJECT HAS FINISHED ANIMATING */
        if(_cachedAnimation && !_cachedAnimation.isPlaying) {
        }

    }
}
