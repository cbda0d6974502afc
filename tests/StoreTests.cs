/*
 * Tests the store and wallet end to end. Each test boots the engine host on a fresh temporary
 * prefs folder, drives popups and purchase calls, then checks coin and item counts. Purchases go
 * through AmazonIapV2Impl, whose NextPurchaseStatus decides the answer; when it is left null, the
 * tests expect a refusal. Wait turns a callback-style call into a nullable result by running the
 * engine until the callback fires or two seconds pass. Dispose clears that status and the folder
 * so no test leaks state into the next.
 */
using System;
using System.IO;
using com.amazon.device.iap.cpt;
using PriveLio;
using PriveLio.Store;
using UnityEngine;
using Xunit;

public class StoreTests : IDisposable
{
    /// <summary>
    /// Unique per instance, and xUnit creates a new instance for each test, so prefs written by one
    /// test never reach another.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), "storetests-" + Guid.NewGuid().ToString("N"));

    public StoreTests()
    {
        Start();
    }

    public void Dispose()
    {
        // The status is static, so a leftover "SUCCESSFUL" would make the next test's purchases
        // pass.
        AmazonIapV2Impl.NextPurchaseStatus = null;
        EngineHost.Reset();
        if (Directory.Exists(prefs)) Directory.Delete(prefs, true);
    }

    // The program's start as far as the store goes: the platform creates the store and loads the wallet.
    void Start()
    {
        // Start is also called in the middle of tests to act as a restart: the host is reset and
        // then reloads from the same prefs folder, so only saved data survives.
        EngineHost.Reset();
        EngineHost.PrefsFolder = prefs;
        DataContainer<Data.Root>.SetPostfix("A");
        Platform.Init();
        EngineHost.Run(0.1f);
    }

    static bool? Wait(Action<Action<bool>> call)
    {
        // Stays null if the callback never fires, and Assert.True or Assert.False on null fails,
        // so a timeout fails the test instead of passing as false.
        bool? heard = null;
        call(ok => heard = ok);
        EngineHost.RunUntil(() => heard != null, 2f);
        return heard;
    }

    static StorePopupHandler OpenStore()
    {
        Scene.ShowPopup("StorePopup");
        // One step lets the popup's handler exist before it is looked up.
        EngineHost.Step();
        return (StorePopupHandler)UnityEngine.Object.FindObjectOfType(typeof(StorePopupHandler));
    }

    [Fact]
    public void CoinPackIsPaidOnlyWhenTheStoreAnswersSo()
    {
        StoreItem coin15 = OpenStore().storeItems[0];
        Assert.False(Wait(coin15.OnClickCoin));
        Assert.Equal(0, Wallet.GetItemCount("coin"));
        // Restoring with no paid answer also reports false and grants nothing.
        Assert.False(Wait(StoreService.ProcessRestoreAllPurchases));
        Assert.Equal(0, Wallet.GetItemCount("coin"));

        AmazonIapV2Impl.NextPurchaseStatus = "SUCCESSFUL";
        Assert.True(Wait(coin15.OnClickCoin));
        Assert.Equal(150, Wallet.GetItemCount("coin"));

        // Offline the store offers no product, so nothing is bought even with a paid answer.
        EngineHost.Reset();
        // This restart sets the prefs folder by hand, so the 150 saved coins reload while the
        // internet is marked unreachable.
        EngineHost.PrefsFolder = prefs;
        EngineHost.InternetReachable = false;
        Platform.Init();
        EngineHost.Run(0.1f);
        Assert.Equal(150, Wallet.GetItemCount("coin"));
        AmazonIapV2Impl.NextPurchaseStatus = "SUCCESSFUL";
        Assert.False(Wait(OpenStore().storeItems[0].OnClickCoin));
        Assert.Equal(150, Wallet.GetItemCount("coin"));
    }

