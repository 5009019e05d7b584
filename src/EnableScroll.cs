/*
 * Switches the ScrollRect on this object on or off, e.g. from UI events.
 */
using UnityEngine;
using UnityEngine.UI;

public class EnableScroll : MonoBehaviour
{
	public void Enable()
	{
		GetComponent<ScrollRect>().enabled = true;
	}

	public void Disable()
	{
		GetComponent<ScrollRect>().enabled = false;
	}
}
