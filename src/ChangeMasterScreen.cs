/*
 * Builds a shop list of master cards for one master type. When enabled, it shows the type chooser
 * and hides the master list and back button. ShowMasters upper-cases a type string, parses it into
 * Enums.MasterType and starts a coroutine. That coroutine creates one card for each database entry
 * of that type, waiting for asset bundle sprites before filling each card. Every card is kept in
 * _allMasters, so CleanMasters, which runs on disable, can destroy them all.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class ChangeMasterScreen : MonoBehaviour
{
    public GameObject masterUIPrefab;
    public Transform mastersPanel;
    public GameObject m_typeScreen;
    public GameObject m_masterScreen;
    public GameObject m_Back;
    public ms_master_panel m_MasterPanel;

    /// <summary>
    /// Cards spawned by InitMastersShop; they are destroyed only by CleanMasters, which also
    /// empties the list.
    /// </summary>
    private List<GameObject> _allMasters = new List<GameObject>();

    void OnEnable()
    {
        // Stops a list still being built from an earlier visit, so it cannot keep adding cards
        // after the screen resets.
        StopAllCoroutines();
        m_typeScreen.SetActive(true);
        m_masterScreen.SetActive(false);
        m_Back.SetActive(false);
    }

    void OnDisable()
    {
        CleanMasters();
        m_masterScreen.SetActive(false);
        m_Back.SetActive(false);

    }
    public void CleanMasters()
    {
        foreach (GameObject GO in _allMasters)
        {
            Destroy(GO.gameObject);
        }
        _allMasters.Clear();
    }

    public void ShowMasters(string mType)
    {
        // Enum.Parse throws if the upper-cased string matches no MasterType member; for example
        // "fire" becomes "FIRE", which must match a member name exactly.
        StartCoroutine(InitMastersShop((Enums.MasterType)Enum.Parse(typeof(Enums.MasterType), mType.ToUpper())));

    }

    IEnumerator InitMastersShop(Enums.MasterType mType)
    {
        // Waits one frame before building the list.
        yield return null;
        foreach (Master masterInDataBase in MastersManager.Instance.MastersDataBase)
        {
            if (masterInDataBase.masterType == mType)
            {
                var masterUI = Instantiate(masterUIPrefab, Vector3.zero, Quaternion.identity);
                var UI = masterUI.GetComponent<MasterUIShop>();
                UI.m_MasterPanel = this.m_MasterPanel;

                string[] listOfNames = new string[1] { masterInDataBase.gameIconName };
                LoadAssetBundles.Instance.CheckAssets(listOfNames);
                // Polls the shared loader flag each frame; the icon sprite is read only after the
                // search for this entry's gameIconName has ended.
                while (LoadAssetBundles.Instance.isSearchingSprites)
                    yield return null;

                UI.MasterImage.sprite = masterInDataBase.GameIcon;
                UI.name = masterInDataBase.name;
                UI.MasterTypeIcon.sprite = masterInDataBase.typeIcon;
                UI.AttBonusValue.text = masterInDataBase.atk_bonus.ToString();
                UI.HPBonusValue.text = masterInDataBase.hit_bonus.ToString();
                UI.SkillNameValue.text = masterInDataBase.MSkill.skill_name.ToString();
                UI.masterID = masterInDataBase.iD;

                // Unowned masters show their coin price if it is above zero, otherwise their
                // diamond price if that is above zero. A master with neither price, or one already
                // earned, gets the Use button instead of Buy.
                if (!MastersManager.SaveData_EarnedMasters.Contains(masterInDataBase.iD))
                {
                    if (masterInDataBase.priceCoins > 0)
                    {
                        UI.CoinsValues.gameObject.SetActive(true);
                        UI.CoinsValues.text = masterInDataBase.priceCoins.ToString();
                    }
                    else if (masterInDataBase.priceDiamonds > 0)
                    {
                        UI.DiamondValues.gameObject.SetActive(true);
                        UI.DiamondValues.text = masterInDataBase.priceDiamonds.ToString();
                    }
                    else
                    {
                        UI.ButtonBuy.SetActive(false);
                        UI.ButtonUse.SetActive(true);
                    }
                }
                else
                {
                    UI.ButtonBuy.SetActive(false);
                    UI.ButtonUse.SetActive(true);
                }

                // Passing false keeps the prefab's local layout under the panel instead of its
                // world position; scale is then forced back to one.
                masterUI.transform.SetParent(mastersPanel, false);
                masterUI.transform.localScale = Vector3.one;
                _allMasters.Add(masterUI);
            }
        }
    }
}
