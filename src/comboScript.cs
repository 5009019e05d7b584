/*
 * Shows the combo banner with its count: the first combo plays the particle effect, and later ones
 * enable the scale animation. Disable hides it.
 */
using UnityEngine;
using UnityEngine.UI;

public class comboScript : MonoBehaviour {

	public Text UIL_comboText;
	public ParticleSystem pEffect;

	public ScaleTo anm_scale;
	public MoveTo exit;

	public void Show(int count)
	{
		gameObject.SetActive(true);
		UIL_comboText.text = count + " COMBO!!";
		if (count == 1){
			pEffect.Play(true);
		}
		else{
			anm_scale.enabled = true;
		}

	}
	public void Disable(){
		gameObject.SetActive(false);
	}
}
