/*
 * Fills a unit profile card from PopUpInfo.Unit when it is shown, so that unit must be set before
 * enabling. It sets the type background, the XP bar fraction and the evolution stage icons. For
 * example, evolveStage 2 lights the first two icons. The main menus are hidden unless summoning is
 * active, and ClosePopup restores them.
 */
using UnityEngine;
using UnityEngine.UI;

public class ms_UnitProfileController : MonoBehaviour
{
    public Image[] stage;
    public Sprite[] cardBackgrounds;
    public Image ExpBar;
    public Image cardBackground;

    public ms_vu_PopUp PopUpInfo;

    void OnEnable()
    {
        if (!menScript_SummonUnit.active)
        {
            ms_PageController.self.HideMenus(true);
        }

        cardBackground.sprite = cardBackgrounds[(int)PopUpInfo.Unit.Type];
        ExpBar.fillAmount = (float)PopUpInfo.Unit.Experience / (float)UnitManager.GetNxtLvlXP(PopUpInfo.Unit);

        for (int i = 0; i < stage.Length; i++)
        {
            if (PopUpInfo.Unit.evolveStage > i)
            {
                stage[i].enabled = true;
            }
            else
            {
                stage[i].enabled = false;
            }
        }
    }

    public void ClosePopup()
    {
        if (!menScript_SummonUnit.active)
        {
            ms_PageController.self.ShowMenus(true);
        }

        this.gameObject.SetActive(false);
        if (!ConversationManager.TutorialCompleted)
            ConversationManager.FusedComplete = true;
    }

    void Update()
    {

    }
}
