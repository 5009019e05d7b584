/*
 * Pulse effect: ShowEffect restarts a coroutine that grows the transform from scale 1 toward 1.3
 * and then shrinks it back toward 1.
 */
using UnityEngine;
using System.Collections;

public class ScaleEffectBackground : MonoBehaviour {

	[HideInInspector]
	public float speed = 3f;
	public Transform selfTransf;
	private Vector3 _minSize = Vector3.one;
	private Vector3 _maxSize = new Vector3(1.3f,1.3f,1.3f);
	
	void Start () 
	{
		if(selfTransf == null)
		{
			selfTransf = GetComponent<Transform> ();
		}	
	}

	public void ShowEffect()
	{
		StopAllCoroutines();
		StartCoroutine (ShowEffectAsync());
	}

	IEnumerator ShowEffectAsync()
	{
		selfTransf.localScale = _minSize;
		// Lerp covers a deltaTime*speed fraction of the remaining gap each frame, so motion slows
		// near the target; the 0.05 margin ends each phase once it is close, for example growing
		// stops above 1.25.
		while(selfTransf.localScale.x+0.05f < _maxSize.x)
		{
			selfTransf.localScale = Vector3.Lerp(selfTransf.localScale,_maxSize,Time.deltaTime*speed);
			yield return null;
		}
	
		while(selfTransf.localScale.x-0.05f > _minSize.x)
		{
			selfTransf.localScale = Vector3.Lerp(selfTransf.localScale,_minSize,Time.deltaTime*speed);
			yield return null;
		}
	}
}
