/*
 * A draggable weapon card for the contract screen. DragBegin lifts it onto the contract window,
 * and Update keeps it under the mouse until DragEnd. DragEnd hands the card to contractManager if
 * it lies inside the contract panel, otherwise it returns the card to the content list.
 * showCollectionInfo is ignored while dragging.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using DG.Tweening;

public class WPreviewContract : MonoBehaviour
{
    [HideInInspector] public int contractSpawnID;
    [HideInInspector] public int contractGridID;
    [HideInInspector] public int weaponIndex;
    [HideInInspector] public CaseWeapons weaponInfo;

    [Header("Required Objects")]
    public Image image;

    [HideInInspector] public bool holdMousePos;

    void Update()
    {
        if (!holdMousePos) return;

        // A z of 1 puts the card one unit in front of the main camera.
        transform.position = Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 1));
    }

    public void DragBegin()
    {

        transform.SetParent(Game_Data.gm.contractManager.window.transform);

        RectTransform RT = GetComponent<RectTransform>();
        // Center anchors make anchoredPosition relative to the parent's center, which the fit
        // check in DragEnd depends on.
        RT.anchorMax = new Vector2(.5f, .5f);
        RT.anchorMin = new Vector2(.5f, .5f);
        holdMousePos = true;
    }
    public void DragEnd()
    {
        transform.SetParent(Game_Data.gm.contractManager.weaponsPreviewsPan.transform);

        RectTransform RT = GetComponent<RectTransform>();

        // newWidth and newHeight are the spans needed to hold the item.
        // Example: x 50, width 100 gives 200, which fits if the panel is at least 200 wide.
        float newWidth = Mathf.Abs(RT.anchoredPosition.x) * 2 + RT.sizeDelta.x;
        float newHeight = Mathf.Abs(RT.anchoredPosition.y) * 2 + RT.sizeDelta.y;
        // Both spans must fit within the panel's sizeDelta; otherwise the card goes back to the
        // content list.
        if (newWidth <= Game_Data.gm.contractManager.weaponsPreviewsPan.GetComponent<RectTransform>().sizeDelta.x && newHeight <= Game_Data.gm.contractManager.weaponsPreviewsPan.GetComponent<RectTransform>().sizeDelta.y)
        {
            Game_Data.gm.contractManager.AddWeaponToContract(this);
        }
        else
        {
            transform.SetParent(Game_Data.gm.contractManager.content.transform);
        }
        holdMousePos = false;

    }

    public void RemoveFromContract()
    {
        Game_Data.gm.contractManager.RemoveWeaponFromContract(this);
    }

    public void showCollectionInfo()
    {
        if (holdMousePos) return;

        Game_Data.gm.contractManager.ShowCollectionInfo(this);
    }
}
