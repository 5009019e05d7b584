/*
 * Lets a unit slot be dragged. When a drag begins, it shows a shared floating copy with the slot's
 * icon, blanks the slot, and records the dragged object, its start position and its team position
 * in static fields that Dropper.OnDrop reads. When the drag ends, it hides the copy;
 * Dropper.dropped decides whether the slot is redrawn from its new unit or gets its old sprite
 * back.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class Drag_N_Drop : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public static GameObject itemBeingDragged;
    public static Vector3 startPostition;
    public GameObject dragbleUnit;
    public bool isTeamSlot;
    public static int CurrentUsingTeamPosition;
    RectTransform dragbleUnitRect;
    UnitSelecting _unitSelecting;
    Image _icon;
    Sprite _currentSprite;
    Sprite _freeSprite;
    public Camera mcamera;

    void Start()
    {
        mcamera = Camera.main;
        dragbleUnit = transform.GetComponentInParent<CharactersScreen>().dragbleUnit;
        _unitSelecting = GetComponent<UnitSelecting>();
        _icon = this.gameObject.GetComponent<Image>();
        _freeSprite = Resources.Load<Sprite>("Monsters/Icon_EmptySlots");
    }

    public void OnBeginDrag(PointerEventData eventData)
    {
        // Empty slots cannot be dragged; the same guard opens each handler.
        if (_unitSelecting.unit == null)
            return;
        // Cleared here so that only an OnDrop during this drag can mark it as dropped.
        Dropper.dropped = false;
        itemBeingDragged = gameObject;
        startPostition = transform.position;
        // With raycasts off on the slot and the floating copy, the pointer reaches the Dropper
        // underneath them when released.
        GetComponent<CanvasGroup>().blocksRaycasts = false;
        dragbleUnitRect = dragbleUnit.GetComponent<RectTransform>();
        dragbleUnit.GetComponent<Image>().sprite = _icon.sprite;
        dragbleUnit.SetActive(true);
        dragbleUnit.GetComponent<CanvasGroup>().blocksRaycasts = false;
        _currentSprite = _icon.sprite;
        _icon.sprite = _freeSprite;
        // Team slots publish their idForInventory; inventory grid slots publish -1.
        if (isTeamSlot)
        {
            CurrentUsingTeamPosition = _unitSelecting.idForInventory;
        }
        else
        {
            CurrentUsingTeamPosition = -1;
        }
    }
    public void OnDrag(PointerEventData eventData)
    {
        if (_unitSelecting.unit == null)
            return;
        // The floating copy follows the mouse, and its z is then forced to 0.
        dragbleUnitRect.localPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        dragbleUnitRect.anchoredPosition3D = new Vector3(dragbleUnitRect.anchoredPosition3D.x, dragbleUnitRect.anchoredPosition3D.y,0);
    }
    public void OnEndDrag(PointerEventData eventData)
    {
        if (_unitSelecting.unit == null)
            return;
        itemBeingDragged = null;
        if (!Dropper.dropped)
        {
            this.transform.position = startPostition;
        }
        GetComponent<CanvasGroup>().blocksRaycasts = true;
        dragbleUnit.GetComponent<CanvasGroup>().blocksRaycasts = true;
        dragbleUnit.SetActive(false);
        if (Dropper.dropped)
            _unitSelecting.Draw();
        else
            _icon.sprite = _currentSprite;
    }
}
