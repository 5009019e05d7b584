/*
 * Shows Cost in the optional text label each time the object is enabled.
 */
using UnityEngine;
using UnityEngine.UI;

public class msSummoningChoice : MonoBehaviour {
	public int Cost;
	public int Option;
	public string Value;
	public Text text;
	// Use this for initialization
	void OnEnable () {
		if (text != null) text.text = Cost.ToString();
	}
}
