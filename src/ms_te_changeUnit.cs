/*
 * A unit card. When disabled, it clears the page preview if that preview is this card's unit, and
 * destroys itself when DestroyOnDisable is set. ChooseIngradient records the chosen fuse id and
 * switches menus through a sibling component, unless the tutorial has fusing locked.
 */
using UnityEngine;
using UnityEngine.UI;

public class ms_te_changeUnit : Selectable
{
    [System.NonSerialized]
    public bool DestroyOnDisable = false;
    public monsterUnit unit;
    public Image image;
    public Text label;
    [System.NonSerialized]
    public bool isNull = true;

    void OnEnable()
    {

    }

    void OnDisable()
    {
        if (ms_PageController.PreviewUnit == unit)
        {
            ms_PageController.PreviewUnit = null;
        }

        if (DestroyOnDisable)
            GameObject.Destroy(this.gameObject);
    }

    void Update()
    {
    }

    public void ChooseIngradient(int id)
    {
        if (!ConversationManager.TutorialCompleted && ConversationManager.lockedFuseMonsterByTutorial)
        {
            return;
        }

        GlobalVals.unitID_toFuse = id;
        ConversationManager.SelectingIngredient = true;
        GetComponent<menScript_switchMenu>().Switch();
    }
}
