/*
 * Runs the sample game's start flow on the simulated host: the loading scene, the Director's
 * choice of first scene, level taps, the daily reward, the star box, notices and the review
 * popups. Tests write player records into the loaded data and save them, then Boot resets the host
 * on the same prefs folder and reloads, so each start sees only what was saved. Clicks go through
 * the tk2dUIItem whose click method name matches, and waits use RunUntil with a time limit.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using SeltaVex;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests : IDisposable
{
    readonly string prefs = Path.Combine(Path.GetTempPath(), "starttests-" + Guid.NewGuid().ToString("N"));

    public StartTests()
    {
        EngineHost.Reset();
        EngineHost.PrefsFolder = prefs;
        // The postfix is picked from Director.dataSets the same way Boot's comment describes and
        // set before Reload, so Root holds that data set.
        DataContainer<Data.Root>.SetPostfix(Director.dataSets[BMTool.GetUniqueIndex(Director.dataSets.Length)]);
        DataContainer<Data.Root>.Reload();
    }

    public void Dispose()
    {
        if (Directory.Exists(prefs)) Directory.Delete(prefs, true);
    }

    static Data.Root Root { get { return DataContainer<Data.Root>.Data; } }

    /// <summary>
    /// Counts levels across all packages in order: index 0 is the first level of the first package.
    /// </summary>
    static Data.Level Level(int i) { return Root.packages.SelectMany(p => p.levels).ElementAt(i); }

    static string Current { get { return Scene.CurrentScene() != null ? Scene.CurrentScene().name : null; } }

    // The start as the host runs it after the loading scene: the Play scene's Director, on the
    // records saved so far (the data set is the one Director picks for this player).
    void Boot()
    {
        // Reset keeps the prefs folder reassigned to the same path, so saved records survive it
        // and Reload reads them back.
        EngineHost.Reset();
        EngineHost.PrefsFolder = prefs;
        DataContainer<Data.Root>.Reload();
        GameObject director = new GameObject("Director");
        director.AddComponent<TextMeshEx>();
        director.AddComponent<Director>();
        // 1.5 seconds lets the Director start and open its first scene.
        EngineHost.Run(1.5f);
    }

    /// <summary>
    /// Unlocks levels 0 to count, marking those before count as cleared with the given stars and
    /// leaving level count open but unplayed. For example, Clear(2, 3) clears levels 0 and 1 with 3
    /// stars and unlocks level 2.
    /// </summary>
    static void Clear(int count, int stars)
    {
        for (int i = 0; i <= count; i++)
        {
            Level(i).record.locked = false;
            Level(i).record.isClear = i < count;
            Level(i).record.starCount = i < count ? stars : 0;
            Level(i).SaveContext();
        }
    }

    static void Click(Component screen, string method)
    {
        // First throws when no item has that method name, so a missing button fails the test.
        screen.gameObject.GetComponentsInChildren<tk2dUIItem>().First(i => i.SendMessageOnClickMethodName == method).SimulateClick();
    }

    [Fact]
    public void LoadingStepsItsTextAndBarThenSwitchesToPlayOnceTheBarIsFull()
    {
        EngineHost.SceneBuilder = Program.BuildScene;           // the example's scenes
        EngineHost.SceneLoadSeconds = 2f;                       // the bar eases after the reported progress
        SceneManager.LoadScene("Loading");
        EngineHost.Step();
        LoadingHandler loading = UnityEngine.Object.FindObjectOfType<LoadingHandler>();
        List<string> texts = new List<string>();
        float bar = -1f;
        // Runs at most 600 frames while the loading handler exists; the Director must not appear
        // during loading and the bar must never go back.
        for (int frame = 0; loading != null && frame < 600; frame++)
        {
            Assert.Null(UnityEngine.Object.FindObjectOfType<Director>());
            Assert.True(loading.progress.Percent >= bar);
            bar = loading.progress.Percent;
            // Only non-empty texts that differ from the last one recorded are kept, so each dot
            // step is recorded once.
            if (loading.loadingText.text != "" && loading.loadingText.text != texts.LastOrDefault())
            {
                texts.Add(loading.loadingText.text);
            }
            EngineHost.Step();
        }
        Assert.Equal(new[] { "Loading", "Loading.", "Loading..", "Loading..." }, texts);
        // The bar reached 100 before the loading scene went away, and the Director exists once it
        // is gone.
        Assert.Equal(100f, bar);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<Director>());
        Assert.True(EngineHost.RunUntil(() => Current == "PlayScene", 5f));
    }

    [Fact]
    public void NewPlayerStartsOnLevelOneAndOneWhoClearedItOnTheMap()
    {
        Boot();
        Assert.Equal("PlayScene", Current);
        Assert.Same(Level(0), Root.currentLevel);
        Assert.True(Root.userdata.record.isFirstPlay);
        Assert.False(Root.packages[0].record.locked);
        Assert.True(PlayerPrefs.HasKey("first_run_time"));

        // pausing registers the daily notices
        Director.Instance.SendMessage("OnApplicationPause", true, SendMessageOptions.RequireReceiver);
        Assert.Contains("DailyAlarm0", PlayerPrefs.GetString("BM_ALARM_KEYS", ""));

        // After level 0 is saved as cleared, the next start opens the level map with the main
        // theme and the settings overlay.
        Level(0).record.isClear = true;
        Level(0).SaveContext();
        Boot();
        Assert.Equal("LevelScene", Current);
        Assert.True(BMSoundHelper.IsPlaying("bg_maintheme"));
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<SettingOverlayHandler>());
    }

    [Fact]
    public void DirectorRules()
    {
        // Each tuple is a data set postfix followed by the unlock level it gives for the rocket,
        // bomb, lightning and rainbow items.
        foreach (var set in new[] { ("A", 11, 7, 19, 14), ("B", 6, 2, 19, 12), ("C", 21, 14, 19, 12), ("D", 6, 2, 19, 12) })
        {
            DataContainer<Data.Root>.SetPostfix(set.Item1);
            Director.SetUnlockItem();
            Assert.Equal((set.Item2, set.Item3, set.Item4, set.Item5),
                (Director.unlockRocketItem, Director.unlockBombItem, Director.unlockLightningItem, Director.unlockRainbowItem));
        }

        Assert.Equal(10203, Director.GetVersionScore("1.2.3"));
        Assert.Equal(21000, Director.GetVersionScore("2.10.0.7"));
        Assert.Equal(-1, Director.GetVersionScore("1.2"));
        Assert.Equal(-1, Director.GetVersionScore("1.x.3"));

        // With nothing unlocked the result is 0. After Clear(2, 3) level 2 is the last one open,
        // which is number 3 counting from 1. Unlocking the second package's first level makes it
        // the first package's level count plus 1.
        Assert.Equal(0, Director.GetLastLevelNumber());
        Root.packages[0].record.locked = false;
        Clear(2, 3);
        Assert.Equal(3, Director.GetLastLevelNumber());
        Root.packages[1].record.locked = false;
        Root.packages[1].levels[0].record.locked = false;
        Assert.Equal(Root.packages[0].levels.Length + 1, Director.GetLastLevelNumber());
    }

    [Fact]
    public void TapOnUnlockedLevelOpensReadyThenThatLevelAndLockedDoesNothing()
    {
        // Level 0 is cleared and level 1 is open, so the map shows; level 5 stays locked and its
        // tap opens no popup.
        Clear(1, 2);
        Boot();
        Assert.Equal("LevelScene", Current);
        LevelHandler[] markers = Scene.CurrentScene().GetComponentsInChildren<LevelHandler>();

        Click(markers.First(m => m.level == Level(5)), "OnClick_Self");
        EngineHost.Run(1f);
        Assert.False(Scene.IsPopupOpen("ReadyPopup"));
        Assert.True(Level(5).record.locked);

        Click(markers.First(m => m.level == Level(1)), "OnClick_Self");
        EngineHost.Run(1f);
        Assert.True(Scene.IsPopupOpen("ReadyPopup"));
        Click(UnityEngine.Object.FindObjectOfType<ReadyPopupHandler>(), "OnClickPlay");
        Assert.True(EngineHost.RunUntil(() => Current == "PlayScene", 5f));
        Assert.Same(Level(1), Root.currentLevel);
    }

    [Fact]
    public void SecondDayOfDailyRewardPaysOnceADay()
    {
        // The first day is marked and its claim is a day old, so the start shows the daily popup
        // for day 2.
        Root.packages[0].record.locked = false;
        Root.packages[0].SaveContext();
        Clear(5, 1);
        PlayerPrefs.SetString("REWARD", "1,0,0,0,0,0,0");
        PlayerPrefs.SetString("REWARD_TIME", DateTime.Now.AddDays(-1).ToString("yyyy/MM/dd HH:mm:ss"));
        Boot();
        Assert.True(Scene.IsPopupOpen("DailyPopup"));
        int coins = PriveLio.Wallet.GetItemCount("coin"), bombs = PriveLio.Wallet.GetItemCount("bomb");

        Click(UnityEngine.Object.FindObjectOfType<DailyPopupHandler>(), "OnClickClaim");
        Assert.True(EngineHost.RunUntil(() => !Scene.IsPopupOpen("DailyPopup"), 5f));
        // Day 2 pays 30 coins and 1 bomb and marks the second slot; a second start on the same day
        // shows no popup and pays nothing.
        Assert.Equal(coins + 30, PriveLio.Wallet.GetItemCount("coin"));
        Assert.Equal(bombs + 1, PriveLio.Wallet.GetItemCount("bomb"));
        Assert.Equal("1,1,0,0,0,0,0", PlayerPrefs.GetString("REWARD"));

        Boot();
        Assert.Equal("LevelScene", Current);
        Assert.False(Scene.IsPopupOpen("DailyPopup"));
        Assert.Equal(coins + 30, PriveLio.Wallet.GetItemCount("coin"));
    }

    [Fact]
    public void StarBoxClaimSpendsTwentyStarsForItsCoins()
    {
        // Seven cleared levels at 3 stars give 21 stars, and all seven daily slots are marked so
        // no daily popup appears at start.
        Clear(7, 3);
        PlayerPrefs.SetString("REWARD", "1,1,1,1,1,1,1");
        Boot();
        int coins = PriveLio.Wallet.GetItemCount("coin");

        Click(UnityEngine.Object.FindObjectOfType<SettingOverlayHandler>(), "OnClickStarBox");
        EngineHost.Run(1.5f);
        Assert.True(Scene.IsPopupOpen("RewardPopup"));
        Click(UnityEngine.Object.FindObjectOfType<RewardPopupHandler>(), "OnClickClaim");
        Assert.True(EngineHost.RunUntil(() => !Scene.IsPopupOpen("RewardPopup"), 5f));
        // The claim spends 20 stars for 5 coins.
        Assert.Equal(20, Root.userdata.record.useStarCount);
        Assert.Equal(coins + 5, PriveLio.Wallet.GetItemCount("coin"));

        // one star short of the next box (counted once the reward's hide animation has run): the box shows its progress instead
        EngineHost.Run(0.1f);
        Click(UnityEngine.Object.FindObjectOfType<SettingOverlayHandler>(), "OnClickStarBox");
        EngineHost.Run(1f);
        Assert.True(Scene.IsPopupOpen("StarBoxPopup"));
        Assert.False(Scene.IsPopupOpen("RewardPopup"));
    }

    [Fact]
    public void NoticesOffRemovesTheAlarmsAndOnRegistersThem()
    {
        Clear(1, 1);
        Boot();
        // Registering first means there are alarms for the toggle to remove.
        BunnyPopAlarm.RegisterAlarm();
        Click(UnityEngine.Object.FindObjectOfType<SettingOverlayHandler>(), "OnClickSetting");
        EngineHost.Run(1f);
        SettingPopupHandler setting = UnityEngine.Object.FindObjectOfType<SettingPopupHandler>();
        Assert.Equal("Settings", setting.title.text);

        // Each tap flips the notice setting: off deletes the alarm keys, on registers the daily
        // alarm again.
        Click(setting, "OnClickSettingNotice");
        Assert.False(Root.userdata.record.notice);
        Assert.False(PlayerPrefs.HasKey("BM_ALARM_KEYS"));
        Assert.False(PlayerPrefs.HasKey("BM_ALARM_DailyAlarm0"));

        Click(setting, "OnClickSettingNotice");
        Assert.True(Root.userdata.record.notice);
        Assert.Contains("DailyAlarm0", PlayerPrefs.GetString("BM_ALARM_KEYS", ""));
    }

    [Fact]
    public void TenthLevelsClearOffersTheReviewChainWhichSavesThatItWasOpened()
    {
        Clear(3, 3);
        Boot();
        Level(9).record.isClear = true;                         // the fourth level cleared fills the first box
        // The popup's arguments are the level, its score, and two flags.
        Scene.ShowPopup("ClearPopup", new object[] { Level(9), new ScoreInfo { score = 500, star = 1 }, true, false });
        ClearPopupHandler clear = UnityEngine.Object.FindObjectOfType<ClearPopupHandler>();
        Assert.True(EngineHost.RunUntil(() => clear.btnClaim2.activeSelf, 10f));
        Click(clear, "OnClickClaim");
        Assert.True(EngineHost.RunUntil(() => Scene.IsPopupOpen("HavingFunPopup"), 10f));
        EngineHost.Run(0.5f);
        Click(UnityEngine.Object.FindObjectOfType<HavingFunPopupHandler>(), "OnClickReview");
        Assert.True(EngineHost.RunUntil(() => Scene.IsPopupOpen("RatePopup"), 5f));
        Assert.False(Root.userdata.record.isOpendReview);
        EngineHost.Run(0.5f);
        Click(UnityEngine.Object.FindObjectOfType<RatePopupHandler>(), "OnClickOk");
        Assert.True(EngineHost.RunUntil(() => Scene.IsPopupOpen("HavingFunCompletePopup"), 5f));
        // Reloading reads the flag back from saved data, showing that it was saved and not only
        // set in memory.
        DataContainer<Data.Root>.Reload();
        Assert.True(Root.userdata.record.isOpendReview);
    }
}
