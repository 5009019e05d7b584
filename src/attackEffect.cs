/*
 * Flies an attack effect from its spawn point to a target over travelTime seconds, applies damage
 * on arrival, then destroys itself. A team attack hits an enemy unit and then decrements
 * GlobalVals.teamActiveAttacks. An enemy attack hits the player's health bar.
 */
using UnityEngine;
using System.Collections;

public class attackEffect : MonoBehaviour
{
	public float travelTime = 0.4f;

	Vector3 startPosition;

	// Team unit -> enemy
	public void init(battle_EnemyUnit enemy, battle_TeamUnit teamUnit, float value, int fx)
	{
		if (fx == 1)
		{
			// fx 1 doubles the effect's scale.
			transform.localScale *= 2f;
		}
		StartCoroutine(AttackEnemy(enemy, value));
	}

	// Enemy -> player's health bar
	public void init(battle_HealthBar bar, float value)
	{
		StartCoroutine(AttackPlayer(bar, value));
	}

	IEnumerator AttackEnemy(battle_EnemyUnit enemy, float value)
	{
		if (enemy != null)
		{
			yield return Travel(enemy.transform);
			// The enemy may be destroyed or killed during the flight, so damage lands only on one
			// that is still alive.
			if (enemy != null && enemy.currentHealth > 0)
			{
				enemy.takeDamage(value);
			}
		}
		else
		{
			// Without a target the effect still waits one travel time, so the attack counter drops
			// after the usual delay.
			yield return new WaitForSeconds(travelTime);
		}

		GlobalVals.teamActiveAttacks--;
		Destroy(gameObject);
	}

	IEnumerator AttackPlayer(battle_HealthBar bar, float value)
	{
		yield return Travel(bar.transform);
		bar.takeDamage(value);
		Destroy(gameObject);
	}

	IEnumerator Travel(Transform target)
	{
		startPosition = transform.position;
		float t = 0;
		while (t < 1 && target != null)
		{
			// t grows by deltaTime / travelTime each frame, so a 0.4 s flight at 60 fps takes
			// about 24 frames. The lerp follows the target's current position, and the flight ends
			// early if the target is destroyed.
			t = Mathf.MoveTowards(t, 1, Time.deltaTime / travelTime);
			transform.position = Vector3.Lerp(startPosition, target.position, t);
			yield return null;
		}
	}
}
