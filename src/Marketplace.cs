/*
 * Lists every weapon from every case as a buyable row, cheapest first, priced in money or in
 * coins. OpenMarketplace hides the inventory, sorts on a background thread and hands creation of
 * the MarketWeapon rows to the main thread through UnityToolbag's Dispatcher. LateUpdate shows the
 * loading text while that thread is alive. Buy charges the wallet chosen by ChangeWallet, and
 * CloseMarketplace stops any load, destroys the rows and reopens the inventory.
 */
using UnityToolbag;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;

public class Marketplace : MonoBehaviour
{
    public GameObject window;
    public GameObject content;
    public GameObject prefab;
    public GameObject loadingText;
    public Text money;
    public Text coins;

    /// <summary>
    /// Null until the loader finishes, and null again after closing.
    /// </summary>
    private MarketWeapon[] previews;
    /// <summary>
    /// Set while a load may be running. LateUpdate clears it once the thread ends.
    /// </summary>
    private Thread openMarketplaceThread;
    
    /// <summary>
    /// True prices items in money, false prices them in coins.
    /// </summary>
    [HideInInspector] public bool moneyBuy = true;
    
    public void OpenMarketplace()
    {
        Game_Data.gm.inventory.window.SetActive(false);
        window.SetActive(true);
        Game_Data.gm.currentActiveWindow = window;

        openMarketplaceThread = new Thread(() =>
        {
            List<Weapon_CaseInfo> weaponsList = new List<Weapon_CaseInfo>();
            List<double> costs = new List<double>();
            // Adds each case/weapon pair and its cost in the same order, so the two lists line up.
            for (int i = 0; i < Game_Data.gm.cases.Count; i++)
            for (int b = 0; b < Game_Data.gm.cases[i].weapons.Length; b++)
            {
                weaponsList.Add(new Weapon_CaseInfo{caseID = i, weaponID = b});
                costs.Add(Game_Data.gm.cases[i].weapons[b].cost);
            }
            
            List<Weapon_CaseInfo> sortedWeapons = new List<Weapon_CaseInfo>();
            
            // Only the costs are sorted. For each cost, the first remaining weapon with that exact
            // cost is taken and removed, so weapons come out in rising price, equal prices keep
            // case-then-weapon order, and none is taken twice.
            costs.Sort();

            foreach (var cost in costs)
                for (int i = 0; i < weaponsList.Count; i++)
                    if (cost == Game_Data.gm.cases[weaponsList[i].caseID].weapons[weaponsList[i].weaponID].cost)
                    {
                        sortedWeapons.Add(weaponsList[i]);
                        weaponsList.RemoveAt(i);
                        break;
                    }

            // Rows are Unity objects, so they are built on the main thread, not on this worker.
            UnityToolbag.Dispatcher.Invoke(() =>
            {
                previews = new MarketWeapon[sortedWeapons.Count];
                for (int i = 0; i < previews.Length; i++)
                {
                    previews[i] = Instantiate(prefab, content.transform, false).GetComponent<MarketWeapon>();
                    var info = Game_Data.gm.cases[sortedWeapons[i].caseID]
                        .weapons[sortedWeapons[i].weaponID];
                    previews[i].weaponImg.sprite = info.sprite;
                    previews[i].weaponName.text = info.name;
                    previews[i].weaponCost.text = $"BUY ITEM: {info.cost:C2}";
                    previews[i].weaponCoinCost.text = $"BUY ITEM: {info.cost * 100}";
                    previews[i].weaponInfo = sortedWeapons[i];

                    previews[i].buyBttn.image.color =
                        Game_Data.gm.getColor(info.rarity);
                }
                // A reopened marketplace shows the prices of the wallet still in use.
                costUpdate();
            });

        });
        
        // Balances show at once, before the listings finish loading.
        money.text = $"{Game_Data.data.money:C2}";
        coins.text = Game_Data.data.coins.ToString();
        Game_Data.gm.menu.bombParticleSystem.SetActive(true);
        openMarketplaceThread.Start();
    }

    public void Buy(Weapon_CaseInfo weapon)
    {
        var wCaseInfo = Game_Data.gm.cases[weapon.caseID].weapons[weapon.weaponID];
        // The coin price is the money price times 100, rounded to a whole number, so $2.35 costs
        // 235 coins.
        var cost = moneyBuy ? wCaseInfo.cost : System.Math.Round(wCaseInfo.cost * 100);
        // Money is rounded to cents before the comparison, so a balance a tiny fraction below an
        // equal price still covers it.
        var balance = moneyBuy ? System.Math.Round(Game_Data.data.money, 2) : Game_Data.data.coins;
        
        if (cost <= balance)
        {
            Game_Data.AddWeapon(weapon);
            Game_Data.gm.audioSource.PlayOneShot(Game_Data.gm.aud.sellSound);
            if (moneyBuy) Game_Data.data.money -= cost;
            else Game_Data.data.coins -= (int) cost;
            Game_Data.gm.LoadProfileInfo(false);
            money.text = $"{Game_Data.data.money:C2}";
            coins.text = Game_Data.data.coins.ToString();
        }
        else Game_Data.gm.OpenAlertWindow("ERROR", "NOT ENOUGH MONEY!", false);
    }

    private void costUpdate()
    {
        foreach (var marketWeapon in previews)
        {
            marketWeapon.weaponCoinCost.gameObject.SetActive(!moneyBuy);        
            marketWeapon.weaponCost.gameObject.SetActive(moneyBuy);
        }
    }

    private void LateUpdate()
    {
        // Polls the loader every frame. The loading text shows while it runs, then the handle is
        // dropped so polling stops.
        if (openMarketplaceThread != null)
        {
            loadingText.SetActive(openMarketplaceThread.IsAlive);
            if (!openMarketplaceThread.IsAlive) openMarketplaceThread = null;
        }
    }

    public void CloseMarketplace()
    {
        if (openMarketplaceThread != null)
        {
            // Aborting first covers a close during loading, when previews is still null.
            openMarketplaceThread.Abort();
            openMarketplaceThread = null;
        }
        if (previews != null)
            foreach (var marketWeapon in previews) Destroy(marketWeapon.gameObject);
        previews = null;
        // Reopening through Inventory.Open rebuilds the inventory list, so bought weapons appear
        // in it.
        Game_Data.gm.inventory.Open();
        Game_Data.gm.menu.bombParticleSystem.SetActive(false);
    }

    public void ChangeWallet(bool itsMoney)
    {
        // Choosing the wallet already in use changes nothing.
        if (moneyBuy == itsMoney) return;
        moneyBuy = itsMoney;
        // While loading there are no previews yet; the loader applies the wallet when it ends.
        if (previews != null) costUpdate();
    }
}