    [Fact]
    public void IsRichFollowsAdfreeAcrossRestarts()
    {
        StorePopupHandler store = OpenStore();
        // No status is set, so this purchase fails: the player is not rich and the remove-ads
        // button stays visible.
        Scene.SendMessage<StorePopupHandler>("OnClickRemoveads");
        EngineHost.Run(0.2f);
        Assert.False(UncleBill.IsRich);
        Assert.True(store.removeads.activeSelf);

        AmazonIapV2Impl.NextPurchaseStatus = "SUCCESSFUL";
        Scene.SendMessage<StorePopupHandler>("OnClickRemoveads");
        EngineHost.Run(0.2f);
        Assert.True(UncleBill.IsRich);
        Assert.False(store.removeads.activeSelf);

        // The restart reloads from prefs, so IsRich staying true shows the ad-free state was
        // saved.
        Start();
        Assert.True(UncleBill.IsRich);
    }

    [Fact]
    public void WalletSavedFormReloads()
    {
        Wallet.Gain("coin", 120);
        Wallet.Gain("bomb", 3);
        Wallet.Save();
        // Spaces are removed so only the saved form is compared: ids alternate with counts, and
        // catalogue items never gained are written as 0.
        Assert.Equal("[\"coin\",120,\"bomb\",3,\"lightning\",0,\"rainbow\",0,\"rocket\",0]", PlayerPrefs.GetString("wallet_inventory").Replace(" ", ""));

        // An id the catalogue doesn't know is skipped on load.
        PlayerPrefs.SetString("wallet_inventory", "[\"coin\",120,\"bomb\",3,\"gem\",9]");
        Start();
        Assert.Equal(120, Wallet.GetItemCount("coin"));
        Assert.Equal(3, Wallet.GetItemCount("bomb"));
        Assert.Null(Wallet.Get("gem"));
    }

    [Fact]
    public void OldBalanceMovesIntoTheWalletOnce()
    {
        PlayerPrefs.SetInt("wallet_balance", 40);
        Wallet.MigrationFromBalanceToInventory("coin");
        Assert.Equal(40, Wallet.GetItemCount("coin"));
        Assert.True(Wallet.Use("coin", 40));
        Wallet.Save();

        Start();
        // A second migration after the restart must not add the old 40 again, so the count stays
        // at the 0 left after spending.
        Wallet.MigrationFromBalanceToInventory("coin");
        Assert.Equal(0, Wallet.GetItemCount("coin"));
    }

    [Fact]
    public void UseOfMoreThanHeldEmptiesTheItem()
    {
        Wallet.Gain("bomb", 2);
        // Using more than is held still succeeds and leaves 0; only an empty item refuses.
        Assert.True(Wallet.Use("bomb", 5));
        Assert.Equal(0, Wallet.GetItemCount("bomb"));
        Assert.False(Wallet.Use("bomb", 1));
    }

    [Fact]
    public void ItemStoreTradesCoinsForThreeItems()
    {
        Wallet.Gain("coin", 200);
        object result = null;
        Scene.ShowPopup("ItemStorePopup", BubbleItems.Bomb, r => result = r);
        EngineHost.Step();
        Scene.SendMessage<ItemStorePopupHandler>("OnClickItem");
        EngineHost.RunUntil(() => result != null, 2f);
        // The bomb trade costs 150 coins: 200 − 150 leaves 50, plus 3 bombs.
        Assert.Equal(true, result);
        Assert.Equal(3, Wallet.GetItemCount("bomb"));
        Assert.Equal(50, Wallet.GetItemCount("coin"));

        // Too few coins for a rocket: the store opens over the item store, nothing is traded.
        Scene.ShowPopup("ItemStorePopup", BubbleItems.Rocket);
        // With 50 coins left, the rocket trade cannot be paid for.
        EngineHost.Run(0.5f);
        Scene.SendMessage<ItemStorePopupHandler>("OnClickItem");
        EngineHost.Run(0.5f);
        Assert.True(Scene.IsPopupOpen("StorePopup"));
        Assert.True(Scene.IsPopupOpen("ItemStorePopup"));
        Assert.Equal(0, Wallet.GetItemCount("rocket"));
        Assert.Equal(50, Wallet.GetItemCount("coin"));
    }
}
