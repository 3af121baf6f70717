/*
 * A marketplace listing row that holds its widgets and a case/weapon pair, which its button passes
 * to Marketplace.Buy.
 */
using UnityEngine;
using UnityEngine.UI;

public class MarketWeapon : MonoBehaviour
{
    public Text weaponName;        
    public Text weaponCost;
    public Text weaponCoinCost;
    public Button buyBttn;
    public Image weaponImg;

    [HideInInspector] public Weapon_CaseInfo weaponInfo;

    public void BuyWeapon()
    {
        Game_Data.gm.marketplace.Buy(weaponInfo);
    }
}
