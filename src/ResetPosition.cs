/*
 * Snaps this RectTransform's anchored position to zero each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class ResetPosition : MonoBehaviour {

	void OnEnable()
	{
		GetComponent< RectTransform > ().anchoredPosition3D = Vector2.zero;
	}
}
