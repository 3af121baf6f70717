/*
 * Shows the saved weapons as a grid of previews and tracks which one is selected. Open makes this
 * the active window and rebuilds one preview per weapon. SelectWeapon keeps only the current
 * preview's extra panel open. Close destroys the previews and returns to the menu panel.
 */
using UnityEngine;
using UnityEngine.UI;

public class Inventory : MonoBehaviour
{
    public GameObject window;
    public GameObject content;
    public GameObject weaponPreviewPrefab;
    public Text weaponsCounterText;

    [HideInInspector] public WPreview[] weaponPreviews;
    [HideInInspector] public int selectedIndex;
    
    public void Open()
    {
        Game_Data.gm.currentActiveWindow.SetActive(false);
        window.SetActive(true);
        Game_Data.gm.currentActiveWindow = window;

        // Open can run again without Close, for example when the marketplace closes and reopens
        // this window, so any earlier previews are destroyed first.
        if (weaponPreviews != null)
        {
            foreach (var objs in weaponPreviews) Destroy(objs.gameObject);
        }

        weaponPreviews = new WPreview[Game_Data.data.weapons.Count];

        for (int i = 0; i < weaponPreviews.Length; i++)
        {
            weaponPreviews[i] = Instantiate(weaponPreviewPrefab, content.transform, false).GetComponent<WPreview>();
            // Each preview carries its weapon's case info, its sprite and its save key, so later
            // actions can find the saved weapon it stands for.
            weaponPreviews[i].weaponInfo.caseInfo = Game_Data.GetWeaponByIndex(i);
            weaponPreviews[i].image.sprite = Game_Data.gm.cases[weaponPreviews[i].weaponInfo.caseInfo.caseID]
                .weapons[weaponPreviews[i].weaponInfo.caseInfo.weaponID].sprite;
            weaponPreviews[i].weaponIndex = Game_Data.data.weaponsKeys[i];
            weaponPreviews[i].index = i;
        }

        selectedIndex = 0;
        weaponsCounterText.text = weaponPreviews.Length + " WEAPONS";
        Game_Data.gm.menu.bombParticleSystem.SetActive(false);
    }

    public void SelectWeapon(int index)
    {
        // This hides the previous selection's panel. Reselecting the same index leaves that panel
        // open.
        if (selectedIndex != index) weaponPreviews[selectedIndex].moreFuncPan.SetActive(false);
        selectedIndex = index;
    }
    
    public void Close()
    {
        Game_Data.gm.menu.panel.SetActive(true);
        window.SetActive(false);
        Game_Data.gm.currentActiveWindow = Game_Data.gm.menu.panel;

        // Open must run before this, because weaponPreviews is null after Close.
        foreach (var objs in weaponPreviews) Destroy(objs.gameObject);
        weaponPreviews = null;
        Game_Data.gm.menu.bombParticleSystem.SetActive(true);
    }
}
