/*
 * Builds the scrollable unit inventory grid and switches it between a replace-a-team-member mode
 * and a plain selection mode. Enable_EditMode or Enable_ViewMode stores the mode and title, then
 * shows the parent page. OnEnable then starts PopulateUnits, which loads the inventory and sizes
 * the scroll content. It lays out a button for each eligible unit, then disabled placeholder cells
 * up to capacity, and each button gets references back to this page and to the fuse and evolve
 * pages.
 */
using System.Collections;
using UnityEngine;

public class menScript_ViewUnits : MonoBehaviour
{
    /// <summary>
    /// Static, so it is shared by all instances. This class only ever clears it: on scene load, and
    /// when the mode switches between edit and view.
    /// </summary>
    public static bool alreadyLoaded = false;

    /// <summary>
    /// Set by Enable_EditMode and cleared by Enable_ViewMode. PopulateUnits reads it to decide
    /// whether a remove button leads the grid.
    /// </summary>
    private bool inEditMode = false;

    /// <summary>
    /// Cells per row. A row wraps once the running x reaches Columns * holderSize.
    /// </summary>
    public int Columns;

    /// <summary>
    /// Size of one grid cell. It is also the x and y step between cells and the row height used to
    /// size the scroll content.
    /// </summary>
    public int holderSize = 130;

    public UnitManager UNITmanager;
    public GameObject uiObj_unitHolder;
    public GameObject uiObj_RemoveTeamUnit;
    public UnityEngine.UI.ScrollRect scrollRect;
    public Transform uiObj_scrollViewContent;
    public menScript_TeamEdit TeamEdit;
    public menScript_FuseUnits FuseUnits;
    public menScript_EvolveUnits EvolveUnits;
    public ms_vu_PopUp PopUp_Unit;
    public ms_vu_PopUp PopUp_Profile;
    public UnityEngine.UI.Text UIL_Title, UIL_InventoryCapacity;

    void Awake()
    {
        // Called by hand once, because the sceneLoaded handler is only added in OnEnable; this way
        // the flag is still cleared for the scene this object starts in.
        OnLevelFinishedLoading(UnityEngine.SceneManagement.SceneManager.GetActiveScene(), UnityEngine.SceneManagement.LoadSceneMode.Single);
    }

    void Start()
    {
        PopUp_Unit.UNITmanager = UNITmanager;
    }

    private void UpdateCapacityLabel()
    {
        // Colours the count by free slots: more than 5 free is white, 2 to 5 is yellow, and 1 or
        // fewer is red. For example, capacity 50 with 46 units leaves 4 free and shows yellow.
        if (GlobalVals.UnitCapacity - UnitManager.inventoryUnits.Count > 5)
        {
            UIL_InventoryCapacity.text = "<color=white>" + UnitManager.inventoryUnits.Count + "</color>/" + GlobalVals.UnitCapacity.ToString();
        }
        else if (GlobalVals.UnitCapacity - UnitManager.inventoryUnits.Count > 1)
        {
            UIL_InventoryCapacity.text = "<color=yellow>" + UnitManager.inventoryUnits.Count + "</color>/" + GlobalVals.UnitCapacity.ToString();
        }
        else
        {
            UIL_InventoryCapacity.text = "<color=red>" + UnitManager.inventoryUnits.Count + "</color>/" + GlobalVals.UnitCapacity.ToString();
        }
    }

    private void OnDisable()
    {
        // Pairs with the += in OnEnable, so repeated enable and disable cycles do not stack
        // handlers.
        UnityEngine.SceneManagement.SceneManager.sceneLoaded -= OnLevelFinishedLoading;
    }

    void OnLevelFinishedLoading(UnityEngine.SceneManagement.Scene scene, UnityEngine.SceneManagement.LoadSceneMode mode)
    {
        alreadyLoaded = false;
    }

