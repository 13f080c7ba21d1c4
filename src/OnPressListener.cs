/*
 * Obsolete component whose OnPress message handler has an empty body.
 */
using UnityEngine;

[System.Obsolete("Old NGUI Script")]
public class OnPressListener : MonoBehaviour {
	void OnPress(){}
}
