/*
 * Shows a boss wave's banner together with a fully opaque flash, then fades the flash out on
 * request. Show stops any fade in progress and restores full opacity. TryFade starts a fade only
 * when none is running and the flash is visible. Hide removes only the banner.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class BossWaveEffects : MonoBehaviour
{
	public Image bossBanner;
	public Image bossFlash;
	public float fadeSpeed = 2f;

	bool isFading;

	public void Show()
	{
		StopAllCoroutines();
		isFading = false;
		gameObject.SetActive(true);
		bossBanner.gameObject.SetActive(true);
		bossFlash.gameObject.SetActive(true);
		// Only alpha is reset; the flash keeps its tint.
		bossFlash.color = new Color(bossFlash.color.r, bossFlash.color.g, bossFlash.color.b, 1);
	}

	public void TryFade()
	{
		if (isFading || !bossFlash.gameObject.activeSelf)
			return;

		StartCoroutine(Fade());
	}

	public void Hide()
	{
		bossBanner.gameObject.SetActive(false);
	}

	IEnumerator Fade()
	{
		isFading = true;
		float value = bossFlash.color.a;
		// MoveTowards lands exactly on 0, so the exact comparison ends the loop; with fadeSpeed 2
		// a fade from alpha 1 takes half a second.
		while (value != 0)
		{
			value = Mathf.MoveTowards(value, 0, Time.deltaTime * fadeSpeed);
			bossFlash.color = new Color(bossFlash.color.r, bossFlash.color.g, bossFlash.color.b, value);
			yield return null;
		}
		bossFlash.gameObject.SetActive(false);
		isFading = false;
	}
}
