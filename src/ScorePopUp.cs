/*
 * Shows a score text that scales up from zero and stays opaque for two seconds. Update then fades
 * the CanvasGroup alpha linearly to zero over Fadeduration. ShowScoreText clears fade on entry, so
 * a new Show also halts a running fade.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class ScorePopUp : MonoBehaviour {

	CanvasGroup cg;
	private float t = 0;
	private float Fadeduration = 1f;
	Text score;
	
	bool fade = false;

	public void Awake()
	{
		cg = GetComponent<CanvasGroup>();
		score = GetComponentInChildren<Text>();
	}

	public void Update()
	{
		if (fade) {
			t -= Time.deltaTime;
			if (t<0) {
				fade = false;
				t = 0;
			}
				
			// With Fadeduration 1, halfway through the fade t is 0.5 and the alpha is 0.5.
			cg.alpha = t/Fadeduration;
		}
	}

	[ContextMenu("test")]
	public void Test()
	{
		StopAllCoroutines();
		StartCoroutine(ShowScoreText("wat"));
	}

	public void Show(string pop)
	{
		// A show still holding its text must not start the fade of this one.
		StopAllCoroutines();
		StartCoroutine(ShowScoreText(pop));
	}
	
	IEnumerator ShowScoreText(string scoretext)
	{
		score.text = scoretext;
		iTween.ScaleFrom(transform.GetChild(0).gameObject, Vector3.zero, 1f);
		
		cg.alpha = 1;

		t = Fadeduration;
		fade = false;
		
		
		yield return new WaitForSeconds(2f);
		
		fade = true;
	}
}
