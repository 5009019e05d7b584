/*
 * Refreshes the labels once per second, with the first refresh after one second. They show the
 * earned experience out of Level²·(100+Level), for example 408 at level 2, and the level when that
 * label is set.
 */
using UnityEngine;
using UnityEngine.UI;
public class qScript_expBar : MonoBehaviour {
    public Text uiLabel_Exp;
    public Text uiLabel_level;
    private float _syncTime = 1f; //sync every 1.0 seconds

    // Update is called once per frame
    void Update() {
        _syncTime -= Time.deltaTime;
        if (_syncTime <= 0) {
            uiLabel_Exp.text = GlobalVals.ExpEarned + "/" + (GlobalVals.Level * GlobalVals.Level * (100 + GlobalVals.Level)).ToString();
            if (uiLabel_level != null) {
                uiLabel_level.text = GlobalVals.Level.ToString();
            }
            _syncTime = 1f;
        }
    }
}
