/*
 * Fades an image's alpha up to fadeValue or down to zero at fadeSpeed per second, one coroutine at
 * a time. Show and Hide stop any running fade first and do nothing while the same direction is
 * flagged. FadeOut deactivates the object when alpha reaches zero.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class uiFader : MonoBehaviour
{
	public Image image;
	public float Value;
     
	public void Show()
	{
		// fadingIn stays true after a fade-in finishes, so further Show calls do nothing until
		// Hide runs.
		if (fadingIn == false)
		{
			StopAllCoroutines();
			gameObject.SetActive(true);
			StartCoroutine(FadeIn());
		}
	}

	public void Hide()
	{	
		if (fadingOut == false)
		{
			StopAllCoroutines();
			gameObject.SetActive(true);
			StartCoroutine(FadeOut());
		}
	}

	bool fadingIn;
	bool fadingOut;

	public float fadeSpeed = 1;
	public float fadeValue = 0.5f;

	IEnumerator FadeIn()
	{
		fadingIn = true;
		fadingOut = false;

		float value = 0;

		// The fade-in always starts from alpha 0, not the current alpha. MoveTowards lands exactly
		// on fadeValue, so the inequality test ends the loop.
		while (value != fadeValue)
		{
			value = Mathf.MoveTowards(value, fadeValue , Time.deltaTime * fadeSpeed);
			image.color = new Color (image.color.r, image.color.g, image.color.b, value);
			yield return null;
		}
	}

	public IEnumerator FadeOut()
	{
		fadingIn = false;
		fadingOut = true;

		// Starts from the current alpha, so a fade-in that is cut off continues smoothly downward;
		// alpha 0.5 at fadeSpeed 1 takes half a second.
		float value = image.color.a;

		while (value != 0)
		{
			value = Mathf.MoveTowards(value, 0 , Time.deltaTime * fadeSpeed);
			image.color = new Color (image.color.r, image.color.g, image.color.b, value);
			yield return null;
		}
		
		gameObject.SetActive(false);
		fadingOut = false;
	}
}
