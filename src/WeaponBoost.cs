/*
 * A pickup that, when clicked, gives the current player a weapon bonus of BonusVelocity and a
 * score entry, then shrinks away; if it is not clicked, it vanishes on its own after 5 seconds.
 * The used flag stops a second grant during the 0.3-second shrink.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class WeaponBoost : MonoBehaviour, IPointerClickHandler
{

    public float BonusVelocity;
    private bool used = false;
    private float t = 0;
	public string PickUpText = string.Empty;


	public void OnPointerClick(PointerEventData eventData)
	{
		if(!used)
		{
			GameSession.Current.Player.AddWeaponBonus(BonusVelocity, 0);
			GameSession.Current.GainScore(new ScoreObject(10, 1, ScoreFrom.BonusDrop, PickUpText));

			used = true;
			Vanish();
		}
	}

    public void Update()
    {
        t += Time.deltaTime;

        if(t>5)
        {
            used = true;
            Vanish();
        }
    }

    public void Vanish()
    {
        iTween.ScaleTo(gameObject, Vector3.zero, .29f);
        Destroy(gameObject, .3f);
    }
}
