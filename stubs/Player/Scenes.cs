// Stand-in for the Unity editor's scenes: builds _0_ Splash, _1_ GDPR and _2_ Main in code, with the
// objects the scripts use, the buttons their public handlers need, the prefabs, and the inspector
// values of src/Settings.json.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Scenes
{
    static bool main;

    public static void Build(string scene)
    {
        main = scene == "_2_ Main";
        // An unknown scene name throws here, whereas Unity's SceneManager.LoadScene only logs an
        // error and loads nothing.
        if (scene == "_0_ Splash") Splash();
        else if (scene == "_1_ GDPR") Gdpr();
        else if (main) MainScene();
        else throw new ArgumentException("no scene named " + scene);
    }

    static GameObject Obj(string name, GameObject parent = null, bool active = true, float x = 0, float y = 0)
    {
        var o = new GameObject(name);
        if (parent != null) o.transform.SetParent(parent.transform, false);
        o.transform.localPosition = new Vector3(x, y);
        o.SetActive(active);
        return o;
    }

    static Text Label(GameObject parent, string name, string text = "")
    {
        var t = Obj(name, parent).AddComponent<Text>();
        t.text = text;
        return t;
    }

    static Image Img(GameObject parent, string name, string sprite = null)
    {
        var i = Obj(name, parent).AddComponent<Image>();
        // Unity makes sprites only through Sprite.Create from a texture; this stub's Sprite is
        // built from a name alone, and that name is what the player's show command prints in angle
        // brackets.
        if (sprite != null) i.sprite = new Sprite(sprite);
        return i;
    }

    /// <summary>A button with its label as child 0, calling a public handler when one is given.</summary>
    static Button Btn(GameObject parent, string name, string label, Object target = null, string method = null, params object[] args)
    {
        var o = Obj(name, parent);
        o.AddComponent<Image>();
        Button b = main ? o.AddComponent<GameButton>() : o.AddComponent<Button>();
        Label(o, "Label", label);
        if (method != null) b.onClick.AddCall(target, method, args);
        return b;
    }

    static InputField Field(GameObject parent, string name, bool integer, Object target, string method, bool onChange = false)
    {
        var f = Obj(name, parent).AddComponent<InputField>();
        if (integer) f.contentType = InputField.ContentType.IntegerNumber;
        (onChange ? (UnityEngine.Events.UnityEventBase)f.onValueChanged : f.onEndEdit).AddCall(target, method);
        return f;
    }

    static AnimationClip Clip(string name, float length, string eventMethod = null)
    {
        var c = new AnimationClip { name = name, length = length };
        if (eventMethod != null) c.events.Add(new AnimationEvent { time = length, functionName = eventMethod });
        return c;
    }

    static void Splash()
    {
        var o = Obj("SplashFade");
        var s = o.AddComponent<SplashFade>();
        s.splashImage = Img(o, "Splash", "Splash");
        s.GDPRLevel = "_1_ GDPR";
        s.loadLevel = "_2_ Main";
    }

    static void Gdpr()
    {
        var o = Obj("GDPR");
        var g = o.AddComponent<GDPRScript>();
        g.loadLevel = "_2_ Main";
        g.GDPRQuestion = Obj("Question", o);
        Label(g.GDPRQuestion, "Text", "Do you agree to the use of your data for personalised ads?");
        Btn(g.GDPRQuestion, "Yes", "YES", g, "GDPRYes");
        Btn(g.GDPRQuestion, "No", "NO", g, "GDPRNo");
        Btn(g.GDPRQuestion, "Privacy", "PRIVACY POLICY", g, "GPDRLink");
        g.GDPRExplanation = Obj("Explanation", o, false);
        Label(g.GDPRExplanation, "Text", "Without consent the game can't show its ads, and it needs them to stay free.");
        Btn(g.GDPRExplanation, "GoBack", "GO BACK", g, "GDPRGoBack");
        Btn(g.GDPRExplanation, "Quit", "QUIT", g, "GDPRQuit");
    }

    /// <summary>A weapon preview: image, a button calling the list's handler, the function panel and the selection mark.</summary>
    static GameObject WeaponPrefab(GameObject prefabs, string name, string handler, string tag = "Untagged")
    {
        var o = Obj(name, prefabs);
        o.tag = tag;
        var p = o.AddComponent<WPreview>();
        p.image = o.AddComponent<Image>();
        if (handler != null) o.AddComponent<GameButton>().onClick.AddCall(p, handler);
        p.moreFuncPan = Obj("Functions", o, false);
        Btn(p.moreFuncPan, "Sell", "SELL", p, "SellBttn");
        p.contractBttn = Btn(p.moreFuncPan, "Contract", "CONTRACT", p, "ContractBttn");
        Btn(p.moreFuncPan, "Cancel", "CANCEL", p, "CancelBttn");
        p.selectedForJackpot = Obj("Selected", o, false);
        p.explosionObj = Obj("Explosion", o, false);
        return o;
    }

    static GameObject RouletteStrip(GameObject window, string name, float y, out GameObject centerLine)
    {
        var strip = Obj(name, window, true, 0, y);
        strip.AddComponent<GridLayoutGroup>();
        centerLine = Obj("CenterLine", window, true, 0, y);
        return strip;
    }

    static void MainScene()
    {
        var g = Obj("GameManager");
        g.tag = "GameManager";
        g.AddComponent<AudioSource>();
        var gm = g.AddComponent<GameManager>();
        var inv = g.AddComponent<Inventory>();
        var rank = g.AddComponent<RanksSystem>();
        var opener = g.AddComponent<CaseOpener>();
        var market = g.AddComponent<Marketplace>();
        var contract = g.AddComponent<ContractManager>();
        var jackpot = g.AddComponent<JackpotManager>();
        var roulette = g.AddComponent<RouletteManager>();
        var cf = g.AddComponent<CoinFlipManager>();
        var reward = g.AddComponent<DailyReward>();
        var mines = g.AddComponent<MinesManager>();
        Obj("Dispatcher").AddComponent<UnityToolbag.Dispatcher>();
        Obj("Main Camera").AddComponent<Camera>();

        var adsObj = Obj("Ads");
        var ads = adsObj.AddComponent<GoogleMobileAdsDemoScript>();
        ads.reklamaGameObject = Obj("Overlay", adsObj, false);
        Label(ads.reklamaGameObject, "Text", "ADVERTISEMENT");
        ads.reklamaCloseButton = Btn(adsObj, "CloseAd", "CLOSE", ads, "closeAds").gameObject;
        ads.reklamaCloseButton.SetActive(false);

        var webObj = Obj("WebURL");
        var web = webObj.AddComponent<WebURLScript>();
        Btn(webObj, "Store", "RATE US", web, "btnOne");
        Btn(webObj, "Website", "WEB SITE", web, "btnTwo");

        var canvas = Obj("Canvas");
        var prefabs = Obj("Prefabs", null, false);

        // Menu, profile and rank.
        var menu = gm.menu = new GameManager.Menu();
        menu.panel = Obj("Menu", canvas);
        var profile = Obj("Profile", menu.panel);
        menu.profileImg = Img(profile, "Avatar");
        menu.profileName = Label(profile, "Name");
        menu.profileInfo = Label(profile, "Info");
        Btn(profile, "Edit", "EDIT PROFILE", gm, "chooseNicknameAndAvatar");
        var rankPan = Obj("Rank", menu.panel);
        rank.RankNameText = Label(rankPan, "Name");
        rank.rankImg = Img(rankPan, "Image");
        rank.XPText = Label(rankPan, "XP");
        rank.NextRankText = Label(rankPan, "Next");
        rank.XPCircle = Img(rankPan, "Progress");
        menu.bttnsPan = Obj("Buttons", menu.panel);
        var casesBttn = Btn(menu.bttnsPan, "Cases", "CASES", gm, "CasePan", true);
        casesBttn.onClick.AddCall(gm, "DisableTutorial");
        Btn(menu.bttnsPan, "Inventory", "INVENTORY", inv, "Open");
        Btn(menu.bttnsPan, "Games", "GAMES", gm, "OpenGamesMenuWindow");
        Btn(menu.bttnsPan, "Consent", "PRIVACY", gm, "GDPR");
        Btn(menu.bttnsPan, "Quit", "QUIT", gm, "QuitBttn");
        menu.casePan = Obj("CasesPanel", menu.panel, false);
        menu.casesContent = Obj("Content", menu.casePan);
        Btn(menu.casePan, "Back", "BACK", gm, "CasePan", false);
        opener.handObj = Obj("Hand", menu.panel, false);
        menu.bombParticleSystem = Obj("Particles", canvas);
        menu.casePrefab = Obj("CasePreview", prefabs);
        var casePreview = menu.casePrefab.AddComponent<Preview>();
        casePreview.objImage = menu.casePrefab.AddComponent<Image>();
        menu.casePrefab.AddComponent<GameButton>();
        casePreview.objName = Label(menu.casePrefab, "Name");

        menu.gamesMenuWindow = Obj("GamesMenu", canvas, false);
        Btn(menu.gamesMenuWindow, "Jackpot", "JACKPOT", jackpot, "OpenJackpotWindow");
        Btn(menu.gamesMenuWindow, "Roulette", "ROULETTE", roulette, "OpenRouletteWindow");
        Btn(menu.gamesMenuWindow, "CoinFlip", "COIN FLIP", cf, "OpenListWindow");
        Btn(menu.gamesMenuWindow, "Mines", "MINES", mines, "OpenWindow");
        Btn(menu.gamesMenuWindow, "Back", "BACK", gm, "CloseGamesMenuWindow");

        menu.quitWindow = Obj("QuitWindow", canvas, false);
        Label(menu.quitWindow, "Text", "DO YOU WANT TO QUIT?");
        Btn(menu.quitWindow, "Yes", "YES", gm, "QuitBttns", true);
        Btn(menu.quitWindow, "No", "NO", gm, "QuitBttns", false);

        var na = gm.NAWindow = new GameManager.nickAndAvatarWindow();
        na.window = Obj("ProfileWindow", canvas, false);
        na.avatarImg = Img(na.window, "Avatar");
        Btn(na.window, "ChooseAvatar", "CHOOSE AVATAR", gm, "openAvatarsWindow");
        na.nicknameField = Field(na.window, "Nickname", false, gm, "checkNickname", true);
        na.acceptBttn = Btn(na.window, "Accept", "ACCEPT", gm, "acceptProfile");
        na.acceptBttn.interactable = false;

        var av = gm.avatarsWindow = new GameManager.AvatarsWindow();
        av.window = Obj("AvatarsWindow", canvas, false);
        av.content = Obj("Content", av.window);
        Btn(av.window, "Back", "BACK", gm, "closeAvatarsWindow");
        av.avatarPrefab = Obj("AvatarPreview", prefabs);
        var avatarPreview = av.avatarPrefab.AddComponent<Preview>();
        avatarPreview.objImage = av.avatarPrefab.AddComponent<Image>();
        av.avatarPrefab.AddComponent<GameButton>();
        avatarPreview.objName = Label(av.avatarPrefab, "Name");

        var drop = gm.weaponDropWindow = new GameManager.WeaponDrop_Window();
        drop.window = Obj("DropWindow", canvas, false);
        drop.weaponImg = Img(drop.window, "Image");
        drop.weaponName = Label(drop.window, "Name");
        drop.weaponCost = Label(drop.window, "Cost");
        drop.getBttn = Btn(drop.window, "Get", "GET");
        drop.sellBttn = Btn(drop.window, "Sell", "SELL");

        var alert = gm.alertWindow = new GameManager.AlertWindow();
        alert.window = Obj("AlertWindow", canvas, false);
        alert.headText = Label(alert.window, "Head");
        alert.mainText = Label(alert.window, "Text");
        alert.backBttn = Btn(alert.window, "Back", "OK", gm, "CloseAlertWindow", false).gameObject;
        alert.sellBttns = Obj("SellButtons", alert.window);
        Btn(alert.sellBttns, "Yes", "SELL", gm, "AlertWindow_SellWeapon");
        Btn(alert.sellBttns, "No", "CANCEL", gm, "CloseAlertWindow", false);
        alert.newInvWindow = Obj("NewInventoryWindow", canvas, false);
        Label(alert.newInvWindow, "Text", "THE GAME WAS UPDATED: YOUR INVENTORY WAS REPLACED WITH NEW WEAPONS");
        Btn(alert.newInvWindow, "OK", "OK", gm, "CloseNewInventoryAlert");
        gm.aud = new GameManager.Audio();

        // Rank promotion.
        rank.window = Obj("RankUpWindow", canvas, false);
        rank.oldRank = Img(rank.window, "OldImage");
        rank.oldRankText = Label(rank.window, "Old");
        rank.newRank = Img(rank.window, "NewImage");
        rank.newRankText = Label(rank.window, "New");
        Btn(rank.window, "Close", "CLOSE", rank, "CloseRankPromoteWindow");

        // Inventory and marketplace.
        inv.window = Obj("InventoryWindow", canvas, false);
        inv.weaponsCounterText = Label(inv.window, "Count");
        inv.content = Obj("Content", inv.window);
        Btn(inv.window, "Market", "MARKET", market, "OpenMarketplace");
        Btn(inv.window, "Back", "BACK", inv, "Close");
        inv.weaponPreviewPrefab = WeaponPrefab(prefabs, "InventoryPreview", "openFuncPan", "InvPreviewBttn");

        market.window = Obj("MarketWindow", canvas, false);
        market.money = Label(market.window, "Money");
        market.coins = Label(market.window, "Coins");
        Btn(market.window, "PayMoney", "MONEY", market, "ChangeWallet", true);
        Btn(market.window, "PayCoins", "COINS", market, "ChangeWallet", false);
        market.loadingText = Label(market.window, "Loading", "LOADING...").gameObject;
        market.content = Obj("Content", market.window);
        Btn(market.window, "Back", "BACK", market, "CloseMarketplace");
        market.prefab = Obj("MarketItem", prefabs);
        var item = market.prefab.AddComponent<MarketWeapon>();
        item.weaponImg = Img(market.prefab, "Image");
        item.weaponName = Label(market.prefab, "Name");
        item.weaponCost = Label(market.prefab, "Cost");
        item.weaponCoinCost = Label(market.prefab, "CoinCost");
        item.weaponCoinCost.gameObject.SetActive(false);
        item.buyBttn = Btn(market.prefab, "Buy", "BUY", item, "BuyWeapon");

        // Case opening.
        opener.window = Obj("CaseWindow", canvas, false);
        opener.nameOfCase = Label(opener.window, "Name");
        opener.scrollingRoulette = RouletteStrip(opener.window, "Roulette", 300, out opener.centerLine);
        opener.content = Obj("Weapons", opener.window, true, 0, -300);
        opener.bttns = new[] { Btn(opener.window, "Open", "OPEN", opener, "OpenCase"), Btn(opener.window, "Back", "BACK", opener, "CloseWindow") };
        opener.weaponPreviewPrefab = WeaponPrefab(prefabs, "CaseWeaponPreview", null);
        opener.weaponRoulettePrefab = WeaponPrefab(prefabs, "RoulettePreview", null);
        opener.weaponRoulettePrefab.AddComponent<BoxCollider2D>();
        var fade = opener.weaponRoulettePrefab.AddComponent<Animator>();
        fade.enabled = false;
        // Unity's Animator plays clips through a controller and has no single clip property; this
        // stub gives it one clip, whose event at its last moment names destroyObj.
        fade.clip = Clip("hideRoulettePreview", 0.3f, "destroyObj");

        // Contract.
        contract.window = Obj("ContractWindow", canvas, false);
        contract.weaponsPreviewsPan = Obj("Slots", contract.window);
        ((RectTransform)contract.weaponsPreviewsPan.transform).sizeDelta = new Vector2(1000, 400);
        contract.weaponsPreviewsGrid = new GameObject[10];
        for (int i = 0; i < 10; i++)
        {
            var slot = Obj(i.ToString(), contract.weaponsPreviewsPan, true, -450 + 100 * i, 0);
            var wpc = slot.AddComponent<WPreviewContract>();
            wpc.image = slot.AddComponent<Image>();
            var b = slot.AddComponent<GameButton>();
            b.onClick.AddCall(wpc, "RemoveFromContract");
            b.interactable = false;
            contract.weaponsPreviewsGrid[i] = slot;
        }
        contract.weaponsCountInGridText = Label(contract.window, "Count", "WEAPONS\n0/10");
        contract.content = Obj("Pool", contract.window, true, 0, -500);
        contract.previousPageBttn = Btn(contract.window, "Previous", "<", contract, "switchContractInvPage", -1);
        contract.nextPageBttn = Btn(contract.window, "Next", ">", contract, "switchContractInvPage", 1);
        contract.makeOutBttn = Btn(contract.window, "MakeOut", "MAKE OUT", contract, "MakeOutContract");
        contract.makeOutBttn.interactable = false;
        Btn(contract.window, "Back", "BACK", contract, "CloseContract");
        contract.weaponInvPreviewPrefab = Obj("ContractPreview", prefabs);
        var cp = contract.weaponInvPreviewPrefab.AddComponent<WPreviewContract>();
        cp.image = contract.weaponInvPreviewPrefab.AddComponent<Image>();
        contract.weaponInvPreviewPrefab.AddComponent<GameButton>().onClick.AddCall(cp, "showCollectionInfo");
        var trigger = contract.weaponInvPreviewPrefab.AddComponent<EventTrigger>();
        // Unity's EventTrigger keeps a list of entries keyed by event type and has no beginDrag or
        // endDrag fields; the stub exposes the two drag events directly.
        trigger.beginDrag.AddCall(cp, "DragBegin");
        trigger.endDrag.AddCall(cp, "DragEnd");

        contract.makeOutWindow = Obj("MakeOutWindow", canvas, false);
        contract.makeOutText = Label(contract.makeOutWindow, "Text");
        contract.acceptBttn = Btn(contract.makeOutWindow, "Accept", "ACCEPT", contract, "ContractState", 1);
        contract.cancelBttn = Btn(contract.makeOutWindow, "Cancel", "CANCEL", contract, "ContractState", 0);
        contract.skipBttn = Btn(contract.makeOutWindow, "Skip", "SKIP", contract, "SkipContract");
        contract.tradedWeaponWindow = Obj("TradedWindow", canvas, false);
        contract.tradedWeaponImg = Img(contract.tradedWeaponWindow, "Image");
        contract.tradedWeaponName = Label(contract.tradedWeaponWindow, "Name");
        contract.tradedWeaponCost = Label(contract.tradedWeaponWindow, "Cost");
        Btn(contract.tradedWeaponWindow, "Get", "GET", contract, "GetTradedWeapon");
        Btn(contract.tradedWeaponWindow, "Sell", "SELL", contract, "SellTradedWeapon");
        contract.collectionWindow = Obj("CollectionWindow", canvas, false);
        contract.caseImg = Img(contract.collectionWindow, "Case");
        contract.collectionNameText = Label(contract.collectionWindow, "Name");
        contract.collectionWeaponsText = Label(contract.collectionWindow, "Weapons");
        Btn(contract.collectionWindow, "Back", "BACK", contract, "CloseCollectionInfo");

        // Jackpot.
        jackpot.window = Obj("JackpotWindow", canvas, false);
        jackpot.timeText = Label(jackpot.window, "Time");
        jackpot.statsText = Label(jackpot.window, "Stats");
        jackpot.scrollingRoulette = RouletteStrip(jackpot.window, "Roulette", 600, out jackpot.centerLine);
        jackpot.content = Obj("Bets", jackpot.window);
        jackpot.betsListAnim = jackpot.content.AddComponent<Animation>();
        // Unity's Animation component takes clips through AddClip and has no public list of clips;
        // the stub exposes one that plays are looked up in.
        jackpot.betsListAnim.clips.Add(Clip("hideJackpotBets", 0.5f));
        jackpot.betsListAnim.clips.Add(Clip("showJackpotBets", 0.5f));
        jackpot.makeABetBttn = Btn(jackpot.window, "Bet", "MAKE A BET", jackpot, "OpenJackpotInventory");
        jackpot.backBttn = Btn(jackpot.window, "Back", "BACK", jackpot, "CloseJackpotWindow");
        jackpot.betPanPrefab = Obj("BetPanel", prefabs);
        var bet = jackpot.betPanPrefab.AddComponent<BetPreview>();
        bet.profileImg = Img(jackpot.betPanPrefab, "Avatar");
        bet.betText = Label(jackpot.betPanPrefab, "Bet");
        bet.chanceText = Label(jackpot.betPanPrefab, "Chance");
        var betItems = Obj("Items", jackpot.betPanPrefab);
        for (int i = 0; i < bet.items.Length; i++)
        {
            bet.items[i] = WeaponPrefab(betItems, i.ToString(), null).GetComponent<WPreview>();
            bet.items[i].gameObject.SetActive(false);
        }
        jackpot.inventoryWindow = Obj("JackpotInventory", canvas, false);
        jackpot.weaponsCount = Label(jackpot.inventoryWindow, "Selected");
        jackpot.inventoryContent = Obj("Content", jackpot.inventoryWindow);
        jackpot.placeBttn = Btn(jackpot.inventoryWindow, "Place", "PLACE BET", jackpot, "PlaceJackpotBet");
        Btn(jackpot.inventoryWindow, "Back", "BACK", jackpot, "JackpotInventoryBackBttn");
        jackpot.inventoryPrefab = WeaponPrefab(prefabs, "JackpotPreview", "selectWeaponForJackpot");

        // Coin roulette and the deposit window it shares with mines.
        roulette.window = Obj("RouletteWindow", canvas, false);
        roulette.rouletteContent = RouletteStrip(roulette.window, "Strip", 900, out roulette.centerLine);
        roulette.rouletteContent.AddComponent<ContentSizeFitter>();
        roulette.lastBetContent = Obj("LastNumbers", roulette.window);
        var controls = Obj("Controls", roulette.window);
        roulette.group = controls.AddComponent<CanvasGroup>();
        roulette.balanceText = Label(controls, "Balance");
        roulette.betInput = Field(controls, "Bet", true, roulette, "WriteBetAmount");
        roulette.betInput.text = "0";
        var colours = new[] { "Green", "Red", "Black" };
        roulette.betCountTexts = new Text[3];
        for (int i = 0; i < 3; i++)
        {
            Btn(controls, "Bet" + colours[i], "BET " + colours[i].ToUpper(), roulette, "PlaceBetBttn", i);
            roulette.betCountTexts[i] = Label(controls, colours[i] + "Stake", "0");
        }
        foreach (var (name, label, code) in new[] { ("Plus10", "+10", 10), ("Plus100", "+100", 100), ("Double", "X2", 1), ("Half", "1/2", 2), ("Max", "MAX", 3) })
            Btn(controls, name, label, roulette, "BetCalcBttn", code);
        roulette.spinBttn = Btn(controls, "Spin", "SPIN", roulette, "StartSpin");
        roulette.spinBttn.interactable = false;
        Btn(controls, "Deposit", "DEPOSIT", roulette, "OpenDepositWindow");
        roulette.backBttn = Btn(controls, "Back", "BACK", roulette, "CloseRouletteWindow");
        roulette.roulettePrefab = Obj("Plate", prefabs);
        var plate = roulette.roulettePrefab.AddComponent<RoulettePlate>();
        plate.plateImg = roulette.roulettePrefab.AddComponent<Image>();
        plate.number = Label(roulette.roulettePrefab, "Number");
        roulette.roulettePrefab.AddComponent<BoxCollider2D>();
        roulette.lastBetPrefab = Obj("LastNumber", prefabs);
        var last = roulette.lastBetPrefab.AddComponent<RoulettePlate>();
        last.plateImg = roulette.lastBetPrefab.AddComponent<Image>();
        last.number = Label(roulette.lastBetPrefab, "Number");

        roulette.depositWindow = Obj("DepositWindow", canvas, false);
        roulette.weaponsCountText = Label(roulette.depositWindow, "Selected");
        roulette.depositContent = Obj("Content", roulette.depositWindow);
        roulette.depositBttn = Btn(roulette.depositWindow, "Deposit", "DEPOSIT");
        roulette.depositBackBttn = Btn(roulette.depositWindow, "Back", "BACK");
        roulette.depositWeaponPrefab = WeaponPrefab(prefabs, "DepositPreview", "selectWeaponToDeposit");

        // Coin flip.
        cf.listWindow = Obj("CoinFlipList", canvas, false);
        cf.loadCircles = Obj("Loading", cf.listWindow);
        cf.listContent = Obj("Content", cf.listWindow);
        Btn(cf.listWindow, "Create", "CREATE BET", cf, "OpenCreateWindow");
        Btn(cf.listWindow, "Back", "BACK", cf, "CloseListWindow");
        cf.listPrefab = Obj("CoinFlipBet", prefabs);
        var cfb = cf.listPrefab.AddComponent<CFBPreview>();
        cfb.playerImg = Img(cf.listPrefab, "Avatar");
        cfb.sideImg = Img(cf.listPrefab, "Side");
        cfb.infoText = Label(cf.listPrefab, "Info");
        Btn(cf.listPrefab, "Join", "JOIN", cfb, "Join");
        cf.sideSprites = new[] { new Sprite("HEADS"), new Sprite("TAILS") };
        cf.invWindow = Obj("CoinFlipInventory", canvas, false);
        cf.invNamePanText = Label(cf.invWindow, "Title");
        cf.selectedSide = Img(cf.invWindow, "SelectedSide");
        cf.unselectedSide = Img(cf.invWindow, "OtherSide");
        cf.invSideBttns = new[] { Btn(cf.invWindow, "Side0", "HEADS", cf, "SelectSide", 0), Btn(cf.invWindow, "Side1", "TAILS", cf, "SelectSide", 1) };
        cf.invStatusText = Label(cf.invWindow, "Selected");
        cf.invInfoText = Label(cf.invWindow, "Info");
        cf.invContent = Obj("Content", cf.invWindow);
        cf.invCreateBttn = Btn(cf.invWindow, "Create", "CREATE");
        cf.invCreateBttnText = cf.invCreateBttn.transform.GetChild(0).GetComponent<Text>();
        Btn(cf.invWindow, "Back", "BACK", cf, "CloseInventory");
        cf.invWeaponPrefab = WeaponPrefab(prefabs, "CoinFlipPreview", "selectWeaponToCoinflip");
        cf.window = Obj("CoinFlipWindow", canvas, false);
        cf.timeText = Label(cf.window, "Time");
        cf.timeCircleImg = Img(cf.window, "TimeCircle");
        cf.coinFlipObj = Obj("Coin", cf.window);
        var flipAnim = cf.window.AddComponent<Animation>();
        for (int i = 1; i <= 3; i++) flipAnim.clips.Add(Clip("coinFlip" + i, 3f));
        // Unity clips change objects only through animated curves and hold no lists of objects;
        // these stub clips instead name the objects they show, here the coin for each of the three
        // flip clips.
        flipAnim.clips.ForEach(c => c.shows.Add(cf.coinFlipObj));
        cf.coinsImgs = new[] { Img(cf.coinFlipObj, "Face0"), Img(cf.coinFlipObj, "Face1") };
        cf.sides = new CoinFlipManager.CFSide[2];
        for (int i = 0; i < 2; i++)
        {
            var side = Obj("Side" + i, cf.window);
            cf.sides[i] = new CoinFlipManager.CFSide
            {
                profileImg = Img(side, "Avatar", "nonImgProfile"),
                nicknameText = Label(side, "Name", "NO PLAYER"),
                infoText = Label(side, "Info", i == 0 ? "BET: 0$\nCHANCE: 0%" : "0$ : BET\n0% : CHANCE"),
                content = Obj("Weapons", side)
            };
        }
        cf.closeBttn = Btn(cf.window, "Close", "CANCEL");
        cf.weaponPanPrefab = Obj("CoinFlipWeapon", prefabs);
        var cfw = cf.weaponPanPrefab.AddComponent<CFWPreview>();
        cfw.weaponImg = Img(cf.weaponPanPrefab, "Image");
        cfw.weaponName = Label(cf.weaponPanPrefab, "Name");
        cfw.weaponCost = Label(cf.weaponPanPrefab, "Cost");

        // Daily reward.
        reward.window = Obj("DailyRewardWindow", canvas, false);
        var box = Obj("Box", reward.window);
        box.AddComponent<AnimationEvents>();
        reward.mainAnim = box.AddComponent<Animation>();
        reward.mainAnim.clips.Add(reward.mainAnim.clip = Clip("dailyRewardAnim1", 1f, "DailyRewardReady"));
        reward.mainAnim.clips.Add(Clip("dailyRewardAnim2", 1f, "DailyRewardReady"));
        reward.weaponImg = Img(reward.window, "Image");
        reward.weaponNameText = Label(reward.window, "Name");
        // The first clip ends on Open; the second hides it and ends on Take.
        var open = Btn(reward.window, "Open", "OPEN", reward, "OpenRewardBox").gameObject;
        var take = Btn(reward.window, "Take", "TAKE", reward, "GetRewardedWeapon").gameObject;
        open.SetActive(false);
        take.SetActive(false);
        reward.mainAnim.clips[0].hides.AddRange(new[] { open, take });
        reward.mainAnim.clips[0].showsAtEnd.Add(open);
        reward.mainAnim.clips[1].hides.Add(open);
        reward.mainAnim.clips[1].showsAtEnd.Add(take);

        // Mines.
        mines.window = Obj("MinesWindow", canvas, false);
        mines.balanceText = Label(mines.window, "Balance");
        mines.betInput = Field(mines.window, "Bet", true, mines, "WriteBetAmount");
        mines.bombCountBttns = new[] { 1, 3, 5, 24 }.Select((n, i) => Btn(mines.window, "Bombs" + n, n + " BOMBS", mines, "BombsCount", i)).ToArray();
        mines.playBttn = Btn(mines.window, "Play", "PLAY");
        mines.nextRewardText = Label(mines.window, "NextReward", "0");
        mines.totalStakeText = Label(mines.window, "TotalStake", "0");
        mines.minesArea = Obj("Area", mines.window);
        for (int i = 0; i < 25; i++)
        {
            var cellObj = Obj(i.ToString(), mines.minesArea);
            var cell = cellObj.AddComponent<MinesCell>();
            cellObj.AddComponent<Image>();
            var b = cellObj.AddComponent<GameButton>();
            b.onClick.AddCall(cell, "OnClick");
            b.interactable = false;
            cell.winCoinsText = Label(cellObj, "Coins");
            cell.winCoinsText.gameObject.SetActive(false);
            cell.bombObj = Obj("Bomb", cellObj, false);
        }
        mines.consoleText = Label(mines.window, "Console");
        mines.depositBttn = Btn(mines.window, "Deposit", "DEPOSIT", mines, "OpenDepositWindow");
        mines.backBttn = Btn(mines.window, "Back", "BACK", mines, "CloseWindow");
        mines.playColor = new Color(0.9f, 0.3f, 0.2f);
        mines.cashOutColor = new Color(0.2f, 0.8f, 0.4f);
        mines.defaultColor = new Color(0.2f, 0.2f, 0.2f);

        ApplySettings(g);
    }

    /// <summary>Copies each section of Settings.json onto its component, then fills what the file leaves empty.</summary>
    static void ApplySettings(GameObject g)
    {
        var settings = JObject.Parse(File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Settings.json")));
        foreach (var c in g.GetComponents<Component>())
            if (settings[c.GetType().Name] is JObject section)
                JsonConvert.PopulateObject(section.ToString(), c);
        foreach (var o in Engine.Roots().ToList())
            foreach (var c in o.GetComponentsInChildren<MonoBehaviour>(true))
                if (c.GetType().Assembly == typeof(GameManager).Assembly) Fill(c);
    }

    /// <summary>Serializable class fields are never null, as in Unity; empty sprites and sounds get blank placeholders named after what they show.</summary>
    static object Fill(object obj)
    {
        var type = obj.GetType();
        var label = type.GetField("name")?.GetValue(obj) as string ?? type.GetField("botName")?.GetValue(obj) as string;
        for (var t = type; t != null && t.Assembly == typeof(GameManager).Assembly; t = t.BaseType)
            foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
            {
                var v = f.GetValue(obj);
                // Unity gives Sprite and AudioClip no public constructors (they come from
                // Sprite.Create and AudioClip.Create); this stub builds a sprite from a name and a
                // sound from a name and a length in seconds.
                if (f.FieldType == typeof(Sprite) && v == null) f.SetValue(obj, new Sprite(label ?? f.Name));
                else if (f.FieldType == typeof(AudioClip) && v == null) f.SetValue(obj, new AudioClip(f.Name, 0.5f));
                else if (v is IList list)
                {
                    for (int i = 0; i < list.Count; i++)
                        if (list[i] == null && f.FieldType == typeof(Sprite[])) list[i] = new Sprite(f.Name + " " + i);
                        else if (list[i] != null && IsSerializableClass(list[i].GetType())) Fill(list[i]);
                }
                else if (IsSerializableClass(f.FieldType)) f.SetValue(obj, Fill(v ?? Activator.CreateInstance(f.FieldType)));
            }
        return obj;
    }

    static bool IsSerializableClass(Type t) =>
        t.IsClass && t != typeof(string) && !typeof(IEnumerable).IsAssignableFrom(t) && !typeof(Object).IsAssignableFrom(t) && t.IsDefined(typeof(SerializableAttribute), false);
}
