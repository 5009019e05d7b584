/*
 * Destroys its object lifeTime seconds after Start; SetColor tints every child renderer's
 * material.
 */
using UnityEngine;

public class fxGemBreak : MonoBehaviour
{
	public float lifeTime = 1f;

	void Start()
	{
		Destroy(gameObject, lifeTime);
	}

	public void SetColor(Color color)
	{
		foreach (Renderer fxRenderer in GetComponentsInChildren<Renderer>())
		{
			fxRenderer.material.color = color;
		}
	}
}
