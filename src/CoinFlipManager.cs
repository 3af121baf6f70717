/*
 * Runs a two-sided coin-flip betting mode in which the player stakes inventory weapons against
 * bots, either by creating a bet that a bot later matches or by joining a bet a bot has posted to
 * the list. Opening the list starts botsTimer, which starts one BotCreateBet coroutine per bot;
 * these post bet panels and expire them on a per-second countdown that pauses while
 * coinFlipWaiting is set. The bets and betsPreview lists grow and shrink together, so one index
 * addresses the same bet in both. Once a bet has two sides, Timer counts down the shared time
 * field and, when readyToFlip is set, hands off to ChooseWinner, which picks a side weighted by
 * each stake's share of the total and moves weapons between inventories.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CoinFlipManager : MonoBehaviour
{
    [Header("Controllers")]
    public int MaxWeaponsCount;
    /// <summary>
    /// A created bet is only accepted when its total is strictly above this value, and it is the
    /// floor for the join range computed from small stakes.
    /// </summary>
    public double MinWeaponsCost;
    /// <summary>
    /// Upper bound on the countdown for an open created bet, and the lifetime in seconds of a
    /// bot-posted list entry.
    /// </summary>
    public int timeToWait;
    /// <summary>
    /// Percent of a stake's value that sets the width of the accepted matching range; at 10, a 200
    /// stake accepts 180 to 220.
    /// </summary>
    public int betPercentage;

    [Header("Coin Flip List Window")]
    public GameObject listWindow;
    public GameObject listPrefab;
    public GameObject listContent;
    public GameObject loadCircles;

    [Header("Coin Flip Inv Window")]
    public GameObject invWindow;
    public GameObject invWeaponPrefab;
    public GameObject invContent;
    public Image selectedSide;
    public Image unselectedSide;
    public Sprite[] sideSprites;
    public Button invCreateBttn;
    public Button[] invSideBttns;
    public Text invNamePanText;
    public Text invStatusText;
    public Text invInfoText;
    public Text invCreateBttnText;

    [Header("Coin Flip Window")]
    public GameObject window;
    public GameObject weaponPanPrefab;
    public GameObject coinFlipObj;
    public Button closeBttn;
    public Image timeCircleImg;
    public Sprite nonImgProfile;
    public Image[] coinsImgs;
    public Text timeText;
    public CFSide[] sides;

    private GameManager gm;
    /// <summary>
    /// Parallel to bets: both are appended and removed together, so a preview index is also used as
    /// the matching bet index.
    /// </summary>
    private List<CFBPreview> betsPreview;
    private List<CFBets> bets;
    private const int timeForBotsConst = 60;
    /// <summary>
    /// Seconds left in the current bot posting cycle; counts down once per second except while
    /// coinFlipWaiting is true.
    /// </summary>
    private int timeForBots;
    /// <summary>
    /// Set once the bot cycle is running, so reopening the list does not start a second cycle or
    /// clear existing bets.
    /// </summary>
    private bool modeWasDeployed;
    private WPreview[] invPreviews;
    private List<WPreview> weaponsToBet;
    private double playerWeaponsCost;
    private int playerSide;
    /// <summary>
    /// Chooses which rules LoadEvents applies: a minimum stake when creating, or the opponent's
    /// needMin to needMax range when joining.
    /// </summary>
    private bool creatingBet;

    private CFWPreview[] playerWeaponsPreviews;
    private CFWPreview[] botWeaponsPreviews;
    /// <summary>
    /// Countdown of the open bet in seconds; CancelBet sets it to -1, which both Timer and
    /// BotJoinInGame treat as a stop signal.
    /// </summary>
    private float time;
    /// <summary>
    /// When true, the end of Timer starts ChooseWinner; it is set once both sides have staked.
    /// </summary>
    private bool readyToFlip = false;
    /// <summary>
    /// While true, the bot cycle and the lifetimes of posted bets stop counting down.
    /// </summary>
    private bool coinFlipWaiting;
    private CFBets currentOpponent;
    /// <summary>
    /// Win chance in percent, indexed by side id (0 or 1), so the two entries sum to 100 once both
    /// stakes are known.
    /// </summary>
    private float[] winPercentage;

    /// <summary>
    /// Cumulative thresholds: a roll of 0 to 100 maps to the first index whose value it does not
    /// exceed, so a roll of 85 gives rarity 2.
    /// </summary>
    private readonly float[] botWeaponBetChances = new float[] { 55, 80, 93, 97, 100 };

    void Start()
    {
        gm = Game_Data.gm;
    }

    public void OpenListWindow()
    {
        gm.menu.gamesMenuWindow.SetActive(false);
        listWindow.SetActive(true);
        gm.currentActiveWindow = listWindow;
        // On the first open the cycle starts part-way through (5 to 59 seconds left), so bots
        // whose random post time is at or above that value post at once.
        var timeToSkip = -1;
        // Returning here keeps the running cycle and its posted bets when the window is reopened.
        if(modeWasDeployed)
            return;
        bets = new List<CFBets>();
        betsPreview = new List<CFBPreview>();
        loadCircles.SetActive(true);
        timeToSkip = UnityEngine.Random.Range(5, timeForBotsConst);
        StartCoroutine(botsTimer(timeToSkip));
    }

    public void CloseListWindow()
    {
        gm.menu.gamesMenuWindow.SetActive(true);
        listWindow.SetActive(false);
        gm.currentActiveWindow = gm.menu.gamesMenuWindow;
    }

    public void OpenCreateWindow()
    {
        invWindow.SetActive(true);
        listWindow.SetActive(false);
        gm.currentActiveWindow = invWindow;
        gm.menu.bombParticleSystem.SetActive(false);
        invCreateBttn.interactable = false;
        creatingBet = true;
        invCreateBttn.onClick.RemoveAllListeners();
        invCreateBttn.onClick.AddListener(() =>
        {
            CreateBet(false);
            gm.audioSource.PlayOneShot(gm.aud.bttnClickSound, 0.6f);
        });
        closeBttn.onClick.RemoveAllListeners();
        closeBttn.onClick.AddListener(() =>
        {
            gm.audioSource.PlayOneShot(gm.aud.bttnClickSound, 0.6f);
            CancelBet();
        });
        // Cleared per bet so chances from a previous flip do not carry over.
        winPercentage = new float[2];
        // A fresh CFBets has an empty name and betID -1, which marks "no opponent yet" for
        // UpdateChancesTexts and CloseBet.
        currentOpponent = new CFBets();
        closeBttn.transform.GetChild(0).GetComponent<Text>().text = "CANCEL";
        invCreateBttnText.text = "CREATE";
        invNamePanText.text = "CREATE BET";
        LoadSide();
        LoadInventory();
    }
    public void OpenJoinWindow(int betID)
    {
        invWindow.SetActive(true);
        listWindow.SetActive(false);
        gm.currentActiveWindow = invWindow;
        gm.menu.bombParticleSystem.SetActive(false);
        invCreateBttn.interactable = false;
        creatingBet = false;
        invCreateBttn.onClick.RemoveAllListeners();
        invCreateBttn.onClick.AddListener(() =>
        {
            JoinToBet();
            gm.audioSource.PlayOneShot(gm.aud.bttnClickSound, 0.6f);
        });
        winPercentage = new float[2];
        currentOpponent = new CFBets();
        invCreateBttnText.text = "JOIN";
        invNamePanText.text = "JOIN TO BET";
        // Loads the chosen bet into currentOpponent before LoadInventory, because LoadEvents reads
        // its needMin and needMax.
        LoadSide(true, betID);
        LoadInventory();
    }

    public void SelectSide(int index)
    {
        playerSide = index;
        LoadSide();
    }

    /// <summary>
    /// When joining, the player takes the side opposite the bot's and the side buttons are locked.
    /// Otherwise both sprites are refreshed from playerSide.
    /// </summary>
    private void LoadSide(bool join = false, int joinID = -1)
    {
        if(join)
        {
            // The index found in betsPreview is used directly on bets, which holds because both
            // lists are always changed in the same order.
            var index = TakeIndexOfBetPreview(joinID);
            unselectedSide.sprite = sideSprites[bets[index].playerSideID];
            playerSide = bets[index].playerSideID == 0 ? 1 : 0;
            selectedSide.sprite = sideSprites[playerSide];
            currentOpponent = bets[index];
            // Stores the list id so CloseBet can remove this bet from the list after the flip.
            currentOpponent.betID = joinID;
            foreach(var bttn in invSideBttns)
                bttn.interactable = false;
            return;
        }
        selectedSide.sprite = sideSprites[playerSide];
        unselectedSide.sprite = sideSprites[playerSide == 0 ? 1 : 0];
    }

    /// <summary>
    /// Linear search returning -1 when the list is absent or the id is not present; TakeIndexOfBet
    /// does the same over bets.
    /// </summary>
    private int TakeIndexOfBetPreview(int betID)
    {
        if(betsPreview == null)
            return -1;
        for(int i = 0; i < betsPreview.Count; i++)
        {
            if(betsPreview[i].betID == betID)
                return i;
        }
        return -1;
    }
    
    private int TakeIndexOfBet(int betID)
    {
        if(bets == null)
            return -1;
        for(int i = 0; i < bets.Count; i++)
        {
            if(bets[i].betID == betID)
                return i;
        }
        return -1;
    }

    /// <summary>
    /// Builds one selectable panel per owned weapon; weaponIndex keeps the inventory key that
    /// ChooseWinner passes to RemoveWeaponByKey on a loss.
    /// </summary>
    private void LoadInventory()
    {
        invPreviews = new WPreview[Game_Data.data.weapons.Count];
        weaponsToBet = new List<WPreview>();
        for (int i = 0; i < invPreviews.Length; i++)
        {
            invPreviews[i] = Instantiate(invWeaponPrefab, invContent.transform, false).GetComponent<WPreview>();
            invPreviews[i].weaponInfo.caseInfo = Game_Data.GetWeaponByIndex(i);
            invPreviews[i].image.sprite = gm.cases[invPreviews[i].weaponInfo.caseInfo.caseID].weapons[invPreviews[i].weaponInfo.caseInfo.weaponID].sprite;
            invPreviews[i].weaponIndex = Game_Data.data.weaponsKeys[i];
        }
        LoadEvents();
        // Pauses the bot cycle and list expiry while the player is choosing weapons.
        coinFlipWaiting = true;
    }

    public void CloseInventory()
    {
        invWindow.SetActive(false);
        listWindow.SetActive(true);
        gm.currentActiveWindow = listWindow;
        gm.menu.bombParticleSystem.SetActive(true);
        // Destroys the inventory panels and resets the selection state so the next create or join
        // starts empty.
        foreach (var preview in invPreviews)
            Destroy(preview.gameObject);
        invPreviews = null;
        weaponsToBet = null;
        currentOpponent = null;
        playerWeaponsCost = 0;
        playerSide = 0; 
        invStatusText.text = "SELECTED 0 WEAPONS WORTH $0";

        coinFlipWaiting = false;
        foreach (var bttn in invSideBttns)
            bttn.interactable = true;
    }

    public void SelectWeapon(WPreview weapon)
    {
        // The highlight is set from membership before the toggle, so it shows the state after this
        // call.
        weapon.selectedForJackpot.SetActive(!weaponsToBet.Contains(weapon));
        if (weaponsToBet.Contains(weapon))
            weaponsToBet.Remove(weapon);
        else
            weaponsToBet.Add(weapon);
        // The total is recomputed from the full selection on each toggle instead of being adjusted
        // by one weapon.
        playerWeaponsCost = gm.costOfWeapons(null, weaponsToBet.ToArray());
        invStatusText.text = $"SELECTED {weaponsToBet.Count} WEAPONS WORTH {playerWeaponsCost:C2}";
        LoadEvents();
    }

    private void LoadEvents()
    {
        if (creatingBet)
        {
            // Creating needs 1 to MaxWeaponsCount weapons and a total strictly above
            // MinWeaponsCost; each rule's label turns green or red on its own.
            invCreateBttn.interactable = weaponsToBet.Count > 0 && weaponsToBet.Count <= MaxWeaponsCount && playerWeaponsCost > MinWeaponsCost;
            invInfoText.text = $"<color={getColorHEXChecker((playerWeaponsCost > MinWeaponsCost))}>MIN BET: {MinWeaponsCost:C2}</color>\n<color={getColorHEXChecker((weaponsToBet.Count <= MaxWeaponsCount))}>MAX COUNT: {MaxWeaponsCount}</color>";
        }
        else
        {
            // Joining needs the same count rule and a total inside the bot's range, both ends
            // inclusive: with needMin 180 and needMax 220, a 220 stake is accepted.
            invCreateBttn.interactable = weaponsToBet.Count > 0
                && weaponsToBet.Count <= MaxWeaponsCount && playerWeaponsCost >= currentOpponent.needMin && playerWeaponsCost <= currentOpponent.needMax;
            invInfoText.text = 
                $"<color={getColorHEXChecker((playerWeaponsCost <= currentOpponent.needMax))}>MAX BET: {currentOpponent.needMax:C2}</color>\n" +
                $"<color={getColorHEXChecker((playerWeaponsCost >= currentOpponent.needMin))}>MIN BET: {currentOpponent.needMin:C2}</color>\n" +
                $"<color={getColorHEXChecker((weaponsToBet.Count <= MaxWeaponsCount))}>MAX COUNT: {MaxWeaponsCount}</color>";
        }
    }

    /// <summary>
    /// Moves from the inventory to the flip window and shows the player's staked weapons on their
    /// side. The join flag decides whether the flip follows a short countdown or waits for a bot to
    /// join.
    /// </summary>
    private void CreateBet(bool join)
    {
        invWindow.SetActive(false);
        window.SetActive(true);
        gm.currentActiveWindow = window;
        gm.menu.bombParticleSystem.SetActive(true);
        foreach (var preview in invPreviews)
            Destroy(preview.gameObject);

        invPreviews = null;
        // Must be set before Timer starts, because Timer reads readyToFlip on its first step to
        // choose a 5 second or a timeToWait countdown.
        readyToFlip = join;
        StartCoroutine(Timer());
        sides[playerSide].profileImg.sprite = gm.avatarsWindow.avatars[Game_Data.data.avatarID];
        sides[playerSide].nicknameText.text = Game_Data.data.playerName;

        playerWeaponsPreviews = new CFWPreview[weaponsToBet.Count];
        for (int i = 0; i < weaponsToBet.Count; i++)
        {
            playerWeaponsPreviews[i] = Instantiate(weaponPanPrefab, sides[playerSide].content.transform, false).GetComponent<CFWPreview>();
            var weapon = gm.cases[weaponsToBet[i].weaponInfo.caseInfo.caseID].weapons[weaponsToBet[i].weaponInfo.caseInfo.weaponID];
            playerWeaponsPreviews[i].weaponName.text = weapon.name.ToUpper();
            playerWeaponsPreviews[i].weaponImg.sprite = weaponsToBet[i].image.sprite;
            playerWeaponsPreviews[i].weaponCost.text = $"{weapon.cost:C2}";
        }

        UpdateChancesTexts();
        // Only a created bet waits for a random bot to match it; a joined bet already has its
        // opponent in currentOpponent.
        if (creatingBet)
            StartCoroutine(BotJoinInGame(gm.bots[UnityEngine.Random.Range(0, gm.bots.Count)]));

        coinFlipWaiting = true;
    }

    private void JoinToBet()
    {
        CreateBet(true);
        // Shows the bot from the joined bet at once; the close button stays disabled until
        // ChooseWinner re-enables it after the flip.
        BotJoinToBet();
        closeBttn.interactable = false;
        closeBttn.onClick.RemoveAllListeners();
        closeBttn.onClick.AddListener(() =>
        {
            gm.audioSource.PlayOneShot(gm.aud.bttnClickSound, 0.6f);
            CloseBet();
        });
        closeBttn.transform.GetChild(0).GetComponent<Text>().text = "CLOSE";
        coinFlipWaiting = true;
    }

    /// <summary>
    /// Each chance is the side's share of the combined stake: 30 against 70 gives 30% and 70%. Side
    /// 1's text is laid out mirrored, with the values first.
    /// </summary>
    private void UpdateChancesTexts()
    {
        winPercentage[playerSide] = (float)(playerWeaponsCost / (playerWeaponsCost + currentOpponent.weaponsCost) * 100);
        if(playerSide == 1)
            sides[playerSide].infoText.text = $"{playerWeaponsCost:C2} : BET\n{winPercentage[playerSide]:#.##}% : CHANCE";
        else
            sides[playerSide].infoText.text = $"BET : {playerWeaponsCost:C2}\nCHANCE : {winPercentage[playerSide]:#.##}%";

        // Until an opponent exists only the player's side is shown; with no opponent stake the
        // player's share is 100%.
        if(string.IsNullOrEmpty(currentOpponent.playerName))
            return;

        winPercentage[currentOpponent.playerSideID] = (float)(currentOpponent.weaponsCost / (playerWeaponsCost + currentOpponent.weaponsCost) * 100);
        if(currentOpponent.playerSideID == 1)
            sides[currentOpponent.playerSideID].infoText.text = $"{currentOpponent.weaponsCost:C2} : BET\n{winPercentage[currentOpponent.playerSideID]:#.##}% : CHANCE";
        else
            sides[currentOpponent.playerSideID].infoText.text = $"BET : {currentOpponent.weaponsCost:C2}\nCHANCE : {winPercentage[currentOpponent.playerSideID]:#.##}%";
    }

    /// <summary>
    /// Fills the opponent's side from currentOpponent with avatar, name and one panel per weapon,
    /// then recomputes both chances.
    /// </summary>
    private void BotJoinToBet()
    {
        
        sides[currentOpponent.playerSideID].profileImg.sprite = currentOpponent.profileSprite;
        sides[currentOpponent.playerSideID].nicknameText.text = currentOpponent.playerName;

        botWeaponsPreviews = new CFWPreview[currentOpponent.weapons.Count];
        for (int i = 0; i < botWeaponsPreviews.Length; i++)
        {
            botWeaponsPreviews[i] = Instantiate(weaponPanPrefab, 
                sides[currentOpponent.playerSideID].content.transform, false).GetComponent<CFWPreview>();
            var weapon = gm.cases[currentOpponent.weapons[i].caseID].weapons[currentOpponent.weapons[i].weaponID];
            botWeaponsPreviews[i].weaponName.text = weapon.name.ToUpper();
            botWeaponsPreviews[i].weaponImg.sprite = weapon.sprite;
            botWeaponsPreviews[i].weaponCost.text = $"{weapon.cost:C2}";
        }
        gm.audioSource.PlayOneShot(gm.aud.jackpotDropSound);
        UpdateChancesTexts();
    }

    /// <summary>
    /// Returns to the list after a finished flip and resets both sides of the window, the selection
    /// and the chances.
    /// </summary>
    private void CloseBet()
    {
        window.SetActive(false);
        listWindow.SetActive(true);
        gm.currentActiveWindow = listWindow;
        // Only a joined bet carries a list id; that entry is removed so the same bot bet cannot be
        // joined again.
        if(currentOpponent.betID != -1)
        {
            var index = TakeIndexOfBetPreview(currentOpponent.betID);
            if(index != -1)
            {
                var betID = betsPreview[index].betID;
                Destroy(betsPreview[index].gameObject);
                betsPreview.RemoveAt(index);
                bets.RemoveAt(TakeIndexOfBet(betID));
            }
        }
        currentOpponent = new CFBets();
        // Both preview arrays are filled here because the close button only calls CloseBet after
        // BotJoinToBet has run.
        foreach (var weaponPreview in playerWeaponsPreviews)
            Destroy(weaponPreview.gameObject);
        foreach (var weaponPreview in botWeaponsPreviews)
            Destroy(weaponPreview.gameObject);
        for (int i = 0; i < sides.Length; i++)
        {
            sides[i].profileImg.sprite = nonImgProfile;
            if (i == 0)
                sides[i].infoText.text = "BET: 0$\nCHANCE: 0%";
            else sides[i].infoText.text = "0$ : BET\n0% : CHANCE";
            sides[i].nicknameText.text = "NO PLAYER";
            invSideBttns[i].interactable = true;
        }
        weaponsToBet = null;
        playerWeaponsCost = 0;
        playerSide = 0;
        winPercentage = new float[2];
        playerWeaponsPreviews = null;
        botWeaponsPreviews = null;
        invStatusText.text = "SELECTED 0 WEAPONS WORTH $0";
        coinFlipObj.SetActive(false);
        coinFlipWaiting = false;
    }

    /// <summary>
    /// Cancels a created bet before any bot joins it. Setting time to -1 ends the Timer loop
    /// without a flip and makes a waiting BotJoinInGame stop.
    /// </summary>
    private void CancelBet()
    {
        time = -1;
        window.SetActive(false);
        listWindow.SetActive(true);
        gm.currentActiveWindow = listWindow;
        currentOpponent = new CFBets();
        foreach (var weaponPreview in playerWeaponsPreviews)
            Destroy(weaponPreview.gameObject);
        for (int i = 0; i < sides.Length; i++)
        {
            sides[i].profileImg.sprite = nonImgProfile;
            if (i == 0)
                sides[i].infoText.text = "BET: 0$\nCHANCE: 0%";
            else sides[i].infoText.text = "0$ : BET\n0% : CHANCE";
            sides[i].nicknameText.text = "NO PLAYER";
        }
        weaponsToBet = null;
        playerWeaponsCost = 0;
        playerSide = 0;
        winPercentage = new float[2];
        playerWeaponsPreviews = null;
        botWeaponsPreviews = null;
        invStatusText.text = "SELECTED 0 WEAPONS WORTH $0";

        coinFlipWaiting = false;
    }

    /// <summary>
    /// Waits until the countdown falls below a random mark, then gives the bot weapons worth about
    /// the player's stake. It then speeds the countdown down to 5 seconds and arms the flip.
    /// </summary>
    private IEnumerator BotJoinInGame(Bots data)
    {
        int betTime = UnityEngine.Random.Range(10, timeToWait);
        // WaitWhile keeps waiting as long as the countdown is still at or above betTime; a cancel
        // drops time to -1, which also ends the wait.
        yield return new WaitWhile(() => betTime <= time);
        if(time == -1)
            yield break;
        double minNeed, maxNeed;
        // A stake within 1 of the minimum uses MinWeaponsCost as the floor: with a minimum of 5, a
        // stake of 5 gives 4 < 5, so minNeed is 5.
        minNeed = playerWeaponsCost - 1 < MinWeaponsCost ? MinWeaponsCost :
            playerWeaponsCost - (playerWeaponsCost / 100 * betPercentage);
        maxNeed = playerWeaponsCost + (playerWeaponsCost / 100 * betPercentage);
        currentOpponent.weapons = new List<Weapon_CaseInfo>(GetWeaponsToBotPlus(minNeed, maxNeed));
        currentOpponent.playerName = data.botName;
        currentOpponent.playerSideID = playerSide == 0 ? 1 : 0;
        currentOpponent.profileSprite = data.botImg;
        currentOpponent.weaponsCost = gm.costOfWeapons(currentOpponent.weapons.ToArray());
        closeBttn.interactable = false;
        closeBttn.onClick.RemoveAllListeners();
        closeBttn.onClick.AddListener(() =>
        {
            gm.audioSource.PlayOneShot(gm.aud.bttnClickSound, 0.6f);
            CloseBet();
        });
        closeBttn.transform.GetChild(0).GetComponent<Text>().text = "CLOSE";
        BotJoinToBet();
        // SmoothStep moves time part of the way toward 5 each fixed step, shortening the remaining
        // wait once the bot has joined.
        while (true)
        {
            if (time <= 5)
                break;
            time = Mathf.SmoothStep(time, 5, 6 * Time.deltaTime);
            yield return new WaitForFixedUpdate();
        }
        // Timer is still running and reads this flag when its countdown ends, starting
        // ChooseWinner.
        readyToFlip = true;
    }

    /// <summary>
    /// Each bot posts at most one list bet per cycle, and only with a 50% chance and while fewer
    /// than 6 are shown. The bet expires after its lifetime unless it was joined and removed first.
    /// </summary>
    private IEnumerator BotCreateBet(Bots data)
    {
        if(UnityEngine.Random.Range(0, 2) == 0 || betsPreview.Count >= 6)
            yield break;
        int betTime = UnityEngine.Random.Range(1, timeForBotsConst);
        // Posts once the cycle countdown falls below betTime; if betTime is at or above the
        // starting count, it posts at once.
        yield return new WaitWhile(() => betTime <= timeForBots);
        if (betsPreview.Count >= 6)
            yield break;
        Weapon_CaseInfo[] weaponsInfo = GetWeaponsToBot();
        if (weaponsInfo.Length == 0)
            yield break;
        loadCircles.SetActive(false);
        betsPreview.Add(Instantiate(listPrefab, listContent.transform, false).GetComponent<CFBPreview>());
        var betPreviewID = betsPreview.Count - 1;
        // The panel's instance id, made positive, serves as the bet id that links the preview to
        // its CFBets entry.
        var betID = Mathf.Abs(betsPreview[betPreviewID].GetInstanceID());
        betsPreview[betPreviewID].betID = betID;
        betsPreview[betPreviewID].playerImg.sprite = data.botImg;
        var bet = new CFBets();
        bet.weaponsCost = gm.costOfWeapons(weaponsInfo);

        // Same range rule as BotJoinInGame: a cost of 200 with betPercentage 10 needs 180 to 220
        // from a joining player.
        bet.needMin = bet.weaponsCost - 1 < MinWeaponsCost ? MinWeaponsCost : 
            bet.weaponsCost - (bet.weaponsCost / 100 * betPercentage);
        bet.needMax = bet.weaponsCost + (bet.weaponsCost / 100 * betPercentage);

        betsPreview[betPreviewID].infoText.text = $"{weaponsInfo.Length} ITEMS\nCOST: {bet.weaponsCost:C2}\nNEEDS: \n{bet.needMin:C2} - {bet.needMax:C2}";
        bet.playerName = data.botName;
        bet.profileSprite = data.botImg;
        bet.betID = betID;
        bet.weapons = new List<Weapon_CaseInfo>(weaponsInfo);
        bet.playerSideID = UnityEngine.Random.Range(0, 2);
        betsPreview[betPreviewID].sideImg.sprite = sideSprites[bet.playerSideID];
        bets.Add(bet);
        // Lifetime is shortened by how far the cycle had moved past betTime when the bet was
        // posted.
        var time = timeToWait - Mathf.Abs(timeForBots - betTime);
        while (true)
        {
            yield return new WaitForSeconds(1);
            if(time <= 0)
                break;
            if(!coinFlipWaiting)
                time -= 1;
        }
        var betPanIndex = TakeIndexOfBetPreview(betID);
        // Returns -1 when the bet was already removed by CloseBet after being joined, so nothing
        // is left to expire.
        if (betPanIndex == -1)
            yield break;
        Destroy(betsPreview[betPanIndex].gameObject);
        betsPreview.RemoveAt(betPanIndex);
        bets.RemoveAt(TakeIndexOfBet(betID));
        // The loading circles come back when no bets are shown.
        if(betsPreview.Count == 0)
            loadCircles.SetActive(true);
    }

    private Weapon_CaseInfo[] GetWeaponsToBot()
    {
        // Integer Range excludes the upper bound, so this picks 1 to MaxWeaponsCount - 1 weapons;
        // null picks are skipped, so the list can be shorter or empty.
        var weaponsCount = UnityEngine.Random.Range(1, MaxWeaponsCount);
        var weapons = new List<Weapon_CaseInfo>();
        for (int i = 0; i < weaponsCount; i++)
        {
            var weapon = TakeRandomWeapon();
            if (weapon != null)
                weapons.Add(weapon);
        }
        // The loop condition always holds, so only the break ends it: one random weapon is swapped
        // each pass until the total reaches MinWeaponsCost.
        for (int j = 1, i = 0; i < j; j++, i++)
        {
            var cost = gm.costOfWeapons(weapons.ToArray());
            if (cost < MinWeaponsCost)
            {
                if (weapons.Count > 0)
                    weapons.RemoveAt(UnityEngine.Random.Range(0, weapons.Count));
                var weapon = TakeRandomWeapon();
                if(weapon != null)
                    weapons.Add(weapon);
            }
            else
                break;
        }

        return weapons.ToArray();
    }

    /// <summary>
    /// Adjusts a random selection until its total falls within minCost to maxCost. It adds weapons
    /// while under the range, drops one when over, and at the count cap swaps one for a weapon of
    /// the rarity computed below.
    /// </summary>
    private Weapon_CaseInfo[] GetWeaponsToBotPlus(double minCost, double maxCost)
    {
        var weapons = new List<Weapon_CaseInfo>();
        // As in GetWeaponsToBot, the condition always holds and the final else is the only exit.
        for (int i = 1, j = 0; j < i; i++, j++)
        {
            double botWeaponsCost = 0;
            // This is computed while botWeaponsCost is still 0, so it depends on maxCost alone:
            // sqrt(16) gives rarity 4, and anything at 25 or above is clamped to 5.
            var rarity = (int)Mathf.Clamp((Mathf.Sqrt((float)maxCost) - Mathf.Sqrt((float)botWeaponsCost)), 0, 5);
            if (weapons.Count > 0)
                botWeaponsCost = gm.costOfWeapons(weapons.ToArray());
            if (botWeaponsCost < minCost && weapons.Count < MaxWeaponsCount)
            {
                var weapon = TakeRandomWeapon();
                if (weapon != null)
                    weapons.Add(weapon);
            }
            else if(botWeaponsCost > maxCost)
                weapons.RemoveAt(UnityEngine.Random.Range(0, weapons.Count));
            else if(botWeaponsCost < minCost && weapons.Count >= MaxWeaponsCount)
            {
                weapons.RemoveAt(UnityEngine.Random.Range(0, weapons.Count));
                var weapon = TakeRandomWeapon(rarity);
                if (weapon != null)
                    weapons.Add(weapon);
            }
            else break;
        }
        return weapons.ToArray();
    }

    /// <summary>
    /// Picks a random case, then a random weapon of the given rarity from it, or of a rarity rolled
    /// from botWeaponBetChances when none is given. Returns null when that case has no weapon of
    /// that rarity.
    /// </summary>
    private Weapon_CaseInfo TakeRandomWeapon(int rarity = -1)
    {
        var weapon = new Weapon_CaseInfo();
        weapon.caseID = UnityEngine.Random.Range(0, gm.cases.Count);
        var rarityID = 0;
        if (rarity == -1)
        {
            var percentage = UnityEngine.Random.Range(0f, 100f);
            for (int j = 0; j < botWeaponBetChances.Length; j++)
            {
                if (percentage <= botWeaponBetChances[j])
                {
                    rarityID = j;
                    break;
                }
            }
        }
        else
            rarityID = rarity;
        var weaponsIDs = gm.TakeWeaponsByRarity(gm.cases[weapon.caseID].weapons, rarityID);
        if (weaponsIDs.Length > 0)
            weapon.weaponID = weaponsIDs[UnityEngine.Random.Range(0, weaponsIDs.Length)];
        else
            return null;
        return weapon;
    }

    /// <summary>
    /// Runs one posting cycle of timeForBots seconds, then either restarts itself with a full 60
    /// second cycle or, when no coin-flip window is open, clears every posted bet and ends the
    /// mode.
    /// </summary>
    private IEnumerator botsTimer(int timeToSkip = -1)
    {   
        timeForBots = timeForBotsConst;
        if (timeToSkip != -1 )
            timeForBots = timeToSkip;
        for (int i = 0; i < gm.bots.Count; i++)
            StartCoroutine(BotCreateBet(gm.bots[i]));
        if(!modeWasDeployed)
            modeWasDeployed = true;
        while (true)
        {
            if(timeForBots <= 0)
                break;
            yield return new WaitForSeconds(1);
            // The countdown is checked only once per second, so pauses by coinFlipWaiting extend
            // the cycle.
            if(!coinFlipWaiting)
                timeForBots -= 1;
        }
        if (!window.activeSelf && !invWindow.activeSelf && !listWindow.activeSelf)
        {
            foreach(var bet in betsPreview)
                Destroy(bet.gameObject);
            bets = null;
            betsPreview = null;
            modeWasDeployed = false;
            yield break;
        }
        StartCoroutine(botsTimer());
    }

    /// <summary>
    /// Counts the shared time down each fixed step, updating the number and the fill circle; at 15
    /// of 30 seconds the circle is half full.
    /// </summary>
    private IEnumerator Timer()
    {
        var fullTime = 0f;
        if (readyToFlip)
            fullTime = time = 5;
        else fullTime = time = timeToWait;
        while (true)
        {
            if (time <= 0)
                break;
            time -= Time.deltaTime;
            var showTime = (int)time;
            timeText.text = showTime.ToString();
            timeCircleImg.fillAmount = time / fullTime;
            // The start sound plays during the final 5 seconds of an armed flip, and only when
            // nothing else is playing.
            if (time <= 5 && readyToFlip && !gm.audioSource.isPlaying)
                gm.audioSource.PlayOneShot(gm.aud.coinFlipStart);
            yield return new WaitForFixedUpdate();
        }
        if(readyToFlip)
            StartCoroutine(ChooseWinner());
    }

    /// <summary>
    /// Side 0 wins when the 0 to 100 roll is at or below its chance, otherwise side 1: with chances
    /// 30 and 70, a roll of 42 makes side 1 win.
    /// </summary>
    private IEnumerator ChooseWinner()
    {
        var random = UnityEngine.Random.Range(0f, 100f);
        var winnerID = 0;
        for (int i = 0; i < 2; i++)
        {
            if (random <= winPercentage[i])
            {
                winnerID = i;
                break;
            }
            winnerID = i;
        }
        var anims = new string[]
        {
            "coinFlip1", "coinFlip2", "coinFlip3"
        };
        var randAnimID = UnityEngine.Random.Range(0, anims.Length);
        var loseID = winnerID == 0 ? 1 : 0;
        // Animation index 2 shows the coin images in the opposite order, so the loser's sprite
        // goes in the first slot there.
        if (randAnimID == 2)
        {
            coinsImgs[0].sprite = sideSprites[loseID];
            coinsImgs[1].sprite = sideSprites[winnerID];
        }
        else
        {
            coinsImgs[0].sprite = sideSprites[winnerID];
            coinsImgs[1].sprite = sideSprites[loseID];
        }
        window.GetComponent<Animation>().Play(anims[randAnimID]);
        // On a loss only the staked weapons leave the inventory by key; on a win the staked
        // weapons stay and the opponent's weapons and the XP reward are added.
        if (playerSide != winnerID)
        {
            for (int i = 0; i < weaponsToBet.Count; i++)
                Game_Data.RemoveWeaponByKey(weaponsToBet[i].weaponIndex);
        }
        else
        {
            for (int i = 0; i < currentOpponent.weapons.Count; i++)
                Game_Data.AddWeapon(currentOpponent.weapons[i]);
            Game_Data.data.XP += gm.rank.XPForCoinFlip;
        }
        yield return new WaitForSeconds(4f);
        // Re-enables the close button only after the 4 second animation wait.
        closeBttn.interactable = true;
        readyToFlip = false;
        
        gm.LoadProfileInfo(false);
    }

    /// <summary>
    /// Green when a bet rule is met, red when it is not.
    /// </summary>
    private string getColorHEXChecker(bool check)
        => check ? "#2ecc71" : "#eb4b4b";

    [Serializable]
    public class CFBets
    {
        public string playerName;
        public Sprite profileSprite;
        public int playerSideID;
        public double needMax;
        public double needMin;
        public double weaponsCost;
        public List<Weapon_CaseInfo> weapons;
        public int betID = -1;
    }

    [Serializable]
    public class CFSide
    {
        public Image profileImg;
        public GameObject content;
        public Text nicknameText;
        public Text infoText;
        
    }

    public enum PlayerSides
    {
        CT, T
    }
}