    public void Enable_EditMode(inventoryMode mode)
    {
        // Stored globally before the page is shown, because PopulateUnits reads the mode from
        // GlobalVals when OnEnable fires.
        GlobalVals.current_inventoryMode = mode;
        UIL_Title.text = "Replace Unit";
        if (inEditMode == false)
        {
            // Only a change from view to edit clears the flag. Repeated calls in edit mode leave
            // it as it is.
            alreadyLoaded = false;
        }

        inEditMode = true;
        // Showing the parent brings the page on screen. If this object is active itself, its
        // OnEnable then rebuilds the grid.
        transform.parent.gameObject.SetActive(true);
        if (!ConversationManager.TutorialCompleted)
            ConversationManager.teamSwap = true;
    }

    public void Enable_ViewMode(GameObject source, inventoryMode mode)
    {
        GlobalVals.current_inventoryMode = mode;
        UIL_Title.text = "Select Unit";
        if (inEditMode == true)
        {
            alreadyLoaded = false;
        }

        inEditMode = false;

        // Source is optional. When given, the calling page is hidden first.
        if (source != null)
        {
            source.SetActive(false);
        }

        transform.parent.gameObject.SetActive(true);
    }

    public void UnitChosen()
    {
        transform.parent.gameObject.SetActive(false);
        TeamEdit.gameObject.SetActive(true);
    }

    public void OnEnable()
    {
        UnityEngine.SceneManagement.SceneManager.sceneLoaded += OnLevelFinishedLoading;
        StartCoroutine(PopulateUnits());
    }
    
