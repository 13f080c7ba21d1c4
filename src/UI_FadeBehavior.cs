/*
 * Pulses the alpha of the object's CanvasGroup from 0 up to 1 and back, indefinitely: t rises by
 * the elapsed time until it reaches transition, then falls to 0. Awake resets a zero or negative
 * transition to 1 second.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(CanvasGroup))]
public class UI_FadeBehavior : MonoBehaviour {

    CanvasGroup _cg;

    float t;
    public float transition = 1f;
    bool fade = true;
    void Awake()
    {
        _cg = GetComponent<CanvasGroup>();
        if ((transition == 0) | (transition < 0))
        {
            transition = 1f;
            Debug.Log("Invalid transition time! must be greater than 0");
        }
    }

	void Update () {
        if (fade)
        {
            t += 1 * Time.deltaTime;
            if (t > transition)
            {
                t = transition;
                fade = false;
            }
        }
        else
        {
            t -= 1 * Time.deltaTime;
            if (t < 0f)
            {
                t = 0f;
                fade = true;
            }
        }
        ChangeAlpha(t);
    }

    /// <summary>
    /// With transition 2 and t 0.5, the alpha is 0.25.
    /// </summary>
    void ChangeAlpha(float t)
    {
        if (transition == 0) return;
        if (_cg != null)
            _cg.alpha = t / transition;

    }
}
