/*
 * Obsolete component holding a prefab reference; its Start does nothing.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Examples/Add Unit HUD")]
[System.Obsolete("Old NGUI Script")]
public class AddUnitHUD : MonoBehaviour
{
	public GameObject prefab;
	void Start() { }
}
