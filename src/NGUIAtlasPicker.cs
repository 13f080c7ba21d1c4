/*
 * Empty component marked obsolete; it declares no fields or methods.
 */
using UnityEngine;

[System.Obsolete("Old NGUI Script")]
public class NGUIAtlasPicker : MonoBehaviour {
}
