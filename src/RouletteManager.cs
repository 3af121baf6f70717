/*
 * Runs a color roulette mini-game together with a screen that turns stored weapons into coins.
 * Opening the window builds a horizontal strip of plates from numbersOrder. Bets go on at most two
 * colors and leave Balance at once. StartSpin draws a random speed and damping. SpinRoulette then
 * spawns enough plates for the run and slides the strip left until it nearly stops. CheckBetStatus
 * reads the plate under the center line, pays out and logs it, and PrepareNewGame trims passed
 * plates and clears the bets.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class RouletteManager : MonoBehaviour
{
    //Ограничение ставки
    [Header("Controllers")]
    [Range(100, 100000)] public int maxBet;
    //Начальная скорость рулетки
    public float defaultRouletteSpeedMin;
    /// <summary>
    /// StartSpin draws the starting speed between these bounds and negates it, so the strip always
    /// moves left.
    /// </summary>
    public float defaultRouletteSpeedMax;
    //Начальная дельта скорости рулетки
    public float rouletteDeltaMin;
    /// <summary>
    /// The damping rate is drawn once per spin. It also sets the SmoothStep step, how many plates
    /// are spawned ahead and how many passed plates PrepareNewGame keeps.
    /// </summary>
    public float rouletteDeltaMax;
    /// <summary>
    /// The numeric values 0, 1 and 2 index bets and betCountTexts. CheckBetStatus pays 14x for
    /// value 0 (Green) and 2x for the other two.
    /// </summary>
    private enum betsTypes { Green, Red, Black };

    [Header("Roulette Window")]
    public GameObject window;
    public GameObject rouletteContent;
    public GameObject roulettePrefab;
    public GameObject lastBetPrefab;
    public GameObject lastBetContent;
    public GameObject centerLine;
    public CanvasGroup group;
    public Button backBttn;
    public Button spinBttn;

    [Header("Bets & Balance")]
    public Text balanceText;
    public Text[] betCountTexts;
    public InputField betInput;

    [Header("Deposit Window")]
    public GameObject depositWindow;
    public GameObject depositContent;
    public GameObject depositWeaponPrefab;
    public Button depositBttn;
    public Button depositBackBttn;
    public Text weaponsCountText;

    GameManager gm;
    //Колличество элементов последних ставок
    const int lastBetListCount = 9;
    /// <summary>
    /// Counts the colors that currently hold a stake; PlaceBetBttn caps it at two.
    /// </summary>
    int betCount;
    /// <summary>
    /// Holds the stake per color, indexed by betsTypes, and is replaced with a zeroed array after
    /// every spin.
    /// </summary>
    int[] bets = new int[3];
    /// <summary>
    /// Holds the amount added per bet-button click, edited through betInput and BetCalcBttn.
    /// </summary>
    int betAmount;
    //Сколько последних чисел отсеклось
    int lastAddedNumberIndex;
    /// <summary>
    /// Holds the plates on the strip in spawn order. It is created on open, nulled on close and
    /// trimmed from the front after each spin.
    /// </summary>
    List<RoulettePlate> rouletteInst;
    /// <summary>
    /// Holds the results history, oldest first, capped at lastBetListCount entries.
    /// </summary>
    List<RoulettePlate> lastBetInst = new List<RoulettePlate>();
    float currentRouletteVelocity;
    float rouletteVelocityDelta;
    /// <summary>
    /// Captured in Start, this resets the strip on open and measures how far it travelled in
    /// PrepareNewGame.
    /// </summary>
    Vector2 defaultRoulettePos;
    GridLayoutGroup rouletteGrid;
    ContentSizeFitter rouletteSizeFitter;

    WPreview[] depositPreviews;
    /// <summary>
    /// Holds the current deposit selection, filled by SelectWeaponToDeposit and cleared in
    /// CloseInvWindow.
    /// </summary>
    [HideInInspector] public List<WPreview> weaponsToDeposit = new List<WPreview>();
    [HideInInspector] public int costOfWeapons;

    /// <summary>
    /// redNumbers and blackNumbers line up with numbersOrder by position. A slot whose value equals
    /// numbersOrder at the same index has that color, and -1 marks a slot of another color. A slot
    /// that matches neither array, such as the 0 at index 7, becomes green.
    /// </summary>
    int[] redNumbers = new int[]
    {
        1, -1, 2, -1, 3, -1, 4, -1, -1, 5, -1, 6, -1, 7, -1
    };
    int[] blackNumbers = new int[]
    {
        -1, 14, -1, 13, -1, 12, -1, -1, 11, -1, 10, -1, 9, -1, 8
    };
    /// <summary>
    /// Gives the cyclic order of numbers on the strip; every spawn walks this array.
    /// </summary>
    int[] numbersOrder = new int[]
    {
        1, 14, 2, 13, 3, 12, 4, 0, 11, 5, 10, 6, 9, 7, 8
    };

    private void Start()
    {
        gm = Game_Data.gm;
        rouletteGrid = rouletteContent.GetComponent<GridLayoutGroup>();
        rouletteSizeFitter = rouletteContent.GetComponent<ContentSizeFitter>();
        // The start position is saved before any spin can move the strip.
        defaultRoulettePos = rouletteContent.transform.localPosition;
    }
    #region Roulette
    /// <summary>
    /// Resets the strip to its saved position and creates a fresh plate list before SpawnSystem,
    /// which adds to rouletteInst.
    /// </summary>
    public void OpenRouletteWindow()
    {
        window.SetActive(true);
        gm.menu.gamesMenuWindow.SetActive(false);
        gm.currentActiveWindow = window;

        balanceText.text = string.Format("BALANCE: {0}", Balance);
        gm.menu.bombParticleSystem.SetActive(false);

        rouletteContent.transform.localPosition = defaultRoulettePos;
        rouletteInst = new List<RoulettePlate>();
        SpawnSystem();
    }
    /// <summary>
    /// Destroys every strip plate and resets lastAddedNumberIndex, so the next open starts again at
    /// numbersOrder[0]. The history strip is kept.
    /// </summary>
    public void CloseRouletteWindow()
    {
        window.SetActive(false);
        gm.menu.gamesMenuWindow.SetActive(true);
        gm.currentActiveWindow = gm.menu.gamesMenuWindow;

        gm.menu.bombParticleSystem.SetActive(true);
        foreach (RoulettePlate card in rouletteInst) Destroy(card.gameObject);
        rouletteInst = null;
        lastAddedNumberIndex = 0;
    }
    #endregion
    #region Deposit Windows
    /// <summary>
    /// Hides the roulette window and rebinds both deposit buttons. RemoveAllListeners runs first so
    /// repeated opens don't stack duplicate handlers.
    /// </summary>
    public void OpenDepositWindow()
    {
        window.SetActive(false);
        depositBttn.onClick.RemoveAllListeners();
        depositBttn.onClick.AddListener(() => DepositWeapons());
        depositBackBttn.onClick.RemoveAllListeners();
        depositBackBttn.onClick.AddListener(() => CloseDepositWindow());
        OpenInvWindow();
    }
    /// <summary>
    /// Starts with an empty selection, so the deposit button stays disabled until
    /// SelectWeaponToDeposit adds a weapon.
    /// </summary>
    public void OpenInvWindow()
    {
        depositWindow.SetActive(true);
        gm.currentActiveWindow = depositWindow;

        weaponsCountText.text = "SELECTED 0 WEAPONS WORTH 0";
        depositBttn.interactable = false;
        LoadInventory();
    }

    public void CloseDepositWindow()
    {
        window.SetActive(true);
        gm.currentActiveWindow = window;
        CloseInvWindow();
    }
    /// <summary>
    /// Destroys previews only if LoadInventory created them, then clears the selection and its
    /// cost.
    /// </summary>
    public void CloseInvWindow()
    {
        depositWindow.SetActive(false);
        if (depositPreviews != null) foreach (var preview in depositPreviews) Destroy(preview.gameObject);
        depositPreviews = null;
        costOfWeapons = 0;
        weaponsToDeposit.Clear();
        gm.audioSource.PlayOneShot(gm.aud.bttnClickSound, .6f);
    }

    /// <summary>
    /// Builds one preview per stored weapon. Position i feeds GetWeaponByIndex for the sprite, and
    /// weaponsKeys[i] is kept as weaponIndex so DepositWeapons can remove that weapon by key.
    /// </summary>
    void LoadInventory()
    {
        depositPreviews = new WPreview[Game_Data.data.weapons.Count];
        for (int i = 0; i < depositPreviews.Length; i++)
        {
            depositPreviews[i] = Instantiate(depositWeaponPrefab, depositContent.transform, false).GetComponent<WPreview>();
            depositPreviews[i].weaponInfo.caseInfo = Game_Data.GetWeaponByIndex(i);
            depositPreviews[i].image.sprite = gm.cases[depositPreviews[i].weaponInfo.caseInfo.caseID].weapons[depositPreviews[i].weaponInfo.caseInfo.weaponID].sprite;
            depositPreviews[i].weaponIndex = Game_Data.data.weaponsKeys[i];
        }
    }

    public void SelectWeaponToDeposit(WPreview weapon)
    {
        // The marker is set from Contains before the list changes, so it shows the new state: an
        // unselected weapon gets its marker on and is then added.
        weapon.selectedForJackpot.SetActive(!weaponsToDeposit.Contains(weapon));
        if (weaponsToDeposit.Contains(weapon)) weaponsToDeposit.Remove(weapon);
        else weaponsToDeposit.Add(weapon);

        depositBttn.interactable = weaponsToDeposit.Count > 0;

        // The cost is recomputed from the whole selection each time rather than adjusted by one
        // item.
        costOfWeapons = gm.costOfWeaponsByCoins(weaponsToDeposit.ToArray());
        weaponsCountText.text = string.Format("SELECTED {0} WEAPONS WORTH {1}", weaponsToDeposit.Count, costOfWeapons);
    }

    public void DepositWeapons()
    {
        gm.audioSource.PlayOneShot(gm.aud.sellSound);

        // Coins are credited and weapons removed before CloseDepositWindow, because closing clears
        // weaponsToDeposit and costOfWeapons.
        Balance += costOfWeapons;
        for (int i = 0; i < weaponsToDeposit.Count; i++) Game_Data.RemoveWeaponByKey(weaponsToDeposit[i].weaponIndex);
        CloseDepositWindow();
        gm.LoadProfileInfo(false);
    }
    #endregion

    public void StartSpin()
    {
        rouletteVelocityDelta = Random.Range(rouletteDeltaMin, rouletteDeltaMax);
        currentRouletteVelocity = -Random.Range(defaultRouletteSpeedMin, defaultRouletteSpeedMax);
        StartCoroutine(SpinRoulette());
    }
    #region Spawn System
    //Система спавнинга, первое колличество чисел
    void SpawnSystem()
    {
        // Appends plates from lastAddedNumberIndex to the end of numbersOrder, so after a partial
        // AddSpawnSystem run the sequence continues where it stopped. The index then resets to 0
        // so later calls add full cycles.
        for (int i = lastAddedNumberIndex; i < numbersOrder.Length; i++)
        {
            AddPlate(i, numbersOrder[i] == redNumbers[i] ? betsTypes.Red : numbersOrder[i] == blackNumbers[i] ? betsTypes.Black : betsTypes.Green);
        }
        lastAddedNumberIndex = 0;
    }
    //count - Сколько чисел отсеклось
    void AddSpawnSystem(int count)
    {
        // Appends the first count numbers and records count, so the next SpawnSystem call
        // continues right after them. For example, count 10 adds indices 0 to 9, and the next
        // cycle begins at index 10.
        if (count < 1) return;
        for (int i = 0; i < count; i++)
        {
            AddPlate(i, numbersOrder[i] == redNumbers[i] ? betsTypes.Red : numbersOrder[i] == blackNumbers[i] ? betsTypes.Black : betsTypes.Green);
        }
        lastAddedNumberIndex = count;
    }

    //Общая команда на спавнинг числа
    void AddPlate(int i, betsTypes type)
    {
        RoulettePlate plate = Instantiate(roulettePrefab, rouletteContent.transform, false).GetComponent<RoulettePlate>();
        plate.plateImg.color = GetPlateColor(type);
        plate.numberOfPlate = numbersOrder[i];
        // The enum is stored as an int so CheckBetStatus can index bets with it.
        plate.betType = (int)type;
        rouletteInst.Add(plate);
    }
    #endregion
    IEnumerator SpinRoulette()
    {
        gm.audioSource.PlayOneShot(gm.aud.rouletteModeSpin);
        // The canvas group locks the bet controls until the strip stops.
        group.interactable = false;


        float sqrtInstCount = Mathf.Sqrt(rouletteInst.Count);
        // Spawns enough full cycles for the distance implied by speed and damping. For example,
        // speed -3000, 15 plates (square root about 3.87) and delta 5 give floor(3000 / 3.87 / 5)
        // = 155 cycles.
        int cycleCount = Mathf.FloorToInt(-currentRouletteVelocity / sqrtInstCount / rouletteVelocityDelta);
        //Spawn system for acceleration
        for (int i = 0; i < cycleCount; i++)
        {
            SpawnSystem();
        }
        // Adds a partial cycle, and the cast to int happens before the halving. Delta 5.7 becomes
        // 5 / 2 = 2, and with 15 plates (square root cast to 3) this adds 15 - 3 - 2 = 10 plates.
        AddSpawnSystem(numbersOrder.Length - (int)sqrtInstCount - ((int)rouletteVelocityDelta / 2));

        //Movement system
        while (true)
        {
            // SmoothStep with t = delta * deltaTime moves the velocity part of the way toward zero
            // each step, so the strip slows smoothly.
            currentRouletteVelocity = Mathf.SmoothStep(currentRouletteVelocity, 0, rouletteVelocityDelta * Time.deltaTime);
            rouletteContent.transform.Translate(new Vector2(currentRouletteVelocity, 0) * Time.deltaTime);


            // The loop ends once speed falls below 0.1, and the remaining motion is dropped.
            if (-currentRouletteVelocity < .1f)
            {
                break;
            }
            yield return new WaitForFixedUpdate();
        }
        group.interactable = true;
        CheckBetStatus();
    }

    void CheckBetStatus()
    {
        // The plate whose collider the upward ray from the center line hits is the result. If
        // nothing is hit, there is no payout or history entry. The stakes, already taken from
        // Balance, are still cleared by PrepareNewGame.
        RaycastHit2D ray = Physics2D.Raycast(centerLine.transform.localPosition, Vector2.up);
        int payout = 0;
        if (ray.collider != null)
        {
            RoulettePlate plate = ray.collider.GetComponent<RoulettePlate>();
            // The payout includes the stake: 100 on Green returns 1400 and 100 on Red returns 200.
            // A winning color with no stake gives 0 and no XP.
            payout = bets[plate.betType] * (plate.betType == 0 ? 14 : 2);
            Balance += payout;
            if (payout != 0) Game_Data.data.XP += gm.rank.XPForRoulette;

            //Last bets list
            AddInBetsList(plate);

        }
        gm.audioSource.PlayOneShot(Game_Data.gm.aud.rouletteModeEnd);
        PrepareNewGame();
    }

    void AddInBetsList(RoulettePlate plate)
    {
        // Removes the oldest entry first so the history never exceeds lastBetListCount.
        if (lastBetInst.Count >= lastBetListCount)
        {
            Destroy(lastBetInst[0].gameObject);
            lastBetInst.RemoveAt(0);
        }
        RoulettePlate newPlate = Instantiate(lastBetPrefab, lastBetContent.transform, false).GetComponent<RoulettePlate>();
        newPlate.plateImg.color = plate.plateImg.color;
        newPlate.numberOfPlate = plate.numberOfPlate;
        lastBetInst.Add(newPlate);
    }
    void PrepareNewGame()
    {
        bets = new int[3];
        for (int i = 0; i < bets.Length; i++)
        {
            betCountTexts[i].text = "0";
        }
        betCount = 0;
        betAmount = int.Parse(betInput.text);

        spinBttn.interactable = false;
        backBttn.interactable = true;

        // Layout components are switched off so that destroying plates doesn't reflow the strip
        // before the position correction.
        rouletteSizeFitter.enabled = false;
        rouletteGrid.enabled = false;
        // Counts the cells travelled since the saved start, minus delta as a margin of plates
        // kept. For example, start x 0, current x -1000, cell width 100 and delta 5 give ceil(10 -
        // 5) = 5 plates removed.
        int moves = Mathf.CeilToInt((defaultRoulettePos.x - rouletteContent.transform.localPosition.x) / rouletteGrid.cellSize.x - rouletteVelocityDelta);
        for (int i = 0; i < moves; i++) Destroy(rouletteInst[i].gameObject);
        rouletteInst.RemoveRange(0, moves);

        // Shifts the content right by the removed width, so the remaining plates keep their screen
        // place once the grid lays out again. Five removed cells of width 100 move it by 500.
        rouletteContent.transform.localPosition = new Vector2(rouletteContent.transform.localPosition.x + (rouletteGrid.cellSize.x * moves), rouletteContent.transform.localPosition.y);

        rouletteGrid.enabled = true;
        rouletteSizeFitter.enabled = true;
        gm.LoadProfileInfo(false);

    }
    public void WriteBetAmount(string text)
    {
        // Empty, unreadable (a lone minus, too many digits) or negative input becomes 0.
        if(string.IsNullOrEmpty(text) || !int.TryParse(text, out int currentValue) || currentValue < 0)
        {
            betInput.text = "0";
            betAmount = 0;
            return;
        }
        // A bet above Balance is rejected, and the field reverts to the last accepted betAmount.
        if (currentValue > Balance)
        {
            gm.OpenAlertWindow("INCORRECT BET", "Your bet exceeds the number of coins that you have.", false);
            betInput.text = betAmount.ToString();
        }
        else betAmount = currentValue;
    }
    /// <summary>
    /// value is a code: 1 doubles, 2 halves with integer division (so 1 becomes 0), and 3 sets the
    /// whole Balance. Any other value is added, so 10 turns 50 into 60. A result above Balance
    /// shows an alert and leaves betAmount unchanged.
    /// </summary>
    public void BetCalcBttn(int value)
    {
        int currentAmount = betAmount;
        switch (value)
        {
            case 1: currentAmount *= 2; break;
            case 2: currentAmount /= 2; break;
            case 3: currentAmount = Balance; break;
            default: currentAmount += value; break;
        }
        if (currentAmount <= Balance)
        {
            betAmount = currentAmount;
            betInput.text = betAmount.ToString();
        }
        else
        {
            gm.OpenAlertWindow("INCORRECT BET", "Your bet exceeds the number of coins that you have.", false);
        }
    }
    //Place bet if correct
    public void PlaceBetBttn(int id)
    {
        // Checks run in this order: zero amount, a third color, too little Balance, then the
        // per-color cap. maxBet limits a color's total stake: with maxBet 1000, 800 already on the
        // color and betAmount 300, the total of 1100 is rejected.
        int currentAmount = bets[id] + betAmount;
        if (betAmount == 0)
        {
            gm.OpenAlertWindow("INCORRECT BET", "Your bet equals to zero.", false);
            return;
        }
        // A color that already holds a stake can still be raised when two colors are taken.
        if (betCount >= 2 && bets[id] == 0)
        {
            gm.OpenAlertWindow("INCORRECT BET", "The maximum number of colors to bet - 2.", false);
            return;
        }
        if (Balance < betAmount)
        {
            gm.OpenAlertWindow("INCORRECT BET", "Not enough coins to bet.", false);
            return;
        }
        if (currentAmount > maxBet)
        {
            gm.OpenAlertWindow("INCORRECT BET", "Max bet: " + maxBet + " coins.\nYour bet: " + currentAmount + " coins.", false);
            return;
        }

        if (bets[id] == 0) betCount++;
        spinBttn.interactable = true;
        bets[id] += betAmount;
        betCountTexts[id].text = bets[id].ToString();
        // The stake leaves Balance at once, and the back button stays disabled until
        // PrepareNewGame re-enables it.
        Balance -= betAmount;
        backBttn.interactable = false;
    }

    /// <summary>
    /// Reads and writes the shared save data, and every write also refreshes the balance label.
    /// </summary>
    int Balance
    {
        get { return Game_Data.data.coins; }
        set
        {
            Game_Data.data.coins = value;
            balanceText.text = string.Format("BALANCE: {0}", value);
        }
    }

    Color GetPlateColor(betsTypes type)
    {
        Color newColor = new Color();
        switch (type)
        {
            case betsTypes.Green: newColor = new Color32(46, 204, 113, 255); break;
            case betsTypes.Red: newColor = new Color32(235, 75, 75, 255); break;
            case betsTypes.Black: newColor = new Color32(55, 55, 55, 255); break;
        }
        return newColor;
    }
}
