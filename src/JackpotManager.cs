/*
 * Runs a timed jackpot round in which the player and randomly chosen bots stake weapons, and a
 * weighted roulette picks one bettor as the winner. OpenJackpotWindow starts the first round
 * through JackpotTimer, which starts Bot coroutines and counts down. Each bet, from
 * PlaceJackpotBet or Bot, adds a contiguous token range and is merged into a per-name
 * JackpotPlayers entry, and CalculateJackpotChances then refreshes every panel. When the count
 * ends with two or more bettors, JackpotRoulette either animates a strip of previews drawn by
 * JackpotRouletteCalc or settles the round at once if no jackpot view is visible. AllBetsToPlayer
 * and clearJackpotRoulette settle the round and call StartNewJackpotGame.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

/// <summary>
/// Holds one entry per distinct bettor name. Repeat bets by the same name add their weapons and
/// cost to it, and chance is that total's percentage share of the pot.
/// </summary>
[Serializable]
public class JackpotPlayers
{
    public Sprite profileImg;
    public string profileName;
    public float chance;
    public double costOfWeapons;

    public List<WPreview> weapons = new List<WPreview>();
}

/// <summary>
/// One bet's inclusive range of roulette tokens.
/// </summary>
public class JackpotTokens
{
    public string playerName;
    public int startToken;
    public int endToken;
}

public class JackpotManager : MonoBehaviour
{
    public GameObject window;
    public GameObject content;
    public GameObject scrollingRoulette;
    public GameObject centerLine;
    public GameObject betPanPrefab;
    
    public Button backBttn;
    public Button makeABetBttn;
    
    public Text timeText;
    public Text statsText; 

    public Animation betsListAnim;
    
    [Header("Jackpot Settings")]
    public int timeToBet;
    [Tooltip("Maximum bots on the game (No more, than the bots count).")]
    public int betsPerGame;

    [Header("Inventory")] 
    public GameObject inventoryWindow;
    public GameObject inventoryContent;
    public GameObject inventoryPrefab;
    
    public Button placeBttn;
    public Text weaponsCount;
    
    /// <summary>
    /// Seconds left in the countdown. JackpotTime writes it so the timer text follows, and waiting
    /// bots read it.
    /// </summary>
    private int time;
    /// <summary>
    /// Set from the first timer start until offlineJackpotRoulette ends a round. While it is set,
    /// OpenJackpotWindow only shows the window.
    /// </summary>
    private bool gameStarted;

    /// <summary>
    /// The sum of all stakes in the round, used as the denominator of every chance.
    /// </summary>
    private double totalCostOfWeapons;
    /// <summary>
    /// The strip speed starts at the negated default speed, so the strip moves left, and JRVelDelta
    /// takes it toward zero each second.
    /// </summary>
    private float currentJackpotRouletteVelocity;
    private float JRVelDelta;
    [HideInInspector] private Vector2 defaultJackpotRoulettePos;
    
    /// <summary>
    /// These are cumulative thresholds for a bot's rarity roll from 0 to 100. A roll of 90 passes
    /// 55 and 85 and first fits under 96, which gives rarity 2. The bands are 55, 30, 11, 3.5 and
    /// 0.5 percent.
    /// </summary>
    private readonly float[] botWeaponBetChances = {55f, 85f, 96f, 99.5f, 100f };
    private WPreview[] inventoryObjs;
    private WPreview[] roulettePreviews;
    private GameManager gm;
    
    /// <summary>
    /// Holds the inventory previews the player has marked for the next bet, at most ten.
    /// </summary>
    private List<WPreview> currentPlayerBet;
    private List<BetPreview> betsPreviews;
    private List<JackpotPlayers> playersBets;
    /// <summary>
    /// Token ranges in bet order. The last range's end is the pot's highest token.
    /// </summary>
    private List<JackpotTokens> playersTokens;

    // Load menu
    public void OpenJackpotWindow()
    {
        gm = Game_Data.gm;
        var delay = -1;
        gm.menu.gamesMenuWindow.SetActive(false);
        window.SetActive(true);
        gm.currentActiveWindow = window;

        // A round already running keeps its state. Only the first opening, or one after an offline
        // finish, resets the lists and starts a timer.
        if (gameStarted) return;
        
        currentPlayerBet = new List<WPreview>();
        betsPreviews = new List<BetPreview>();
        playersBets = new List<JackpotPlayers>();
        playersTokens = new List<JackpotTokens>();
        totalCostOfWeapons = 0;
        // The integer form of Random.Range excludes its upper bound, so the first round lasts 5 to
        // 29 seconds when timeToBet is 30.
        delay = Random.Range(5, timeToBet);
        StartCoroutine(JackpotTimer(delay:delay));
        
        gm.menu.bombParticleSystem.SetActive(false);
    }

    public void CloseJackpotWindow()
    {
        gm.menu.gamesMenuWindow.SetActive(true);
        window.SetActive(false);
        gm.currentActiveWindow = gm.menu.gamesMenuWindow;
        gm.menu.bombParticleSystem.SetActive(true);
    }

    /// <summary>
    /// Unlike JackpotInventoryBackBttn, this keeps currentPlayerBet. Both PlaceJackpotBet and the
    /// roulette start clear it themselves before calling here.
    /// </summary>
    public void CloseJackpotInventory()
    {
        window.SetActive(true);
        inventoryWindow.SetActive(false);
        gm.currentActiveWindow = window;
        foreach (var objs in inventoryObjs) Destroy(objs.gameObject);
        inventoryObjs = null;
    }
    
    public void JackpotInventoryBackBttn()
    {
        window.SetActive(true);
        inventoryWindow.SetActive(false);
        gm.currentActiveWindow = window;
        foreach (var objs in inventoryObjs) Destroy(objs.gameObject);
        inventoryObjs = null;
        currentPlayerBet.Clear();
    }

    // Customize bet
    public void OpenJackpotInventory()
    {
        window.SetActive(false);
        inventoryWindow.SetActive(true);
        gm.currentActiveWindow = inventoryWindow;

        // Builds one selectable preview per saved weapon. Each carries its save key, so a placed
        // bet can remove exactly that weapon.
        inventoryObjs = new WPreview[Game_Data.data.weapons.Count];

        for (int i = 0; i < inventoryObjs.Length; i++)
        {
            inventoryObjs[i] = Instantiate(inventoryPrefab, inventoryContent.transform, false)
                .GetComponent<WPreview>();
            inventoryObjs[i].weaponInfo.caseInfo = Game_Data.GetWeaponByIndex(i);
            inventoryObjs[i].image.sprite = gm.cases[inventoryObjs[i].weaponInfo.caseInfo.caseID]
                .weapons[inventoryObjs[i].weaponInfo.caseInfo.weaponID].sprite;
            inventoryObjs[i].weaponIndex = Game_Data.data.weaponsKeys[i];
        }

        weaponsCount.text = "SELECTED 0 WEAPONS WORTH $0.00";
        // Placing stays off until SelectWeaponForJackpot records at least one weapon.
        placeBttn.interactable = false;
    }
    
    public void PlaceJackpotBet()
    {
        // Each bet gets its own panel, and only the first currentPlayerBet.Count item slots are
        // switched on. This relies on the ten-item cap in SelectWeaponForJackpot.
        betsPreviews.Add(Instantiate(betPanPrefab, content.transform, false).GetComponent<BetPreview>());
        var betPreviewID = betsPreviews.Count - 1;
        var betPlaceItems = betsPreviews[betPreviewID].items;

        for (int i = 0; i < currentPlayerBet.Count; i++)
        {
            betPlaceItems[i].gameObject.SetActive(true);
            betPlaceItems[i].image.sprite = currentPlayerBet[i].image.sprite;
            betPlaceItems[i].weaponInfo.caseInfo = currentPlayerBet[i].weaponInfo.caseInfo;

            // Staked weapons leave the saved inventory at once. Only a win adds weapons back, in
            // AllBetsToPlayer.
            Game_Data.RemoveWeaponByKey(currentPlayerBet[i].weaponIndex);
        }
        
        var weaponsCost = gm.costOfWeapons(null, currentPlayerBet.ToArray());
        
        JackpotTokens token = new JackpotTokens();
        token.playerName = Game_Data.data.playerName;
        // Token ranges follow each other without gaps, each bet starting one past the previous
        // end. Example: first bet worth $2.50 gets tokens 0 to 25, the next starts at 26.
        token.startToken = playersTokens.Count > 0 ? playersTokens[playersTokens.Count - 1].endToken + 1 : 0;
        // Ten tokens a dollar, truncated after scaling, so a bet under $0.10 gets one token.
        token.endToken = token.startToken + (int)(weaponsCost * 10);
        playersTokens.Add(token);
        
        betsPreviews[betPreviewID].betText.text =
            $"<color=#3498db>{Game_Data.data.playerName.ToUpper()}</color> CONTRIBUTED {currentPlayerBet.Count} ITEMS WORTH <color=#1abc9cff>{weaponsCost:C2}</color>";

        // A repeat bet by the player merges into the existing entry, so the player keeps a single
        // entry and a single chance.
        if (PlayerPlacedBet(Game_Data.data.playerName))
            playersBets[PlayerIDBetByNickname(Game_Data.data.playerName)].weapons.AddRange(currentPlayerBet);
        else
            playersBets.Add(new JackpotPlayers
            {
                weapons = new List<WPreview>(currentPlayerBet),
                profileName = Game_Data.data.playerName,
                profileImg = gm.avatarsWindow.avatars[Game_Data.data.avatarID]
            });
        
        var playerBetID = PlayerIDBetByNickname(Game_Data.data.playerName);

        betsPreviews[betPreviewID].profileImg.sprite = playersBets[playerBetID].profileImg;
        betsPreviews[betPreviewID].playerName = Game_Data.data.playerName;
        
        // Once the player has bet, leaving stays blocked: a reload keeps the button off, and
        // StartNewJackpotGame turns it back on.
        backBttn.interactable = false;
        gm.audioSource.PlayOneShot(gm.aud.jackpotDropSound);
        
        playersBets[playerBetID].costOfWeapons += weaponsCost;
        totalCostOfWeapons += weaponsCost;
        
        currentPlayerBet.Clear();
        // Every chance changes because the total changed, so all of them are recomputed.
        CalculateJackpotChances();
        CloseJackpotInventory();
    }

    public void SelectWeaponForJackpot(WPreview weapon)
    {
        // Toggles the weapon in the pending bet. A marked weapon is unmarked, and an unmarked one
        // is added unless ten are already chosen.
        if (currentPlayerBet.Contains(weapon)) currentPlayerBet.Remove(weapon);
        else
        {
            if (currentPlayerBet.Count >= 10)
            {
                gm.OpenAlertWindow("JACKPOT", "The maximum number of items per bid reached!", false);
                return;
            }
            
            currentPlayerBet.Add(weapon);
        }

        // The highlight follows the selection after the cap check, so a refused item stays
        // unmarked.
        weapon.selectedForJackpot.SetActive(currentPlayerBet.Contains(weapon));

        placeBttn.interactable = currentPlayerBet.Count > 0;
        // The label is recomputed from the whole selection on each toggle, not adjusted by the
        // toggled item.
        weaponsCount.text = $"SELECTED {currentPlayerBet.Count} WEAPONS WORTH {gm.costOfWeapons(null, currentPlayerBet.ToArray()):C2}";
    }

    // Bots
    private IEnumerator Bot(Bots data)
    {
        // The integer form of Random.Range excludes its upper bound, so each started bot places
        // zero or one bet.
        var countOfBets = Random.Range(0, 2);
        
        for (int i = 0; i < countOfBets; i++)
        {
            var betTime = Random.Range(2, timeToBet);
            // The bot waits until the countdown drops below its chosen second: with betTime 12 it
            // bets when time reaches 11. It bets at once if the count is already below that
            // second, and since betTime is at least 2, it always bets before the count hits zero.
            yield return new WaitWhile(() => betTime <= time);

            betsPreviews.Add(Instantiate(betPanPrefab, content.transform, false).GetComponent<BetPreview>());
            var betPreviewID = betsPreviews.Count - 1;
            // Works on a copy of the panel's slots and trims it to the filled ones, so the bot's
            // entry stores only real stakes.
            var items = new List<WPreview>(betsPreviews[betPreviewID].items);
            var botWeaponsInfo = GetBotWeapons();

            for (int a = 0; a < botWeaponsInfo.Length; a++)
            {
                items[a].gameObject.SetActive(true);
                items[a].weaponInfo.caseInfo = botWeaponsInfo[a];
                
                items[a].image.sprite =
                    gm.cases[botWeaponsInfo[a].caseID].weapons[botWeaponsInfo[a].weaponID]
                        .sprite;
            }
            
            items.RemoveRange(botWeaponsInfo.Length, (items.Count - botWeaponsInfo.Length));

            var weaponsCost = gm.costOfWeapons(botWeaponsInfo, null);

            JackpotTokens token = new JackpotTokens();
            token.playerName = data.botName;
            token.startToken = playersTokens.Count > 0 ? playersTokens[playersTokens.Count - 1].endToken + 1 : 0;
            token.endToken = token.startToken + (int)(weaponsCost * 10);
            playersTokens.Add(token);
            
            betsPreviews[betPreviewID].betText.text =
                $"<color=#eb4b4bff>{data.botName.ToUpper()}</color> CONTRIBUTED {botWeaponsInfo.Length} ITEMS WORTH <color=#1abc9cff>{weaponsCost:C2}</color>";

            if (PlayerPlacedBet(data.botName))
                playersBets[PlayerIDBetByNickname(data.botName)].weapons.AddRange(items);
            else
                playersBets.Add(new JackpotPlayers
                {
                    weapons = new List<WPreview>(items),
                    profileName = data.botName,
                    profileImg = data.botImg
                });
            
            // Bots can bet while the window is hidden, so the drop sound plays only while the
            // window is on screen.
            if (window.activeSelf && gameStarted) gm.audioSource.PlayOneShot(gm.aud.jackpotDropSound);
            
            betsPreviews[betPreviewID].profileImg.sprite = data.botImg;
            betsPreviews[betPreviewID].playerName = data.botName;
            
            playersBets[PlayerIDBetByNickname(data.botName)].costOfWeapons += weaponsCost;
            totalCostOfWeapons += weaponsCost;

            CalculateJackpotChances();
        }
    }

    /// <summary>
    /// Each chance is the bettor's percentage share of the pot: $30 of $120 gives 25.00%. Each
    /// panel then shows its owner's combined chance, found by name.
    /// </summary>
    private void CalculateJackpotChances()
    {
        for (int a = 0; a < playersBets.Count; a++)
        for (int i = 0; i < playersBets.Count; i++)
            playersBets[i].chance = (float)(playersBets[i].costOfWeapons / totalCostOfWeapons * 100);

        for (int i = 0; i < betsPreviews.Count; i++)
            betsPreviews[i].chanceText.text =
                $"CHANCE: {playersBets[PlayerIDBetByNickname(betsPreviews[i].playerName)].chance:0.00}%";
    }

    // Generates bot weapons
    private Weapon_CaseInfo[] GetBotWeapons()
    {
        // Makes 1 to 9 draws. A draw that finds no weapon of the rolled rarity is skipped, so the
        // result can hold fewer weapons than there were draws.
        int weaponsToPlace = Random.Range(1, 10);
        List<Weapon_CaseInfo> weapons = new List<Weapon_CaseInfo> ();

        for (int i = 0; i < weaponsToPlace; i++)
        {
            var weapon = TakeRandomWeapon();
            if (weapon is not null) weapons.Add(weapon);
        }

        return weapons.ToArray();
    }
    
    private Weapon_CaseInfo TakeRandomWeapon(int rarity = -1)
    {
        Weapon_CaseInfo weapon = new Weapon_CaseInfo();
        // The case is picked first, uniformly, and the rarity roll then applies inside that case.
        weapon.caseID = Random.Range(0, gm.cases.Count);

        int rarityID = 0;
        
        if (rarity == -1)
        {
            var chance = Random.Range(0f, 100f);
            for (int i = 0; i < botWeaponBetChances.Length; i++)
            {
                if (chance <= botWeaponBetChances[i])
                {
                    rarityID = i;
                    break;
                }
            }
        }
        else rarityID = rarity;

        // Returns null instead of re-rolling when the chosen case has no weapon of that rarity.
        var weaponIDs = gm.TakeWeaponsByRarity(gm.cases[weapon.caseID].weapons, rarityID);
        if (weaponIDs.Length > 0) weapon.weaponID = weaponIDs[Random.Range(0, weaponIDs.Length)];
        else return null;

        return weapon;
    }
    
    // Jackpot roulette Main
    private IEnumerator JackpotTimer(int delay = -1, bool botsLoad = true)
    {
        // 1) Generate time for bets.

        JackpotTime = timeToBet;

        // 2) Enables bots.
        
        if (botsLoad)EnableBots(false);
        
        // Bots start before a delay shortens the count, so a bot whose second is above the delay
        // bets on its first check.
        if (delay != -1) JackpotTime = delay;

        // The round counts as started at once, so reopening the window starts no second timer.
        if (!gameStarted) gameStarted = true;
        // Counts down one second per step, and JackpotTime refreshes the timer text each time.
        while (time > 0)
        {
            yield return new WaitForSeconds(1f);
            
            JackpotTime--;
        }

        // 3) Checks the quantity of bets. If less than 2 - reloading jackpot, else - starts roulette.

        if (playersBets.Count < 2)
        {
            backBttn.interactable = false;
            makeABetBttn.interactable = false;
            timeText.text = "RELOADING...";
            yield return new WaitForSeconds(2f);
            // Bets already placed carry over because no list is reset here. The new timer runs up
            // to its first wait before EnableBots, so time is already reset when the new bots
            // compare their seconds with it. Against a zero count they would bet at once.
            StartCoroutine(JackpotTimer(botsLoad:false));
            EnableBots(true);
            // The button stays off if the player's stake is already in the carried-over pot.
            backBttn.interactable = !PlayerPlacedBet(Game_Data.data.playerName);
            makeABetBttn.interactable = true;
        }
        else
        {
            timeText.text = "ROLLING...";
            // Deceleration is random for each round, so the stopping point varies: the strip stops
            // after defaultRouletteSpeed divided by JRVelDelta seconds.
            JRVelDelta = Random.Range(gm.rouletteVelocityDeltaMin, gm.rouletteVelocityDeltaMax);
            currentJackpotRouletteVelocity = -gm.defaultRouletteSpeed;
            // 4) Enables jackpot roulette.
            StartCoroutine(JackpotRoulette());
        }
    }

    private void EnableBots(bool reloading)
    {
        // Starts betsPerGame Bot coroutines with distinct bots, removing each picked index from
        // the pool. For that reason betsPerGame must not exceed gm.bots.Count. On a reload, a pick
        // whose name matches the first entry in playersBets is skipped but still counts toward
        // betsPerGame.
        var botIndexes = new List<int>(new int[gm.bots.Count]);
        
        for (int i = 0; i < botIndexes.Count; i++) botIndexes[i] = i;
        
        for (int i = 0; i < betsPerGame; i++)
        {
            var botIndex = botIndexes[Random.Range(0, botIndexes.Count)];

            if (reloading && 
                playersBets.Count > 0 &&
                gm.bots[botIndex].botName == playersBets[0].profileName)
            {
                botIndexes.Remove(botIndex);
                continue;
            }
            
            StartCoroutine(Bot(gm.bots[botIndex]));
            botIndexes.Remove(botIndex);
        }
    }

    // Jackpot roulette timer and procentage.
    private IEnumerator JackpotRoulette()
    {
        // With neither jackpot view visible, the round is settled without animation.
        if (!window.activeSelf && !inventoryWindow.activeSelf) offlineJackpotRoulette();
        else
        {
            defaultJackpotRoulettePos = scrollingRoulette.transform.localPosition;
            placeBttn.interactable = false;
            backBttn.interactable = false;
            roulettePreviews = new WPreview[gm.caseRouletteWeaponsCount];
            
            GeneratePlayersInRoulette();

            // Tracks the last collider under the line, so the tick sound plays once for each
            // preview that passes.
            var lastPlayerID = -1;

            makeABetBttn.interactable = false;
            
            gm.audioSource.PlayOneShot(gm.aud.rouletteStartSound);
            
            // A pending selection is dropped and the inventory closed, so no bet can be placed
            // while the strip rolls.
            if (inventoryWindow.activeSelf)
            {
                currentPlayerBet.Clear();
                CloseJackpotInventory();
            }
            
            while (true)
            {
                // The speed eases linearly toward zero. MoveTowards lands exactly on 0, which the
                // equality check below relies on.
                currentJackpotRouletteVelocity = Mathf.MoveTowards(currentJackpotRouletteVelocity, 0f, JRVelDelta * Time.deltaTime);
                scrollingRoulette.transform.Translate(new Vector2(currentJackpotRouletteVelocity, 0f) * Time.deltaTime);
                    
                var hit = Physics2D.Raycast(centerLine.transform.localPosition, Vector2.up);
                if (hit.collider != null && hit.collider.GetInstanceID() != lastPlayerID)
                {
                    gm.audioSource.PlayOneShot(gm.aud.rouletteSound, 0.7f);
                    lastPlayerID = hit.collider.GetInstanceID();
                }

                if (currentJackpotRouletteVelocity == 0)
                {
                    yield return new WaitForSeconds(1f);
                    break;
                }
                yield return new WaitForFixedUpdate();
            }
            AllBetsToPlayer();
        }
    }

    private void offlineJackpotRoulette()
    {
        var table = new List<int>();

        for (int i = 0; i < gm.caseRouletteWeaponsCount; i++) table.Add(JackpotRouletteCalc());

        // Picking a random entry from a table of independent weighted draws gives the same odds as
        // one draw.
        var winnerID = table[Random.Range(0, table.Count)];

        var profit = totalCostOfWeapons - playersBets[winnerID].costOfWeapons;
        
        var betWinner = playersBets[winnerID];
        statsText.text = $"LAST WINNER: {betWinner.profileName.ToUpper()} - BET {betWinner.costOfWeapons:C2} ({betWinner.chance:0.00}%)\nPROFIT - {profit:C2}";

        foreach (var objs in betsPreviews) Destroy(objs.gameObject);
        betsPreviews = null;
        
        // Clearing the flag lets the next OpenJackpotWindow rebuild the lists and start a fresh
        // timer.
        gameStarted = false;
    }
    
    private IEnumerator clearJackpotRoulette()
    {
        gm.audioSource.PlayOneShot(gm.aud.jackpotCleanSound);
        
        yield return new WaitForSeconds(1.5f);

        var previews = new List<WPreview>(roulettePreviews);
        // After the reverse, the last-created half of the strip is revealed one at a time through
        // its Animator, 0.06 s apart, and the rest is destroyed at once. With 40 previews, 20
        // animate over 1.2 s.
        previews.Reverse();
        
        for (int i = 0; i < previews.Count; i++)
        {
            if (i >= gm.caseRouletteWeaponsCount / 2)
            {
                Destroy(previews[i].gameObject);
                continue;
            }
            yield return new WaitForSeconds(0.06f);
            previews[i].gameObject.GetComponent<Animator>().enabled = true;
        }

        roulettePreviews = null;
        
        betsListAnim.Play("hideJackpotBets");
        // Bet panels are destroyed only after the hide animation ends. The list is then shown
        // again, empty.
        yield return new WaitWhile(() => betsListAnim.isPlaying);

        foreach (var objs in betsPreviews) Destroy(objs.gameObject);
        betsPreviews = null;

        betsListAnim.Play("showJackpotBets");
        
        StartNewJackpotGame();
        // The strip goes back to where JackpotRoulette recorded it before moving.
        scrollingRoulette.transform.localPosition = defaultJackpotRoulettePos;
    }

    /// <summary>
    /// Unlike the first round, this uses the full timeToBet and leaves gameStarted set, so
    /// reopening the window does not start a second timer.
    /// </summary>
    private void StartNewJackpotGame()
    {
        betsPreviews = new List<BetPreview>();
        playersBets = new List<JackpotPlayers>();
        playersTokens = new List<JackpotTokens>();
        
        totalCostOfWeapons = 0;
        
        StartCoroutine(JackpotTimer(botsLoad:true));
        makeABetBttn.interactable = true;
        backBttn.interactable = true;
        
        gm.LoadProfileInfo(false);
    }

    private void AllBetsToPlayer()
    {
        var hit = Physics2D.Raycast(centerLine.transform.localPosition, Vector2.up);

        // If the centre line rests between previews, no winner is paid and a new round starts.
        if (hit.collider == null)
        {
            StartCoroutine(clearJackpotRoulette());
            return;
        }

        // PlayerIDBetByNickname returns -1 when the player has not bet, which matches no preview,
        // so weapons are paid only on a real player win. The winner then takes every stake in the
        // round, the player's own included.
        if (gm.TakeWeaponPreviewData(hit.collider.gameObject).playerBetID ==
            PlayerIDBetByNickname(Game_Data.data.playerName))
        {
            for (int i = 0; i < playersBets.Count; i++)
            for (int k = 0; k < playersBets[i].weapons.Count; k++)
                Game_Data.AddWeapon(playersBets[i].weapons[k].weaponInfo.caseInfo);

            Game_Data.data.XP += gm.rank.XPForJackpotWin;
        }

        var betWinner = playersBets[gm.TakeWeaponPreviewData(hit.collider.gameObject).playerBetID];
        // Profit is the pot minus the winner's own stake, so a $100 pot and a $20 stake give $80.
        var profit = totalCostOfWeapons - betWinner.costOfWeapons;
        statsText.text = $"LAST WINNER: {betWinner.profileName.ToUpper()} - BET {gm.costOfWeapons(null, betWinner.weapons.ToArray()):C2} ({betWinner.chance:0.00}%)\nPROFIT - {profit:C2}";

        StartCoroutine(clearJackpotRoulette());
    }

    // Подставляем ставки в рулетку
    private void GeneratePlayersInRoulette()
    {
        // Each slot is an independent weighted draw, so a bettor's share of slots tends toward
        // their chance. The slot under the line when the strip stops decides the winner.
        for (int i = 0; i < gm.caseRouletteWeaponsCount; i++)
        {
            roulettePreviews[i] =
                Instantiate(gm.caseOpener.weaponRoulettePrefab, scrollingRoulette.transform, false)
                    .GetComponent<WPreview>();

            var betID = JackpotRouletteCalc();
            roulettePreviews[i].playerBetID = betID;
            roulettePreviews[i].image.sprite = playersBets[betID].profileImg;
        }
    }

    // Jackpot Roulette Calc
    private int JackpotRouletteCalc()
    {
        // The upper bound is exclusive, so it is one past the last bet's final token. Ranges are
        // inclusive and contiguous, so a token always matches one range.
        var token = Random.Range(0, playersTokens[playersTokens.Count - 1].endToken + 1);

        // Maps the token to the bet that owns its range, then to that bettor's entry by name, so
        // all bets by one name lead to one entry.
        for (int i = 0; i < playersTokens.Count; i++)
            if (token >= playersTokens[i].startToken && token <= playersTokens[i].endToken)
                return PlayerIDBetByNickname(playersTokens[i].playerName);

        // If no range holds the token, a uniformly random entry is returned.
        return Random.Range(0, playersBets.Count);
    }
    
    /// <summary>
    /// The setter keeps the timer text in step, and reads return the raw field.
    /// </summary>
    private int JackpotTime { get => time;
        set
        {
            time = value;
            timeText.text = $"{time} SEC";
        }
    }

    /// <summary>
    /// A linear search by name that returns -1 when the name is absent. Names serve as identity, so
    /// two bettors sharing a name would share one entry.
    /// </summary>
    private int PlayerIDBetByNickname(string nickname)
    {
        for (int i = 0; i < playersBets.Count; i++)
            if (nickname == playersBets[i].profileName)
                return i;

        return -1;
    }

    private bool PlayerPlacedBet(string nickname)
    {
        foreach (var players in playersBets)
            if (nickname == players.profileName)
                return true;

        return false;
    }
}