    public IEnumerator PopulateUnits()
    {
        // After the tutorial, the inventory comes from LoadInventory and the coroutine waits frame
        // by frame until at least one unit has arrived. During the tutorial, UpdateInventory is
        // used with no wait.
        if (ConversationManager.TutorialCompleted)
        {
            ms_PageController.self.ShowConnectingScreen();
            UNITmanager.LoadInventory(2);
            while (UnitManager.inventoryUnits.Count == 0)
            {
                yield return null;
            }
        }
        else
        {
            UNITmanager.UpdateInventory();
        }
        menScript_mainMenu.self.PlayAudio(1);
        UpdateCapacityLabel();

        // Height assumes four cells per row with one spare row, and never less than three rows.
        // Capacity 50 and holderSize 130 give (54 / 4) * 130 = 1690. Capacity 5 gives 2 * 130 =
        // 260, which is raised to 390.
        int scaleY = Mathf.Clamp((GlobalVals.UnitCapacity + 4) / 4 * holderSize, holderSize * 3, 999999);
        var content = scrollRect.content;
        scrollRect.content.sizeDelta = new Vector2(0f, scaleY);
        scrollRect.content.localPosition = new Vector3(content.localPosition.x, -(scaleY / 2), content.localPosition.z);
        scrollRect.enabled = true;
        var startPos = uiObj_unitHolder.transform.position;
        // Cursor for the next cell. Each button is first placed at it under this object, then
        // moved into the scroll content with its world position kept.
        var Pos = new Vector3(startPos.x, -75f, 0f);
        int inventorySpot = 0;

        if (inEditMode)
        {
            // Offered only while a team slot is being replaced. It takes the first cell but no
            // inventorySpot, so the placeholder count is unchanged.
            if (GlobalVals.unitID_toChange != 0)
            {
                var removeButton = GameObject.Instantiate(uiObj_RemoveTeamUnit, Vector3.zero, Quaternion.identity);
                removeButton.transform.SetParent(this.transform);
                removeButton.transform.localScale = Vector3.one;

                removeButton.transform.localPosition = Pos;
                removeButton.transform.SetParent(uiObj_scrollViewContent, true);
                Pos.x += holderSize;

                var removeController = removeButton.GetComponent<ms_vu_unitButton>();
                removeController.ViewUnits = this;
                removeController.FuseUnits = FuseUnits;
                removeController.EvolveUnits = EvolveUnits;
            }
        }

        for (int i = 0; i < UnitManager.inventoryUnits.Count; i++)
        {
            var unit = UnitManager.inventoryUnits[i];
            // In Evolving mode only units with more than one evolution material get a button.
            // Skipped units use no inventorySpot, so they become extra empty placeholders.
            if (GlobalVals.current_inventoryMode == inventoryMode.Evolving && unit.evolutionMaterials.Length > 1)
            {
                var button = GameObject.Instantiate(uiObj_unitHolder, Vector3.zero, Quaternion.identity);
                button.transform.SetParent(this.transform);
                button.transform.localScale = Vector3.one;

                button.transform.localPosition = Pos;
                button.transform.SetParent(uiObj_scrollViewContent, true);
                Pos.x += holderSize;

                var controller = button.GetComponent<ms_vu_unitButton>();
                controller.image.sprite = unit.GetMenuIcon();
                controller.ViewUnits = this;
                controller.FuseUnits = FuseUnits;
                controller.EvolveUnits = EvolveUnits;
                controller.MENUmanager = UNITmanager.MainMenu;
                controller.unit = unit;
                // Index among the shown cells, not in inventoryUnits. The two differ once Evolving
                // mode skips units.
                controller.inventorySpot = inventorySpot;

                // With Columns 4, holderSize 130 and a start x of 0, the fourth button pushes x to
                // 520, so the next cell starts a row 130 lower.
                if (Pos.x >= Columns * holderSize)
                {
                    Pos.x = startPos.x;
                    Pos.y -= holderSize;
                    scaleY += holderSize;
                }
                inventorySpot++;
            }
            else if (GlobalVals.current_inventoryMode == inventoryMode.Evolving)
            {
                //Skip this unit, because it cannot evolve into anything
            }
            else
            {
                var button = GameObject.Instantiate(uiObj_unitHolder, Vector3.zero, Quaternion.identity);
                button.transform.SetParent(this.transform);
                button.transform.localScale = Vector3.one;

                button.transform.localPosition = Pos;
                button.transform.SetParent(uiObj_scrollViewContent, true);
                Pos.x += holderSize;

                var controller = button.GetComponent<ms_vu_unitButton>();
                controller.image.sprite = unit.GetMenuIcon();
                controller.ViewUnits = this;
                controller.FuseUnits = FuseUnits;
                controller.EvolveUnits = EvolveUnits;
                controller.MENUmanager = UNITmanager.MainMenu;
                controller.unit = unit;
                controller.inventorySpot = inventorySpot;

                if (Pos.x >= Columns * holderSize)
                {
                    Pos.x = startPos.x;
                    Pos.y -= holderSize;
                    scaleY += holderSize;
                }
                inventorySpot++;
            }
        }

        //UnitManager Cap (Overall)
        for (int i = inventorySpot; i < GlobalVals.UnitCapacity; i++)
        {
            // Fills the rest of the capacity with cells whose image, button and level label are
            // hidden. If the shown units already reach capacity, none are added.
            var button = GameObject.Instantiate(uiObj_unitHolder, Vector3.zero, Quaternion.identity);
            button.transform.SetParent(this.transform);
            button.transform.localScale = Vector3.one;

            button.transform.localPosition = Pos;
            button.transform.SetParent(uiObj_scrollViewContent, true);
            Pos.x += holderSize;

            var controller = button.GetComponent<ms_vu_unitButton>();
            controller.image.enabled = false;
            controller.button.enabled = false;
            controller.uiLabel_level.enabled = false;
            controller.Disabled = true;

            if (Pos.x >= Columns * holderSize)
            {
                Pos.x = startPos.x;
                Pos.y -= holderSize;
                scaleY += holderSize;
            }
            inventorySpot++;
        }

        // Runs on both paths, including the tutorial path, where this method did not show the
        // connecting screen.
        ms_PageController.self.HideConnectingScreen();
    }
}
