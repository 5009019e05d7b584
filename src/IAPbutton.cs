/*
 * Carries per-platform store IDs; Purchase hands this button to the shared IAPmanager instance.
 */
using UnityEngine;

public class IAPbutton : MonoBehaviour
{
    public string itemID_Android;
    public string itemID_IOS;
    public string itemID_Standalone;

    public void Purchase()
    {
        IAPmanager.Instance.Purchase(this);
    }
}
