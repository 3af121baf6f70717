/*
 * An item card for one weapon, used by the inventory, jackpot, roulette deposit and coinflip
 * screens. The screen that creates it fills the hidden fields: weaponInfo.caseInfo locates the
 * weapon's definition in gm.cases, and weaponIndex holds its stored key. The select methods only
 * pass this card to the matching manager, which owns the selection state.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WPreview : MonoBehaviour
{
    [HideInInspector] public int playerBetID;
    [HideInInspector] public int weaponIndex;
    [HideInInspector] public int index;
    [HideInInspector] public CaseWeapons weaponInfo;

    [Header("Inventory Weapon Function")]
    public GameObject moreFuncPan;
    public Button contractBttn;

    [Header("Jackpot")]
    public GameObject selectedForJackpot;
    public GameObject explosionObj;

    [Header("Required Objects")]
    public Image image;

    public void destroyObj()
    {
        Destroy(gameObject);
    }

    #region Inventory Function

    public void openFuncPan()
    {
        moreFuncPan.SetActive(true);
        WeaponRarity rarity = Game_Data.gm.cases[weaponInfo.caseInfo.caseID].weapons[weaponInfo.caseInfo.weaponID].rarity;
        // Rarity is compared by enum order, so the contract button is enabled only for rarities
        // ranked below Immortal.
        contractBttn.interactable = rarity < WeaponRarity.Immortal;
        Game_Data.gm.inventory.SelectWeapon(index);
    }

    public void SellBttn()
    {
        var weapon = Game_Data.gm.cases[weaponInfo.caseInfo.caseID].weapons[weaponInfo.caseInfo.weaponID];
        var costStr = string.Format("{0:C2}", (weapon.cost / 100) * Game_Data.gm.CostPercentageToSell);
        var alertText = string.Format("Are you sure you want to sell <color={2}>{0}</color> for <color={3}>{1}</color>?", weapon.name, costStr, Game_Data.gm.getColorHEX(weapon.rarity), "#2ecc71");
        // No sale happens here; it only opens a confirmation alert showing the name, price and
        // rarity color.
        Game_Data.gm.OpenAlertWindow("SELLING", alertText, true);
    }

    public void ContractBttn()
    {
        Game_Data.gm.contractManager.OpenContract();
    }
    public void CancelBttn()
    {
        moreFuncPan.SetActive(false);
    }

    public void selectWeaponForJackpot()
    {
        Game_Data.gm.jackpotManager.SelectWeaponForJackpot(this);
    }

    public void selectWeaponToDeposit()
    {
        Game_Data.gm.rouletteManager.SelectWeaponToDeposit(this);
    }

    public void selectWeaponToCoinflip()
    {
        Game_Data.gm.cfManager.SelectWeapon(this);
    }
    #endregion
}
