/*
 * Ping-pongs every MaskableGraphic on its own object between Color_1 and Color_2, with t counting
 * up to transition seconds and back down to 0, so one full cycle takes twice transition. Awake
 * collects the graphics, replacing any assigned in the inspector, and resets a zero or negative
 * transition to 1.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_ColorLerpBehavior : MonoBehaviour {

    public MaskableGraphic[] TargetGraphic;
    public Color Color_1;
    public Color Color_2;
    float t;
    public float transition = 1f;
    bool fade = true;

    void Awake()
    {
        TargetGraphic = GetComponents<MaskableGraphic>();
        if ((transition == 0) | (transition < 0))
        {
            transition = 1f;
            Debug.Log("Invalid transition time! must be greater than 0");
        }
    }

    void Update()
    {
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
        ChangeColor(t);
    }

    /// <summary>
    /// The blend factor is t divided by transition: with transition 2 and t 0.5, the colour is a
    /// quarter of the way to Color_2.
    /// </summary>
    void ChangeColor(float t)
    {
        if (transition == 0) return;
        for (int i = 0; i < TargetGraphic.Length; i++)
            TargetGraphic[i].color = Color.Lerp(Color_1, Color_2, t / transition);
    }
}
