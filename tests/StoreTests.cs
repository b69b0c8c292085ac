/*
 * xUnit tests drive the store as the example does, through StoreScene.build, SendMessage button
 * names and direct InAppHandler calls. They check Constant, PreferenceManager, AdManager, the
 * labels and captured console output. The static constructor starts one verify server and records
 * the first build, the only one that starts a new handler. PlayerPrefs and owned billing items
 * outlive each test, so totals are compared with values read at the test's start. Purchases go
 * through only inside runPaid.
 */
using System;
using System.IO;
using UnityEngine;
using Xunit;

// Each test opens the Store scene anew, as the start does; the InAppHandler and billing are kept across them.
public class StoreTests
{
    static readonly string verifyUrl;
    static readonly string firstStartLog;
    static readonly bool musicPlayedAtStart;
    InAppHandler inapp;

    static StoreTests()
    {
        verifyUrl = VerifyServer.start();
        firstStartLog = run(() => StoreScene.build(verifyUrl));
        musicPlayedAtStart = GameObject.Find("BGMusic").GetComponent<AudioSource>().isPlaying;
    }

    public StoreTests()
    {
        // The ad flags are static and the removal test sets AdsRemoved, so each test starts with
        // both off.
        AdManager.AdsRemoved = false;
        AdManager.bannerShown = false;
        StoreScene.build(verifyUrl);
        inapp = GameObject.Find("InAppHandler").GetComponent<InAppHandler>();
    }

