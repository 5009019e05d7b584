/*
 * Tracks the player's health in battle and shows it as a filled image and a number. Damage is
 * ignored while BattleManager's invulnerability count is above zero. Broken heart gems add up
 * through PrepRecover and are healed together in DoHealthRecover, along with the Healthy skill's
 * share when that skill is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class battle_HealthBar : MonoBehaviour
{
	public BattleManager BATTLEmanager;

	public float game_currentHealth;
	public float game_maxHealth;

	public Image ActualForeground;

	public Text counter_CurrentHealth;

	/// <summary>
	/// Share of the max health every broken heart gem recovers.
	/// </summary>
	public float heartRecover = 0.03f;

	/// <summary>
	/// Share of the max health the "Healthy" leader skill recovers every turn.
	/// </summary>
	public float lifeRestoration = 0.05f;

	float heartsBroken;

	public void init(float total)
	{
		game_maxHealth = total;
		game_currentHealth = total;
		heartsBroken = 0;
		UpdateBar();
	}

	public void AddHealth(float value)
	{
		game_currentHealth = Mathf.Min(game_currentHealth + value, game_maxHealth);
		UpdateBar();
	}

	public void PrepRecover(float hearts)
	{
		heartsBroken += hearts;
	}

	public void DoHealthRecover()
	{
		// Example: 4 hearts × 0.03 × 1000 max health gives 120; with the skill, 0.05 × 1000 adds
		// 50 for 170. AddHealth caps the result at the maximum.
		float recover = heartsBroken * heartRecover * game_maxHealth;

		if (BATTLEmanager.skillActive_LifeRestoration)
		{
			recover += lifeRestoration * game_maxHealth;
		}

		// Resetting here makes each broken heart heal only once.
		heartsBroken = 0;

		if (recover > 0)
		{
			AddHealth(recover);
		}
	}

	public void takeDamage(float dmg)
	{
		if (BATTLEmanager.skillActive_Invulnerability > 0)
			return;

		game_currentHealth = Mathf.Max(game_currentHealth - dmg, 0);
		UpdateBar();
	}

	void UpdateBar()
	{
		ActualForeground.fillAmount = game_currentHealth / game_maxHealth;
		// The cast truncates, so 99.7 health shows as 99.
		counter_CurrentHealth.text = ((int)game_currentHealth).ToString();
	}
}
