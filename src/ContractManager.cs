/*
 * Runs a trade-up screen: weapons of the rarity selected in the inventory appear as paged preview
 * buttons, and the player moves them into a fixed grid. When the grid holds exactly ten, a
 * coroutine types out a scripted exchange, waits for accept or cancel, then rolls one weapon of
 * the next rarity from a case used in the grid. OpenContract must run first, because it caches gm
 * and builds the preview list every later method reads. weaponPreviews, weaponPreviewsGridCheck
 * and weaponsIndexes are shared state kept in step by AddWeaponToContract and
 * RemoveWeaponFromContract. Showing the result removes the traded weapons from Game_Data; the
 * player then keeps or sells the new one, and CloseContract tears the screen down.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class ContractManager : MonoBehaviour
{
    public GameObject window;
    public GameObject content;
    public GameObject weaponInvPreviewPrefab;

    public GameObject weaponsPreviewsPan;
    /// <summary>
    /// Grid slots filled by index through weaponPreviewsGridCheck; CalculateContract, typewriteText
    /// and RemoveWeaponsForTrade walk every entry of this array.
    /// </summary>
    public GameObject[] weaponsPreviewsGrid;
    public Text weaponsCountInGridText;
    public Button nextPageBttn, previousPageBttn;
    public Button makeOutBttn;
    /// <summary>
    /// Previews shown per page, and also how many grid slots can be claimed, because
    /// weaponPreviewsGridCheck is created with this many entries.
    /// </summary>
    public int weaponsCountOnPage;

    [Header("Make Out Window")]
    public GameObject makeOutWindow;
    public Text makeOutText;
    public Button acceptBttn;
    public Button cancelBttn;
    public Button skipBttn;

    [Header("Traded Weapon Window")]
    public GameObject tradedWeaponWindow;
    public Text tradedWeaponName, tradedWeaponCost;
    public Image tradedWeaponImg;

    [Header("Collection Info Window")]
    public GameObject collectionWindow;
    public Image caseImg;
    public Text collectionWeaponsText;
    public Text collectionNameText;

    /// <summary>
    /// Zero-based page index, reset to 0 on each load and moved only by switchContractInvPage.
    /// </summary>
    private int currentPage;

    /// <summary>
    /// Backing field of Contract_WeaponsCountInGrid; assign through the property so the counter
    /// text and make-out button follow.
    /// </summary>
    private int weaponsCountInGrid;

    /// <summary>
    /// Copied into defaultMessageTime and weaponMessagesTime at the start of each ContractAction,
    /// so a skip that zeroes the copies lasts only for one contract.
    /// </summary>
    public const float defaultMessageTimeConst = 1f;
    public const float weaponMessagesTimeConst = 0.5f;
    private float defaultMessageTime;
    private float weaponMessagesTime;

    /// <summary>
    /// Rarity of the inventory weapon selected when the contract opened; CalculateContract rolls
    /// one step above it.
    /// </summary>
    private WeaponRarity currentRarity;
    /// <summary>
    /// Set by CalculateContract and read by ShowTradedWeapon, GetTradedWeapon and SellTradedWeapon.
    /// </summary>
    private CaseWeapons tradedWeapon;

    //Для рандомного крафта (Все оружие определённой редкости из открытых кейсов)
    private List<GameObject> weaponPreviews;

    /// <summary>
    /// -1 means no answer yet; ContractAction waits while it stays -1, treats 0 as cancel and any
    /// other value as accept.
    /// </summary>
    private int contractAcceptState = -1;

    /// <summary>
    /// Typed before the accept prompt; entries starting with '#' are swapped for generated text in
    /// typewriteText.
    /// </summary>
    private readonly string[] contractAction1Text = {
        "Connecting with Gaben Contracts Server...",
        "Connected!",
        "Loading user account information...",
        "#LOGIN",
        "Sending an trade request...",
        "Are you sure you want to exchange these weapons?"
    };
    /// <summary>
    /// Typed after acceptance; the "#RECEIVED" entry triggers CalculateContract, so the roll
    /// happens while this list is being typed.
    /// </summary>
    private readonly string[] contractAction2Text = {
        "User has confirmed the contract!",
        "Weapons count: 10...",
        "Checking weapons status:",
        "#WEAPONS",
        "Weapons Send Succesful!",
        "Waiting for a response from the Gaben Contracts Server...",
        "You are received...",
        "#RECEIVED"
    };

    /// <summary>
    /// Inventory dictionary keys of the weapons now in the grid, in the order added;
    /// RemoveWeaponsForTrade deletes these keys.
    /// </summary>
    private List<int> weaponsIndexes;

    //Сетка для крафта
    private List<bool> weaponPreviewsGridCheck;

    /// <summary>
    /// Cached by OpenContract; every other method reads it.
    /// </summary>
    private GameManager gm;

    public void OpenContract()
    {
        gm = Game_Data.gm;
        gm.inventory.window.SetActive(false);
        window.SetActive(true);
        gm.currentActiveWindow = window;
        LoadContractInventory();
    }

    /// <summary>
    /// Returns to the inventory and discards this session's previews and grid contents; the grid
    /// flags are rebuilt by the next LoadContractInventory.
    /// </summary>
    public void CloseContract()
    {
        gm.inventory.Open();

        foreach (var item in weaponPreviews)
            Destroy(item);

        weaponPreviews = null;

        // ClearContractWeaponsGrid sets the counter to 0 through the property, which already
        // disables makeOutBttn.
        ClearContractWeaponsGrid();
        makeOutBttn.interactable = false;

        gm.menu.bombParticleSystem.SetActive(false);
    }

    //Загружает все открытые ранее кейсы в окно Contract. Кейсы идут только той же редкости, что выбрана в Inventory
    //Пример: Если мы открывали мнво кейсов, и среди них все синие, а у Inventory выбираем Yellow,
    //то в окне Contract мы получим нетронутый список неповторяющихся Yellow оружий из всех открытых нами кейсов.
    private void LoadContractInventory()
    {
        // Cleared so keys from an earlier contract are not deleted by RemoveWeaponsForTrade.
        weaponsIndexes = new List<int>();

        // Entry i is the case weapon behind the inventory weapon at position i, giving
        // SortingByRarityList an array parallel to weaponsKeys.
        var weapons = new CaseWeapons[Game_Data.data.weapons.Count];
        for (int i = 0; i < weapons.Length; i++)
        {
            weapons[i] =
                gm.cases[Game_Data.GetWeaponByIndex(i).caseID].weapons[Game_Data.GetWeaponByIndex(i).weaponID];
        }

        //Сортировка списка всех открытых оружий по редкости
        var weaponsList = gm.SortingByRarityList(weapons);

        //Получение текущей выбранной нами редкости
        currentRarity = gm.cases[gm.inventory
            .weaponPreviews[gm.inventory.selectedIndex].weaponInfo.caseInfo.caseID].weapons[
            gm.inventory.weaponPreviews[gm.inventory.selectedIndex].weaponInfo.caseInfo.weaponID].rarity;

        //Создание превьюшек оружий (сколько оружий одного цвета открыли, столько и создаётся превьюшек)
        weaponPreviews = new List<GameObject>(new GameObject[weaponsList[(int)currentRarity].Count]);
        // New, all-false grid flags for this session.
        weaponPreviewsGridCheck = new List<bool>(new bool[weaponsCountOnPage]);
        currentPage = 0;

        var m = 0;
        var n = 0;
        for (var i = 0; i < weaponPreviews.Count; i++)
        {
            weaponPreviews[i] = Instantiate(weaponInvPreviewPrefab, content.transform, false);

            var weaponPrev = gm.TakeWeaponPreviewDataC(weaponPreviews[i]);
            // The sorted entry is used as an inventory position: it picks the saved case/weapon
            // pair through GetWeaponByIndex and, below, the stable key through weaponsKeys.
            weaponPrev.weaponInfo.caseInfo = Game_Data.GetWeaponByIndex(weaponsList[(int)currentRarity][i]);
            weaponPrev.image.sprite = gm.cases[weaponPrev.weaponInfo.caseInfo.caseID].weapons[weaponPrev.weaponInfo.caseInfo.weaponID]
                .sprite;

            // contractSpawnID starts equal to the list position; AddWeaponToContract removes by
            // it, so the two must stay equal.
            weaponPrev.contractSpawnID = i;
            // The key, not the position, is kept because positions shift when other inventory
            // weapons are removed.
            weaponPrev.weaponIndex = Game_Data.data.weaponsKeys[weaponsList[(int)currentRarity][i]];

            if (m >= weaponsCountOnPage)
            {
                n++;
                m = 0;
            }

            m++;
        }

        // Shows page 0 and sets the paging buttons.
        switchContractInvPage();
    }

    /// <summary>
    /// Swaps the contract window for a window listing every weapon in the clicked preview's case,
    /// sorted by rarity and coloured by it.
    /// </summary>
    public void ShowCollectionInfo(WPreviewContract weapon)
    {
        window.SetActive(false);
        collectionWindow.SetActive(true);
        gm.currentActiveWindow = collectionWindow;

        collectionWeaponsText.text = null;
        collectionNameText.text =
            gm.cases[weapon.weaponInfo.caseInfo.caseID].name.ToUpper() + " COLLECTION";

        //Вывод всех оружий с кейса, но сортировка по редкости
        var indexes = gm.SortingByRarity(gm.cases[weapon.weaponInfo.caseInfo.caseID].weapons);
        // Counts Yellow weapons, which are not listed by name.
        var r = 0;
        for (var i = 0; i < indexes.Length; i++)
        {
            var c = gm.cases[weapon.weaponInfo.caseInfo.caseID].weapons[indexes[i]];
            var col = gm.getColorHEX(c.rarity);

            // The Yellow summary is appended only when a Yellow weapon sits at the final position;
            // with 12 weapons whose last two sorted entries are Yellow, r reaches 2 at i = 11 and
            // the text reads AND 2 VERY RARE ITEMS...
            if (c.rarity == WeaponRarity.Yellow)
            {
                r++;
                if (i == gm.cases[weapon.weaponInfo.caseInfo.caseID].weapons.Length - 1)
                    collectionWeaponsText.text += "<color=" + col + ">" + "AND " + r + " VERY RARE ITEMS..." +
                                                  "</color>";
            }
            else
            {
                collectionWeaponsText.text +=
                    "<color=" + col + ">" + c.name.ToUpper() + "</color>" + "\n";
            }
        }

        caseImg.sprite = gm.cases[weapon.weaponInfo.caseInfo.caseID].sprite;
    }

    public void CloseCollectionInfo()
    {
        window.SetActive(true);
        collectionWindow.SetActive(false);
        gm.currentActiveWindow = window;
    }

    //При нажатии на оружия из инвентаря в соответствующее окно, добавляется оружие из Case 0-9 (всего 10 слотов)
    public void AddWeaponToContract(WPreviewContract weapon)
    {
        // Claims the first free grid slot in index order; weaponPrev stays null when every flag is
        // true.
        WPreviewContract weaponPrev = null;
        for (var i = 0; i < weaponPreviewsGridCheck.Count; i++)
            if (!weaponPreviewsGridCheck[i])
            {
                weaponPrev = gm.TakeWeaponPreviewDataC(weaponsPreviewsGrid[i]);
                weaponPreviewsGridCheck[i] = true;

                weaponPrev.contractGridID = i;

                // The property setter refreshes the counter text and enables make-out at exactly
                // 10.
                Contract_WeaponsCountInGrid++; //Колличество оружия в слотах для крафта
                break; //Добавляет без разбоуд в первый пустой слот
            }

        // Full grid: the clicked preview goes back under content and nothing else changes.
        if (weaponPrev == null)
        {
            gm.OpenAlertWindow("CONTRACT", "Contract slots is full!", false);
            weapon.gameObject.transform.SetParent(content.transform);
            return;
        }

        weaponPrev.image.sprite = weapon.image.sprite;
        weaponPrev.GetComponent<Button>().interactable = true;

        weaponPrev.weaponInfo = weapon.weaponInfo;

        // The slot keeps the preview's spawn ID and inventory key; the key is what later leaves
        // the inventory.
        weaponPrev.contractSpawnID = weapon.contractSpawnID;
        weaponPrev.weaponIndex = weapon.weaponIndex;

        weaponsIndexes.Add(weapon.weaponIndex);

        // The preview is dropped from the list by its spawn ID, then every later ID is
        // decremented; with IDs 0 to 4 and ID 2 removed, 3 and 4 become 2 and 3, keeping ID equal
        // to position.
        Destroy(weapon.gameObject);
        weaponPreviews.RemoveAt(weaponPrev.contractSpawnID);
        foreach (GameObject preview in weaponPreviews)
        {
            if (gm.TakeWeaponPreviewDataC(preview).contractSpawnID > weaponPrev.contractSpawnID)
                gm.TakeWeaponPreviewDataC(preview).contractSpawnID -= 1;
        }

        // Redraws the current page because the list shrank.
        switchContractInvPage();
    }

    //Удаление оружия из крафта, возврат его в контракт
    public void RemoveWeaponFromContract(WPreviewContract weapon)
    {
        // Rebuilds a preview for the slot's weapon at the end of weaponPreviews; its spawn ID is
        // the count before the add, which is its new position.
        var obj = Instantiate(weaponInvPreviewPrefab, content.transform, false);

        var weaponPrev = gm.TakeWeaponPreviewDataC(obj);
        weaponPrev.weaponInfo.caseInfo = weapon.weaponInfo.caseInfo;
        weaponPrev.image.sprite = weapon.image.sprite;

        weaponPrev.contractSpawnID = weaponPreviews.Count;
        weaponPrev.weaponIndex = weapon.weaponIndex;

        // Keys are unique in the inventory, so Remove drops exactly this weapon's entry.
        weaponsIndexes.Remove(weapon.weaponIndex);

        // Frees the slot recorded in contractGridID when it was filled.
        weaponPreviewsGridCheck[weapon.contractGridID] = false;
        weaponPreviews.Add(obj);

        // The slot is blanked and made unclickable; its remaining fields are overwritten when it
        // is filled again.
        weapon.image.sprite = null;
        weapon.GetComponent<Button>().interactable = false;

        Contract_WeaponsCountInGrid -= 1;

        switchContractInvPage();
    }

    //Количество оружия в сетке ContractGrid
    private int Contract_WeaponsCountInGrid
    {
        get => weaponsCountInGrid;

        // Every assignment rewrites the "WEAPONS N/10" text and enables makeOutBttn only when the
        // count is exactly 10.
        set
        {
            weaponsCountInGrid = value;
            weaponsCountInGridText.text = "WEAPONS\n" + $"{weaponsCountInGrid}/10";

            makeOutBttn.interactable = weaponsCountInGrid == 10;
        }
    }

    /// <summary>
    /// Blanks each grid slot's sprite and button and zeroes the counter; weaponPreviewsGridCheck is
    /// left as is.
    /// </summary>
    private void ClearContractWeaponsGrid()
    {
        foreach (var item in weaponsPreviewsGrid)
        {
            var weapon = gm.TakeWeaponPreviewDataC(item);

            weapon.image.sprite = null;
            item.GetComponent<Button>().interactable = false;
        }

        Contract_WeaponsCountInGrid = 0;
    }

    /// <summary>
    /// Hides the contract window, starts the scripted exchange and turns the particle effect on;
    /// the cancel path in ContractAction turns it off again.
    /// </summary>
    public void MakeOutContract()
    {
        makeOutWindow.SetActive(true);
        window.SetActive(false);
        gm.currentActiveWindow = makeOutWindow;

        StartCoroutine(ContractAction());

        gm.menu.bombParticleSystem.SetActive(true);
    }

    /// <summary>
    /// Called with 0 for cancel or another value for accept; any value except -1 ends the wait in
    /// ContractAction.
    /// </summary>
    public void ContractState(int state)
    {
        contractAcceptState = state;
    }

    private System.Collections.IEnumerator ContractAction()
    {
        // Reset each run so an answer from a previous contract cannot pass the wait.
        contractAcceptState = -1;
        makeOutText.text = null;

        // Restores pauses that SkipContract may have zeroed last time.
        defaultMessageTime = defaultMessageTimeConst;
        weaponMessagesTime = weaponMessagesTimeConst;

        acceptBttn.gameObject.SetActive(true);
        skipBttn.gameObject.SetActive(false);

        // Disabled until the first script is typed, so no answer can arrive before the question
        // appears.
        acceptBttn.interactable = false;
        cancelBttn.interactable = false;

        for (var i = 0; i < contractAction1Text.Length; i++)
            yield return StartCoroutine(typewriteText(contractAction1Text[i]));

        acceptBttn.interactable = true;
        cancelBttn.interactable = true;

        yield return new WaitWhile(() => contractAcceptState == -1);

        // Cancel returns to the contract window with the grid untouched.
        if (contractAcceptState == 0)
        {
            makeOutWindow.SetActive(false);
            window.SetActive(true);
            gm.currentActiveWindow = window;
            gm.menu.bombParticleSystem.SetActive(false);
            yield break;
        }

        // After acceptance the accept button is replaced by skip, and cancel stays disabled.
        acceptBttn.gameObject.SetActive(false);
        skipBttn.gameObject.SetActive(true);

        cancelBttn.interactable = false;
        skipBttn.interactable = true;

        for (var i = 0; i < contractAction2Text.Length; i++)
            yield return StartCoroutine(typewriteText(contractAction2Text[i]));

        ShowTradedWeapon();
    }

    /// <summary>
    /// Appends one script entry character by character, one character per physics step, pausing
    /// weaponMessagesTime after each newline and defaultMessageTime after the entry.
    /// </summary>
    private System.Collections.IEnumerator typewriteText(string text)
    {
        // Tokens starting with '#' are replaced by generated text; an unknown token is typed as is
        // without the "> " prefix, and ordinary lines get that prefix.
        switch (text[0])
        {
            //Вывод всех оружий, чтобы игрок убедился в том, что мы ничего ему не подменили.
            //Это относится к способам, которыми пользуется бот CS:GO Lotto
            case '#' when text == "#WEAPONS":
            {
                // Builds one "> NAME <" line per grid slot; the newline after each triggers the
                // per-weapon pause.
                text = null;
                foreach (var item in weaponsPreviewsGrid)
                {
                    var weaponPrev = gm.TakeWeaponPreviewDataC(item);
                    text += "> " + gm.cases[weaponPrev.weaponInfo.caseInfo.caseID]
                                .weapons[weaponPrev.weaponInfo.caseInfo.weaponID]
                                .name.ToUpper() + " <";
                    text += "\n";
                }

                break;
            }
            case '#' when text == "#RECEIVED":
                // The roll runs here so its name can be typed straight away.
                CalculateContract();
                text = "> " + tradedWeapon.name.ToUpper() + " <";
                break;
            case '#' when text == "#LOGIN":
                text = "> " + "Logined User: " + Game_Data.data.playerName + "...";
                break;
            case '#':
                break;
            default:
                makeOutText.text += "> ";
                break;
        }

        foreach (var s in text)
        {
            makeOutText.text += s;
            // A new sound starts only when none is playing, so one click sound spans several
            // characters.
            if (!gm.audioSource.isPlaying)
                gm.audioSource.PlayOneShot(gm.aud.contractTypeTextSound);

            if (s == '\n')
            {
                gm.audioSource.Stop();
                yield return new WaitForSeconds(weaponMessagesTime);
            }

            yield return new WaitForFixedUpdate();
        }

        makeOutText.text += "\n";

        gm.audioSource.Stop();
        yield return new WaitForSeconds(defaultMessageTime);
    }

    /// <summary>
    /// Picks the case of a random grid slot, so a case filling 7 of 10 slots is chosen 70% of the
    /// time, then picks uniformly among that case's weapons of the next rarity.
    /// </summary>
    private void CalculateContract()
    {
        var caseIDsList = new List<int>(new int[weaponsPreviewsGrid.Length]);
        var tradedRarity = WeaponRarity.Blue;

        //Заполняем IDs кейсов с оружий слотов ContractGrid
        for (var i = 0; i < weaponsPreviewsGrid.Length; i++)
        {
            var weaponPrev = gm.TakeWeaponPreviewDataC(weaponsPreviewsGrid[i]);

            caseIDsList[i] = weaponPrev.weaponInfo.caseInfo.caseID;
            // The same value every pass: one rarity above currentRarity.
            tradedRarity = currentRarity + 1;
        }

        var randomCaseID = caseIDsList[UnityEngine.Random.Range(0, caseIDsList.Count)];
        var weaponsList = gm.SortingByRarityList(gm.cases[randomCaseID].weapons);
        // weaponsList is indexed by rarity number and holds weapon IDs of that rarity within the
        // chosen case.
        var randomWeaponID = weaponsList[(int)tradedRarity][UnityEngine.Random.Range(0, weaponsList[(int)tradedRarity].Count)];

        tradedWeapon = gm.cases[randomCaseID].weapons[randomWeaponID];

        // Records the origin so GetTradedWeapon can add the weapon to the inventory.
        tradedWeapon.caseInfo.caseID = randomCaseID;
        tradedWeapon.caseInfo.weaponID = randomWeaponID;
    }

    private void ShowTradedWeapon()
    {
        tradedWeaponImg.sprite = tradedWeapon.sprite;
        tradedWeaponName.text = tradedWeapon.name.ToUpper();
        tradedWeaponName.color = gm.getColor(tradedWeapon.rarity);

        // Formats the cost as currency with two decimals in the current culture.
        tradedWeaponCost.text = $"{tradedWeapon.cost:C2}";

        tradedWeaponWindow.SetActive(true);
        makeOutWindow.SetActive(false);
        gm.currentActiveWindow = tradedWeaponWindow;

        // Rarities below Pink get the ordinary drop sound.
        if (tradedWeapon.rarity < WeaponRarity.Pink)
            gm.audioSource.PlayOneShot(gm.aud.defaultWeaponDrop);
        else
            gm.audioSource.PlayOneShot(gm.aud.rarityWeaponDrop);

        // The traded weapons leave the inventory as soon as the result is shown, before the player
        // chooses to keep or sell.
        RemoveWeaponsForTrade();

        //Добавление опыта за крафт
        Game_Data.data.XP += gm.rank.XPForContract;
    }

    /// <summary>
    /// Deletes one key from weaponsIndexes, in the order added, for each grid slot.
    /// </summary>
    private void RemoveWeaponsForTrade()
    {
        for (int i = 0; i < weaponsPreviewsGrid.Length; i++)
        {
            Game_Data.RemoveWeaponByKey(weaponsIndexes[i]);
        }
    }

    /// <summary>
    /// Zeroes both pauses for the rest of the running ContractAction; characters still wait one
    /// physics step each.
    /// </summary>
    public void SkipContract()
    {
        defaultMessageTime = 0;
        weaponMessagesTime = 0;

        skipBttn.interactable = false;
    }

    //Принять полученное ранее оружие
    public void GetTradedWeapon()
    {
        Game_Data.AddWeapon(tradedWeapon.caseInfo);

        tradedWeaponWindow.SetActive(false);
        CloseContract();

        gm.LoadProfileInfo();
    }

    //Продать полученное ранее оружие
    public void SellTradedWeapon()
    {
        // Selling credits the cost instead of adding the weapon.
        Game_Data.data.money += tradedWeapon.cost;
        gm.audioSource.PlayOneShot(gm.aud.sellSound);

        tradedWeaponWindow.SetActive(false);
        CloseContract();

        gm.inventory.Open();

        gm.LoadProfileInfo();
    }

    //Колличество выводимых превью оружий за раз
    public void switchContractInvPage(int switchID = 0)
    {
        // switchID is added to the page index; the default 0 just redraws.
        currentPage += switchID;

        previousPageBttn.interactable = currentPage - 1 >= 0;
        // Next stays enabled while a later page holds items; 25 previews at 10 per page gives 2.5,
        // so pages 0 and 1 enable it and page 2 does not.
        nextPageBttn.interactable = currentPage + 1 < (float)weaponPreviews.Count / weaponsCountOnPage;

        foreach (var item in weaponPreviews) if (item != null) item.SetActive(false);

        // First list index of the page; page 2 at 10 per page shows indices 20 to 29.
        var k = weaponsCountOnPage * currentPage;

        // Indices past the end of the list throw and the catch ignores them, so the last page
        // shows only what remains.
        for (var i = 0; i < weaponsCountOnPage; i++)
            try
            {
                weaponPreviews[k + i].SetActive(true);
            }
            catch
            {
            }
    }
}