    /// <summary>
    /// Swaps Console.Out to capture Debug.Log lines; LogError writes to Console.Error and is not
    /// captured.
    /// </summary>
    static string run(Action action)
    {
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            action();
        }
        finally
        {
            Console.SetOut(console);
        }
        return log.ToString();
    }

    /// <summary>
    /// The finally clears paid even when the action throws, so later tests meet declining billing.
    /// </summary>
    static string runPaid(Action action)
    {
        GoogleIAB.paid = true;
        try
        {
            return run(action);
        }
        finally
        {
            GoogleIAB.paid = false;
        }
    }

    /// <summary>
    /// Store must be active in the scene, or Find returns null and this throws.
    /// </summary>
    static void press(string button)
    {
        GameObject.Find("Store").SendMessage(button);
    }

    static TopBarScript topBar()
    {
        return GameObject.Find("TopBar").GetComponent<TopBarScript>();
    }

    [Fact]
    public void storeOpensOnItsMainContainerWithTheTopBarFilled()
    {
        Constant.fromStoreToGamePlay = true;
        string log = run(() => StoreScene.build(verifyUrl));
        Assert.Equal(Constant.Scenes.Store, Constant.Current_Scene);
        Assert.False(Constant.fromStoreToGamePlay);
        Assert.NotNull(GameObject.Find("MainContainer"));
        Assert.Null(GameObject.Find("CashPanel"));
        Assert.Null(GameObject.Find("GoldPanel"));
        Assert.Equal(PreferenceManager.getGameCoins().ToString(), topBar().cashText.text);
        Assert.Equal(PreferenceManager.getGameGold().ToString(), topBar().goldText.text);
        Assert.Contains("Ad content shown: store_open", log);
    }

    [Fact]
    public void billingStartsOnceAndQueriesAllThirteenSkus()
    {
        Assert.True(musicPlayedAtStart);
        Assert.Contains("billingSupportedEvent", firstStartLog);
        // Splitting on the prefix gives one piece more than its count: 13 occurrences give 14
        // pieces.
        Assert.Equal(13, firstStartLog.Split("{\"productId\":\"cs.").Length - 1);
        // The kept handler is found and not sent Start, so billing does not start again.
        string again = run(() => StoreScene.build(verifyUrl));
        Assert.DoesNotContain("billingSupportedEvent", again);
        Assert.Contains("InApp Already initialized.", again);
    }

    [Theory]
    [InlineData("showCashPanel", "hideCashPanel", "CashPanel", Constant.Scenes.BuyCash)]
    [InlineData("showGoldPanel", "hideGoldPanel", "GoldPanel", Constant.Scenes.BuyGold)]
    public void panelMessagesSwitchPanelAndScene(string show, string hide, string panel, Constant.Scenes scene)
    {
        press(show);
        Assert.Equal(scene, Constant.Current_Scene);
        Assert.NotNull(GameObject.Find(panel));
        Assert.Null(GameObject.Find("MainContainer"));
        press(hide);
        Assert.Equal(Constant.Scenes.Store, Constant.Current_Scene);
        Assert.Null(GameObject.Find(panel));
        Assert.NotNull(GameObject.Find("MainContainer"));
    }

    [Fact]
    public void restorePurchaseQueriesTheAdRemoval()
    {
        string log = run(() => press("restorePurchase"));
        // The expected text is a one-item list holding only productId, the shape GoogleSkuInfo
        // serializes to.
        Assert.Contains("[{\"productId\":\"cs.noads\"}]", log);
    }

    [Fact]
    public void consumingAnUnownedProductFails()
    {
        string log = run(() => inapp.consumeProduct("cs.500cash"));
        Assert.Contains("consumePurchaseFailedEvent", log);
    }

    [Fact]
    public void backLoadsLevelSelectWithTheBannerAndKeepsTheHandler()
    {
        press("BackButtonPressed");
        Assert.Equal(Constant.Scenes.LevelSelect, Constant.Current_Scene);
        Assert.Equal(Constant.SceneNames.Level_Select, Application.loadedLevelName);
        Assert.True(AdManager.bannerShown);
        Assert.Null(GameObject.Find("Store"));
        Assert.NotNull(GameObject.Find("InAppHandler"));
    }

    [Fact]
    public void cashPackIsVerifiedConsumedAndCredited()
    {
        int coins = PreferenceManager.getGameCoins();
        string log = runPaid(() => inapp.purchasItem("cs.250cash"));
        Assert.Equal(coins + 250, PreferenceManager.getGameCoins());
        Assert.Equal((coins + 250).ToString(), topBar().cashText.text);
        Assert.Contains("consumePurchaseSucceededEvent", log);
        // 99 matches the 250 pack's 0.99 price in Constants, counted in cents.
        Assert.Contains("GA business event: Store:IAP:Success, amount 99", log);
    }

    [Fact]
    public void goldBarsAreVerifiedAndCredited()
    {
        int gold = PreferenceManager.getGameGold();
        runPaid(() => inapp.purchasItem("cs.50bars"));
        Assert.Equal(gold + 50, PreferenceManager.getGameGold());
        Assert.Equal((gold + 50).ToString(), topBar().goldText.text);
    }

    [Fact]
    public void adRemovalHidesTheBannerForGoodAndCannotBeBoughtTwice()
    {
        // The banner is shown first so the check below proves the removal hid it.
        AdManager.showAdmob();
        runPaid(() => press("removeADs"));
        Assert.True(AdManager.AdsRemoved);
        Assert.False(AdManager.bannerShown);
        // cs.noads was not consumed, so billing answers Item Already Owned, and the handler is
        // expected to query and log the owned purchase.
        string again = runPaid(() => press("removeADs"));
        Assert.Contains("Item Already Owned, now querying", again);
        Assert.Contains("\"productId\":\"cs.noads\",\"orderId\"", again);
        // In the earlier test, Back shows the banner; here AdsRemoved keeps showAdmob from doing
        // so.
        press("BackButtonPressed");
        Assert.False(AdManager.bannerShown);
        // Consuming frees cs.noads in billing's static owned list, so a later run of this test can
        // buy it again.
        string consumed = run(() => inapp.consumeProduct("cs.noads"));
        Assert.Contains("consumePurchaseSucceededEvent", consumed);
    }

    [Fact]
    public void bulletRefillFillsTheHud()
    {
        HUDScript hud = GameObject.Find("HUD").GetComponent<HUDScript>();
        runPaid(() => InAppHandler.purchaseBullets("cs.brefill"));
        Assert.Equal(hud.maxBullets, hud.bullets);
        Assert.Equal(hud.maxBullets.ToString(), hud.GetComponent<TextMesh>().text);
    }

    [Fact]
    public void unpaidPurchaseFailsAndCreditsNothing()
    {
        int coins = PreferenceManager.getGameCoins();
        string log = run(() => inapp.purchasItem("cs.250cash"));
        // With CURRENT_LEVEL at its default of 1, this reads Level1:IAP:Fail.
        Assert.Contains("GA event: Level" + Constant.CURRENT_LEVEL + ":IAP:Fail", log);
        Assert.Equal(coins, PreferenceManager.getGameCoins());
    }

    [Fact]
    public void receiptsNotVerifiedCreditNothing()
    {
        int coins = PreferenceManager.getGameCoins();
        // GPA.forged was never sold by billing, so the verify server answers 002 whatever the
        // hash.
        string forged = "{\"productId\":\"cs.250cash\",\"orderId\":\"GPA.forged\",\"purchaseToken\":\"token\"}";
        // Set by hand because no purchase runs before this call.
        InAppHandler.packageId = "cs.250cash";
        string log = run(() => inapp.verifyReceiptForAndroid(forged, "unsigned"));
        Assert.Contains("Fake Purchase", log);
        Assert.Equal(coins, PreferenceManager.getGameCoins());

        // Nothing listens on port 1, so the post fails and WWW records an error; the next
        // constructor's build restores verifyUrl.
        inapp.verifyUrl = "http://127.0.0.1:1/inapp/index.php/api/inapp/verify";
        Assert.NotNull(inapp.verifyReceiptForAndroid(forged, "unsigned").error);
        Assert.Equal(coins, PreferenceManager.getGameCoins());
    }
}
