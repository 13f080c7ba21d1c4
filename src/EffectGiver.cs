/*
 * Bonus pickup that lasts five seconds, then shrinks and is destroyed. A click before then awards
 * 10 points with PickUpText and passes Effect, as a flight or impact effect, to the player's
 * default weapon when that is a Slimegun. The used flag keeps a click during the shrink from
 * counting twice.
 */
using System;
using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Powerup object that can be picked up by the player
/// </summary>
public class EffectGiver : MonoBehaviour, IPointerClickHandler
{
    public string Effect;
    private bool used = false;
    private float t = 0.0f;
    public bool IsFlightEffect = true;
    public string PickUpText = string.Empty;

    
    private void Awake()
    {
        transform.localScale = Vector3.one;
        used = false;
    }

    public void PickedUp()
    {
        //Use the effect...
        PlayerBehavior ownerRef = GameSession.Current.Player;
        if (ownerRef)
        {
            Slimegun gun = ownerRef.DefaultWeapon as Slimegun;
            if (null != gun)
            {
                gun.PickupEffect(Effect, IsFlightEffect);
            }
        }
    }

    public void Update()
    {
        t = t + Time.deltaTime;
        // Marking it used on timeout means a click during the shrink gives neither score nor
        // effect.
        if (t > 5.0f)
        {
            used = true;
            Vanish();
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!used)
        {
            used = true;
            GameSession.Current.GainScore(new ScoreObject(
                                        10, 
                                        1, 
                                        ScoreFrom.BonusDrop, 
                                        PickUpText));
            PickedUp();
            Vanish();       
        }
    }

    public void Vanish()
    {
        iTween.ScaleTo(gameObject, Vector3.zero, 0.29f);
        // Destruction waits 0.3 s, just after the 0.29 s shrink tween ends.
        UnityEngine.Object.Destroy(gameObject, 0.3f);
    }
}
