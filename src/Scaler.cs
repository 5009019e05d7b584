/*
 * On start, multiplies ContentHolder's x and y scale by the screen's width-to-height ratio and
 * leaves z unchanged. Example: 1920x1080 gives a factor of about 1.78.
 */
using UnityEngine;
using UnityEngine.UI;

public class Scaler : MonoBehaviour {

	private float Aspect;
	private float ScreenWidth;
	private float ScreenHeight;

	public Transform ContentHolder;

	void Start () {

		ScreenWidth  = Screen.width;
		ScreenHeight = Screen.height;

		// Both sizes are stored as floats, so the ratio is not cut by integer division.
		Aspect = ScreenWidth / ScreenHeight;

		ContentHolder.localScale = new Vector3(ContentHolder.localScale.x*Aspect, ContentHolder.localScale.y*Aspect ,ContentHolder.localScale.z);
	}
	
	void Update () {

	}
}
