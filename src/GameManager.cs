/*
 * Central menu controller. Awake collects the sibling game-mode components, builds one button per
 * configured case and loads the save data. Start then shows either the nickname prompt or the
 * saved profile. Weapons are stored as caseID/weaponID index pairs into
 * cases[caseID].weapons[weaponID], and every cost, sale and preview here resolves them that way.
 * currentActiveWindow records the panel that is on screen: alert and drop windows hide it and
 * later reactivate it, so code that switches main panels keeps it current. Progress is written by
 * Game_Data.Save on quit, on pause and before the consent scene loads.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.SceneManagement;

/// <summary>
/// The attribute makes Unity add an AudioSource, which GetComponents stores in audioSource for
/// every sound played here.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class GameManager : MonoBehaviour
{
    [Header("Other Settings")]
    [Tooltip("How many weapons will be generated in roulette?")]
    [Range(20,100)]
    public int caseRouletteWeaponsCount;

    [Tooltip("Minimum value of roulette speed decrease. Random Range Min Value.")]
    public float rouletteVelocityDeltaMin;

    [Tooltip("Maximum value of roulette speed decrease. Random Range Max Value.")]
    public float rouletteVelocityDeltaMax;

    [Tooltip("Initial roulette speed.")]
    public float defaultRouletteSpeed;

    /// <summary>
    /// Percent of the catalogue cost paid for a sale from the alert window: AlertWindow_SellWeapon
    /// computes cost / 100 * value, so a cost of 20 at 80 pays 16.
    /// </summary>
    [Tooltip("Percentage of player for selling weapon.")]
    public float CostPercentageToSell;
    /// <summary>
    /// Used as a plain multiplier in costOfWeaponsByCoins, not divided by 100: a total of 12.34 at
    /// 10 gives (int)123.4 = 123 coins.
    /// </summary>
    [Tooltip("Percentage of player for deposit weapon to roulette.")]
    public float CostPercentageToDeposit;

    [Header("Bots")]
    public List<Bots> bots;

    [Header("Case Settings")]
    public List<Cases> cases;

    [Header("Menu")]
    public Menu menu;

    [Header("N&A Window")]
    public nickAndAvatarWindow NAWindow;

    [Header("Avatars Window")]
    public AvatarsWindow avatarsWindow;

    [Header("Weapon Drop Window")]
    public WeaponDrop_Window weaponDropWindow;

    [Header("Alert Window")]
    public AlertWindow alertWindow;

    [Header("Audio")]
    public Audio aud;

    [System.Serializable]
    public class Menu
    {
        public GameObject panel;
        public GameObject bttnsPan;
        public GameObject casePan;
        public GameObject casePrefab;
        public GameObject casesContent;
        public GameObject gamesMenuWindow;
        public GameObject bombParticleSystem;

        [Header("Profile Panel")]
        public Image profileImg;
        public Text profileName;
        public Text profileInfo;

        [Header("Quit Window")]
        public GameObject quitWindow;

        /// <summary>
        /// Filled by LoadMenu with one preview per entry of cases, in the same order.
        /// </summary>
        [HideInInspector]
        public GameObject[] casesPreviews;

        [HideInInspector]
        public int currentCaseID;
    }

    [System.Serializable]
    public class nickAndAvatarWindow
    {
        public GameObject window;
        public Button acceptBttn;
        public InputField nicknameField;
        public Image avatarImg;
    }

    [System.Serializable]
    public class AvatarsWindow
    {
        public GameObject window;
        public GameObject content;
        public GameObject avatarPrefab;
        /// <summary>
        /// Indexed by Game_Data.data.avatarID, so a saved ID has to stay below this array's length.
        /// </summary>
        public Sprite[] avatars;
        [HideInInspector]
        public GameObject[] avatarsObjs;
    }

    [System.Serializable]
    public class WeaponDrop_Window
    {
        public GameObject window;
        public Button getBttn;
        public Button sellBttn;
        public Text weaponName;
        public Text weaponCost;
        public Image weaponImg;

        /// <summary>
        /// Set by DropWindow and read later by the get and sell button handlers when they are
        /// clicked.
        /// </summary>
        [HideInInspector]
        public CaseWeapons droppedWeapon;
    }

    [System.Serializable]
    public class AlertWindow
    {
        public GameObject window;
        public GameObject newInvWindow;
        public GameObject backBttn;
        /// <summary>
        /// Its active state records whether the last alert was a sell confirmation;
        /// CloseAlertWindow checks it.
        /// </summary>
        public GameObject sellBttns;
        public Text headText;
        public Text mainText;
    }

    [System.Serializable]
    public class Audio
    {
        public AudioClip rouletteSound;
        public AudioClip defaultWeaponDrop;
        public AudioClip rarityWeaponDrop;
        public AudioClip bttnClickSound;
        public AudioClip bttnClickSound2;
        public AudioClip sellSound;
        public AudioClip contractTypeTextSound;
        public AudioClip jackpotDropSound;
        public AudioClip rouletteStartSound;
        public AudioClip jackpotCleanSound;
        public AudioClip rankUpSound;
        public AudioClip rouletteModeSpin;
        public AudioClip rouletteModeEnd;
        public AudioClip coinFlipStart;
        public AudioClip dailyRewardStart;
        public AudioClip dailyRewardOpenBox;
        public AudioClip minesAreaClear;
        public AudioClip minesAreaWrong;
        public AudioClip minesNewMessage;
    }

    [HideInInspector]
    public Inventory inventory;
    [HideInInspector]
    public RanksSystem rank;
    [HideInInspector]
    public CaseOpener caseOpener;
    [HideInInspector]
    public Marketplace marketplace;
    [HideInInspector]
    public ContractManager contractManager;
    [HideInInspector]
    public JackpotManager jackpotManager;
    [HideInInspector]
    public RouletteManager rouletteManager;
    [HideInInspector]
    public CoinFlipManager cfManager;
    [HideInInspector]
    public DailyReward dailyRewardManager;
    [HideInInspector]
    public MinesManager minesManager;
    /// <summary>
    /// The panel that OpenAlertWindow hides and CloseAlertWindow and the drop handlers reactivate.
    /// If it changes while an alert is open, a different panel comes back.
    /// </summary>
    [HideInInspector]
    public GameObject currentActiveWindow;
    [HideInInspector]
    public AudioSource audioSource;

    #region Base Functions
    /// <summary>
    /// Game_Data.Load has to run here, before Start reads Game_Data.data.playerName.
    /// </summary>
    private void Awake()
    {
        GetComponents();

        LoadMenu();

        Game_Data.Load();
    }

    private void Start()
    {
        // An empty name means no profile was ever accepted, so the nickname and avatar prompt
        // opens instead of the menu.
        if (string.IsNullOrEmpty(Game_Data.data.playerName))
        {
            chooseNicknameAndAvatar();
        }
        else
        {
            // Passing true fills in the rank without calling RankPromoted for the rank loaded from
            // the save.
            LoadProfileInfo(true);
            LoadProfileData();
        }
    }
    #endregion

    /// <summary>
    /// Each manager has to sit on this GameObject; GetComponent returns null for any that is
    /// missing.
    /// </summary>
    private void GetComponents()
    {
        audioSource = GetComponent<AudioSource>();

        inventory = GetComponent<Inventory>();
        rank = GetComponent<RanksSystem>();
        caseOpener = GetComponent<CaseOpener>();
        marketplace = GetComponent<Marketplace>();
        contractManager = GetComponent<ContractManager>();
        jackpotManager = GetComponent<JackpotManager>();
        rouletteManager = GetComponent<RouletteManager>();
        cfManager = GetComponent<CoinFlipManager>();
        dailyRewardManager = GetComponent<DailyReward>();
        minesManager = GetComponent<MinesManager>();
    }

    private void LoadMenu()
    {
        menu.casesPreviews = new GameObject[cases.Count];
        for (int i = 0; i < cases.Count; i++)
        {
            // Passing false for worldPositionStays keeps the prefab's local layout under the
            // content object.
            menu.casesPreviews[i] = Instantiate(menu.casePrefab, menu.casesContent.transform, false);
            Preview preview = menu.casesPreviews[i].GetComponent<Preview>();
            preview.objName.text = cases[i].name.ToUpper() + " CASE";
            preview.objImage.sprite = cases[i].sprite;
            preview.id = i;
            // preview is declared inside the loop, so each lambda captures its own instance and
            // id. caseOpener is read when the button is clicked, not when the listener is added.
            preview.gameObject.GetComponent<GameButton>().onClick.AddListener(() =>
            {
                caseOpener.ChooseCase(preview.id);
            });
        }

        currentActiveWindow = menu.panel;
    }

    #region Profile Settings

    public void chooseNicknameAndAvatar()
    {
        NAWindow.window.SetActive(true);

        menu.panel.SetActive(false);

        currentActiveWindow = NAWindow.window;

        // Prefills the current name, which is empty on first run, so the same window also serves
        // for editing the profile from the menu.
        NAWindow.nicknameField.text = Game_Data.data.playerName;

        ShowMiniTutorial();
    }

    public void checkNickname()
    {
        // Accept is enabled only for three or more characters: "Al" leaves it disabled, "Ali"
        // enables it.
        NAWindow.acceptBttn.interactable = !string.IsNullOrEmpty(NAWindow.nicknameField.text) && NAWindow.nicknameField.text.Length > 2;
    }

    public void acceptProfile()
    {
        // The name only changes the in-memory data; it reaches storage at the next Game_Data.Save.
        Game_Data.data.playerName = NAWindow.nicknameField.text;
        LoadProfileData();

        NAWindow.window.SetActive(false);
        menu.panel.SetActive(true);
        currentActiveWindow = menu.panel;
    }

    public void openAvatarsWindow()
    {
        avatarsWindow.window.SetActive(true);
        NAWindow.window.SetActive(false);

        // The avatar buttons are rebuilt on every open and destroyed on close, so repeated opens
        // do not stack duplicates.
        LoadAvatars();
    }

    public void closeAvatarsWindow()
    {
        avatarsWindow.window.SetActive(false);
        NAWindow.window.SetActive(true);

        ClearAvatars();
    }

    /// <summary>
    /// Reached only from the listeners added in LoadAvatars; id is the index into
    /// avatarsWindow.avatars.
    /// </summary>
    private void selectAvatar(int id)
    {
        Game_Data.data.avatarID = id;

        LoadProfileData();

        closeAvatarsWindow();
    }

    private void LoadProfileData()
    {
        // Updates both the prompt's preview image and the menu profile image, so the two stay in
        // step after a change.
        NAWindow.avatarImg.sprite = avatarsWindow.avatars[Game_Data.data.avatarID];

        menu.profileImg.sprite = avatarsWindow.avatars[Game_Data.data.avatarID];
        menu.profileName.text = Game_Data.data.playerName;
    }

    public void LoadProfileInfo(bool start = false)
    {
        //profile info
        menu.profileInfo.text = string.Format("{0} WEAPONS\nCOST: {1:C2}\nOPENED: {2} CASES\nMONEY: {3:C2}", Game_Data.data.weapons.Count, costOfWeapons(Game_Data.GetListOfWeapons().ToArray()), Game_Data.data.openedCases, Game_Data.data.money);

        // The previous rank is kept so that a change can be detected after it is recomputed.
        int currentRankID = rank.rankID;

        // Picks the index i with ranks[i].XP <= XP < ranks[i+1].XP, and the last index once the
        // loop reaches it. With thresholds 0, 100, 300, an XP of 150 gives rank 1, and 500 fails
        // both ranges and lands on rank 2.
        for (int i = 0; i < rank.ranks.Length; i++)
        {
            if (i+1 > rank.ranks.Length - 1)
            {
                rank.rankID = i;
                break;
            }
            else if (Game_Data.data.XP >= rank.ranks[i].XP && Game_Data.data.XP < rank.ranks[i+1].XP)
            {
                rank.rankID = i;
                break;
            }
        }

        // Promotion effects play only for a change found after startup, such as after a sale or a
        // drop.
        if (rank.rankID != currentRankID && !start)
        {
            rank.RankPromoted();
        }

        rank.RankNameText.text = rank.ranks[rank.rankID].name.ToUpper();
        rank.rankImg.sprite = rank.ranks[rank.rankID].img;
        // At the last rank there is no next threshold, so "MAX " is shown in its place.
        rank.XPText.text = string.Format("{0}XP/{1}XP", Game_Data.data.XP, rank.rankID + 1 > rank.ranks.Length - 1 ? "MAX " : rank.ranks[rank.rankID + 1].XP.ToString());
        rank.NextRankText.text = rank.rankID + 1 > rank.ranks.Length - 1 ? "EMPTINESS" : rank.ranks[rank.rankID + 1].name.ToUpper();

        if (rank.rankID + 1 > rank.ranks.Length - 1)
        {
            rank.XPCircle.fillAmount = 1;
        }
        else
        {
            // The fill is progress between the current and next thresholds. With thresholds 100
            // and 300 and 150 XP, maxValue is 200 and value is (200 - 150) / 200 = 0.25.
            float maxValue = rank.ranks[rank.rankID + 1].XP - rank.ranks[rank.rankID].XP;

            float value = (maxValue - (rank.ranks[rank.rankID + 1].XP - Game_Data.data.XP)) / (maxValue);

            rank.XPCircle.fillAmount = value;
        }
    }

    private void ClearAvatars()
    {
        foreach (GameObject item in avatarsWindow.avatarsObjs)
        {
            Destroy(item);
        }

        // Nulled so the next LoadAvatars builds a fresh array.
        avatarsWindow.avatarsObjs = null;
    }

    private void LoadAvatars()
    {
        avatarsWindow.avatarsObjs = new GameObject[avatarsWindow.avatars.Length];

        for (int i = 0; i < avatarsWindow.avatars.Length; i++)
        {
            avatarsWindow.avatarsObjs[i] = Instantiate(avatarsWindow.avatarPrefab, avatarsWindow.content.transform, false);
            Preview avatarPreview = avatarsWindow.avatarsObjs[i].GetComponent<Preview>();
            avatarPreview.objImage.sprite = avatarsWindow.avatars[i];
            avatarPreview.id = i;

            avatarPreview.GetComponent<Button>().onClick.AddListener(() =>
            {
                selectAvatar(avatarPreview.id);
            });
        }
    }
    #endregion

    #region Windows Settings
    public void OpenGamesMenuWindow()
    {
        menu.panel.SetActive(false);
        menu.gamesMenuWindow.SetActive(true);
        currentActiveWindow = menu.gamesMenuWindow;
    }

    public void CloseGamesMenuWindow()
    {
        menu.panel.SetActive(true);
        menu.gamesMenuWindow.SetActive(false);
        currentActiveWindow = menu.panel;
    }

    /// <summary>
    /// Replaces the whole inventory with countOfWeapons random weapons. The integer Random.Range
    /// excludes its upper bound, so the case and weapon indices stay in range. It then sets the
    /// PlayerPrefs flag "SVersion" to 1. The weapons themselves are saved only at the next
    /// Game_Data.Save.
    /// </summary>
    public void OpenNewInventoryAlert(int countOfWeapons)
    {
        alertWindow.newInvWindow.SetActive(true);

        menu.panel.SetActive(false);

        Game_Data.RemoveAllWeapons();

        for (int i = 0; i < countOfWeapons; i++)
        {
            int caseID = UnityEngine.Random.Range(0, cases.Count);

            int weaponID = UnityEngine.Random.Range(0, cases[caseID].weapons.Length);

            Game_Data.AddWeapon(new Weapon_CaseInfo { caseID = caseID, weaponID = weaponID });
        }

        PlayerPrefs.SetInt("SVersion", 1);
    }

    public void CloseNewInventoryAlert()
    {
        alertWindow.newInvWindow.SetActive(false);

        menu.panel.SetActive(true);
    }

    public void OpenAlertWindow(string headText, string mainText, bool itsSell = false)
    {
        // Hides whatever panel is current; CloseAlertWindow reactivates that same object.
        currentActiveWindow.SetActive(false);
        alertWindow.window.SetActive(true);

        alertWindow.headText.text = headText;
        alertWindow.mainText.text = mainText.ToUpper();

        // Exactly one of the back button and the sell button pair is shown, chosen by itsSell.
        alertWindow.backBttn.SetActive(!itsSell);
        alertWindow.sellBttns.SetActive(itsSell);
    }

    public void AlertWindow_SellWeapon()
    {
        // Credits cost / 100 * CostPercentageToSell for the weapon at inventory.selectedIndex,
        // before that weapon is removed.
        Game_Data.data.money += cases[Game_Data.GetWeaponByIndex(inventory.selectedIndex).caseID].weapons[Game_Data.GetWeaponByIndex(inventory.selectedIndex).weaponID].cost / 100 * CostPercentageToSell;

        Game_Data.RemoveWeaponByIndex(inventory.selectedIndex);

        audioSource.PlayOneShot(aud.sellSound);

        inventory.Open();

        // Passing true keeps CloseAlertWindow away from the preview at selectedIndex, because the
        // removal has just shifted the indices.
        CloseAlertWindow(true);

        LoadProfileInfo(false);
    }

    public WPreview TakeWeaponPreviewData(GameObject obj) 
    {
        return obj.GetComponent<WPreview>();
    }

    public WPreviewContract TakeWeaponPreviewDataC(GameObject obj)
    {
        return obj.GetComponent<WPreviewContract>();
    }

    /// <summary>
    /// Sums catalogue costs through caseID/weaponID. It reads weapons when that array is given and
    /// the previews otherwise. An empty array returns 0, and with both arguments null the preview
    /// loop throws.
    /// </summary>
    public double costOfWeapons(Weapon_CaseInfo[] weapons = null, WPreview[] weaponsPreviews = null)
    {
        double cost = 0;

        if (weapons != null)
        {
            for (int i = 0; i < weapons.Length; i++)
            {
                cost += cases[weapons[i].caseID].weapons[weapons[i].weaponID].cost;
            }
        }
        else
        {
            for (int i = 0; i < weaponsPreviews.Length; i++)
            {
                cost += cases[weaponsPreviews[i].weaponInfo.caseInfo.caseID].weapons[weaponsPreviews[i].weaponInfo.caseInfo.weaponID].cost;
            }
        }

        return cost;
    }

    /// <summary>
    /// An empty array returns 0. Otherwise the summed cost is multiplied by CostPercentageToDeposit
    /// and the int cast drops the fraction.
    /// </summary>
    public int costOfWeaponsByCoins(WPreview[] weaponsPreviews = null)
    {
        if (weaponsPreviews.Length == 0)
        {
            return 0;
        }
        else
        {
            double cost = 0;

            for (int i = 0; i < weaponsPreviews.Length; i++)
            {
                cost += cases[weaponsPreviews[i].weaponInfo.caseInfo.caseID].weapons[weaponsPreviews[i].weaponInfo.caseInfo.weaponID].cost;
            }

            return (int)(cost * CostPercentageToDeposit);
        }
    }

    public void CloseAlertWindow(bool sell=false)
    {
        currentActiveWindow.SetActive(true);
        alertWindow.window.SetActive(false);

        // When a sell confirmation is dismissed without selling, the selected weapon's
        // extra-actions panel is closed as well.
        if (alertWindow.sellBttns.activeSelf && !sell)
        {
            inventory.weaponPreviews[inventory.selectedIndex].moreFuncPan.SetActive(false);
        }
    }

    public void CasePan(bool open)
    {
        // The button panel and the case panel are shown alternately, never both at once.
        menu.bttnsPan.SetActive(!open);
        menu.casePan.SetActive(open);
    }

    public void ShowMiniTutorial()
    {
        // The hint hand is shown with the nickname prompt; DisableTutorial hides it again.
        caseOpener.handObj.SetActive(true);
    }

    public void DisableTutorial()
    {
        if (caseOpener.handObj.activeSelf)
        {
            caseOpener.handObj.SetActive(false);
        }
    }

    #endregion

    #region Item Functions

    /// <summary>
    /// Flattens the rarity buckets into one array of indices, from Blue up to Yellow, keeping the
    /// original order within each rarity. The rarities [Red, Blue, Red, Purple] give [1, 3, 0, 2].
    /// </summary>
    public int[] SortingByRarity(CaseWeapons[] weapons)
    {
        List<int>[] sortedList = SortingByRarityList(weapons);
        List<int> listToReturn = new List<int>();

        for (int i = 0; i < sortedList.Length; i++)
        {
            listToReturn.AddRange(sortedList[i]);
        }

        return listToReturn.ToArray();
    }

    public List<int>[] SortingByRarityList(CaseWeapons[] weapons)
    {
        // One bucket per distinct rarity value 0 to 4; Immortal shares Yellow's bucket, and a
        // value outside that range would throw.
        List<int>[] sortedWeapons = new List<int>[5];

        for (int i = 0; i < sortedWeapons.Length; i++)
        {
            sortedWeapons[i] = new List<int>();
        }

        for (int i = 0; i < weapons.Length; i++)
        {
            sortedWeapons[(int)(weapons[i].rarity)].Add(i);
        }

        return sortedWeapons;
    }

    /// <summary>
    /// Returns the indices in array order whose rarity equals rarityID, or an empty array if there
    /// are none.
    /// </summary>
    public int[] TakeWeaponsByRarity(CaseWeapons[] weapons, int rarityID)
    {
        List<int> list = new List<int>();

        for (int i = 0; i < weapons.Length; i++)
        {
            if ((int)weapons[i].rarity == rarityID)
            {
                list.Add(i);
            }
        }

        return list.ToArray();
    }

    /// <summary>
    /// Inside this method the bool parameter hides the caseOpener field. Old listeners are removed
    /// first so repeated drops do not stack handlers. When the bool is true the buttons go through
    /// CaseOpener.CloseCaseWDWindow; otherwise the window closes itself and restores
    /// currentActiveWindow.
    /// </summary>
    public void DropWindow(CaseWeapons weapon, bool caseOpener)
    {
        weaponDropWindow.weaponImg.sprite = weapon.sprite;
        weaponDropWindow.weaponName.text = weapon.name.ToUpper();
        weaponDropWindow.weaponName.color = getColor(weapon.rarity);
        weaponDropWindow.weaponCost.text = string.Format("{0:C2}", weapon.cost);
        weaponDropWindow.window.SetActive(true);
        weaponDropWindow.droppedWeapon = weapon;
        weaponDropWindow.getBttn.onClick.RemoveAllListeners();
        weaponDropWindow.sellBttn.onClick.RemoveAllListeners();
        if (caseOpener)
        {
            weaponDropWindow.getBttn.onClick.AddListener(() => GetWeaponBttn());
            weaponDropWindow.sellBttn.onClick.AddListener(() => SellWeaponBttn());
        }
        else
        {
            weaponDropWindow.getBttn.onClick.AddListener(() =>
            {
                // droppedWeapon is read when the button is clicked, so it is the weapon set by the
                // latest DropWindow call.
                Game_Data.AddWeapon(weaponDropWindow.droppedWeapon.caseInfo);
                weaponDropWindow.window.SetActive(false);
                currentActiveWindow.SetActive(true);
                audioSource.PlayOneShot(aud.bttnClickSound, 0.6f);
                LoadProfileInfo(false);
            });

            weaponDropWindow.sellBttn.onClick.AddListener(() =>
            {
                // Credits the full catalogue cost, with no percentage applied, unlike
                // AlertWindow_SellWeapon.
                Game_Data.data.money += weaponDropWindow.droppedWeapon.cost;
                audioSource.PlayOneShot(aud.sellSound);
                weaponDropWindow.window.SetActive(false);
                currentActiveWindow.SetActive(true);
                LoadProfileInfo(false);
            });
        }

        // Red and Yellow play the rare drop sound.
        if (weapon.rarity < WeaponRarity.Red)
        {
            audioSource.PlayOneShot(aud.defaultWeaponDrop);
        }
        else 
        {
            audioSource.PlayOneShot(aud.rarityWeaponDrop);
        }
    }

    private void GetWeaponBttn() 
    {
        Game_Data.AddWeapon(weaponDropWindow.droppedWeapon.caseInfo);
        audioSource.PlayOneShot(aud.bttnClickSound, 0.6f);
        caseOpener.CloseCaseWDWindow();
        LoadProfileInfo(false);
    }

    private void SellWeaponBttn() 
    {
        Game_Data.data.money += weaponDropWindow.droppedWeapon.cost;
        audioSource.PlayOneShot(aud.sellSound);
        caseOpener.CloseCaseWDWindow();
        LoadProfileInfo(false);
    }

    public Color getColor(WeaponRarity rarity)
    {
        // A default Color is all zeros, which is returned for any value not listed.
        Color color = new Color();

        switch (rarity)
        {
            // Channels are divided by 255 because Unity colours use 0 to 1 floats; getColorHEX
            // lists the same byte values in hex.
            case WeaponRarity.Blue: color = new Color(75f / 255, 105f / 255, 255f / 255);break;
            case WeaponRarity.Purple: color = new Color(136f / 255, 71f / 255, 255f / 255); break;
            case WeaponRarity.Pink: color = new Color(211f / 255, 44f / 255, 230f / 255); break;
            case WeaponRarity.Red: color = new Color(235f / 255, 75f / 255, 75f / 255); break;
            case WeaponRarity.Yellow: color = new Color(207f / 255, 176f / 255, 23f / 255); break;
        }

        return color;
    }

    public string getColorHEX(WeaponRarity rarity)
    {
        // Returns null for any value not listed.
        string color = null;

        switch (rarity)
        {
            case WeaponRarity.Blue: color = "#4b69ff"; break;
            case WeaponRarity.Purple: color = "#8847ff"; break;
            case WeaponRarity.Pink: color = "#d32ce6"; break;
            case WeaponRarity.Red: color = "#eb4b4b"; break;
            case WeaponRarity.Yellow: color = "#cfb017"; break;
        }

        return color;
    }

    #endregion

    #region Quit Window

    public void QuitBttn()
    {
        menu.quitWindow.SetActive(true);
        menu.panel.SetActive(false);
    }

    public void GDPR()
    {
        // The consent flag is cleared and the data saved before the consent scene loads, so that
        // scene starts fresh and no progress is lost on the scene change.
        PlayerPrefs.SetInt("GDPRConsent", 0);
        Game_Data.Save();
        SceneManager.LoadScene("_1_ GDPR");
    }

    public void QuitBttns(bool quit)
    {
        if (quit)
        {
            Application.Quit();
        }
        else
        {
            menu.quitWindow.SetActive(false);
            menu.panel.SetActive(true);
        }
    }

    #endregion

    #region Quit Functions

    /// <summary>
    /// Saving happens both on quit and on pause, since a paused app may be closed without the quit
    /// callback firing.
    /// </summary>
    private void OnApplicationQuit()
    {
        Game_Data.Save();
    }

    private void OnApplicationPause(bool pause)
    {
        if (pause)
        {
            Game_Data.Save();
        }
    }

    #endregion
}

/// <summary>
/// A case's weapons array is what weaponID indexes.
/// </summary>
[System.Serializable]
public class Cases 
{
    [Header("Name of case")]
    public string name;
    [Header("Sprite of the case in menu")]
    public Sprite sprite;
    public CaseWeapons[] weapons;
}

/// <summary>
/// The five rarity buckets in getColor's order; Immortal names the top one, which a contract can't
/// raise.
/// </summary>
public enum WeaponRarity
{
    /// <summary>
    /// These values 0 to 4 are the bucket indices in SortingByRarityList.
    /// </summary>
    Blue, Purple, Pink, Red, Yellow,
    /// <summary>
    /// An alias with the same value as Yellow, so the switches on Yellow cover it.
    /// </summary>
    Immortal = Yellow
}

[System.Serializable]
public class CaseWeapons 
{
    public string name;
    public Sprite sprite;
    public double cost;
    public WeaponRarity rarity;

    [HideInInspector]
    public Weapon_CaseInfo caseInfo;
}

[System.Serializable]
public class Bots
{
    public string botName;
    public Sprite botImg;
}

/// <summary>
/// Stores a weapon as indices rather than by reference: cases[caseID].weapons[weaponID].
/// </summary>
[System.Serializable]
public class Weapon_CaseInfo
{
    public int caseID;
    public int weaponID;
}
