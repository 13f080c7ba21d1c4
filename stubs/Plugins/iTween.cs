// Stand-in for the iTween plugin: the scale tweens only (ScaleTo, ScaleFrom, PunchScale).
using UnityEngine;

/// <summary>
/// A scale tween on its GameObject, advanced each frame by Time.deltaTime; it removes itself when
/// done. A new tween on the same object replaces the running one, which leaves a punch at its
/// resting scale.
/// </summary>
public class iTween : MonoBehaviour
{
    Vector3 from;
    Vector3 to;
    Vector3 punch;
    bool isPunch;
    float duration;
    float elapsed;

    /// <summary>
    /// Scales from the current scale to scale over time seconds.
    /// </summary>
    public static void ScaleTo(GameObject target, Vector3 scale, float time)
    {
        iTween tween = Add(target, time);
        tween.from = target.transform.localScale;
        tween.to = scale;
    }

    /// <summary>
    /// Jumps to scale, then scales back to the current scale over time seconds.
    /// </summary>
    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
        iTween tween = Add(target, time);
        tween.from = scale;
        tween.to = target.transform.localScale;
        target.transform.localScale = scale;
    }

    /// <summary>
    /// Swings the scale by up to amount around the current scale, dying away over time seconds.
    /// </summary>
    public static void PunchScale(GameObject target, Vector3 amount, float time)
    {
        iTween tween = Add(target, time);
        tween.from = target.transform.localScale;
        tween.to = tween.from;
        tween.punch = amount;
        tween.isPunch = true;
    }

    static iTween Add(GameObject target, float time)
    {
        foreach (iTween running in target.GetComponents<iTween>())
        {
            if (running.isPunch)
            {
                target.transform.localScale = running.from;
            }
            running.enabled = false;
            Destroy(running);
        }
        iTween tween = target.AddComponent<iTween>();
        tween.duration = time;
        return tween;
    }

    void Update()
    {
        elapsed += Time.deltaTime;
        float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
        if (isPunch)
        {
            // Two swings whose size falls to nothing at the end.
            transform.localScale = from + punch * (Mathf.Sin(t * Mathf.PI * 4f) * (1f - t));
        }
        else
        {
            transform.localScale = Vector3.Lerp(from, to, t);
        }
        if (t >= 1f)
        {
            Destroy(this);
        }
    }
}
