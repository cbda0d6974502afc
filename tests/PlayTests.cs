/*
 * Plays the fifth level of set B through the Play scene using mouse input. Boot resets EngineHost,
 * adds a Director, loads set B and runs a second. Enter replaces the level's bubbles, covers,
 * creators, moves and colours, and Open changes scene and waits until the controller holds that
 * level. Every test then waits on Ready before shooting. A shot converts a world point to screen
 * pixels, holds the mouse, releases, and waits for the board to settle. Tests cover scoring and
 * drops, special bubbles, winged bubbles and the board's growth, the drop effect's timing,
 * clearing and records, continue and fail, boosters, cancelled aims, pause, animation resets and
 * unlock tutorials.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using PriveLio;
using UnityEngine;
using Xunit;

// Levels played through PlaySceneHandler with the engine's mouse input. The shipped level 5 of data set
// B is played with a small board of its own, so that where a shot lands does not hang on the level art:
// a red pair on the top row (cells 4,0 and 5,0) with a green bubble, or a rubber duck, hanging under it.
public class PlayTests : IDisposable
{
    /// <summary>
    /// One folder per test instance; each Boot points EngineHost back at it, so records saved
    /// before a reboot are still there after it.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), "playtests-" + Guid.NewGuid().ToString("N"));
    PlaySceneHandler scene;
    PuzzleCtrl pc;
    /// <summary>
    /// Null means Enter uses its default board; a test sets it before a second Enter to play a
    /// board of its own.
    /// </summary>
    Data.Bubble[] board;
    Data.Bubble[] covers = new Data.Bubble[0], creators = new Data.Bubble[0];

    public void Dispose()
    {
        if (Directory.Exists(prefs)) Directory.Delete(prefs, true);
    }

    static Data.Root Root { get { return DataContainer<Data.Root>.Data; } }

    /// <summary>
    /// Index 4 of the first package: the fifth level of set B.
    /// </summary>
    static Data.Level Level { get { return Root.packages[0].levels[4]; } }

    /// <summary>
    /// Parsed from the shown label, so the checks see what the player sees.
    /// </summary>
    int Moves { get { return int.Parse(scene.remainCount.text); } }

    static Data.Bubble B(int t, int c, int x, int y)
    {
        return new Data.Bubble { t = t, c = c, x = x, y = y };
    }

    // The host starts the Play scene (Director, which opens the level map).
    void Boot()
    {
        EngineHost.Reset();
        EngineHost.PrefsFolder = prefs;
        GameObject director = new GameObject("Director");
        director.AddComponent<TextMeshEx>();
        director.AddComponent<Director>();
        DataContainer<Data.Root>.SetPostfix("B");
        DataContainer<Data.Root>.Reload();
        Director.SetUnlockItem();
        Root.packages[0].levels[0].record.isClear = true;
        EngineHost.Run(1f);
    }

    // The level is opened as the map does.
    void Open(Data.Package package, Data.Level level)
    {
        Root.currentPackage = package;
        Root.currentLevel = level;
        // isEdit false opens the level as the map does; the wait allows 10 s for the delayed
        // change.
        Scene.ChangeTo("PlayScene", new Dictionary<string, object> { { "isEdit", false } });
        Assert.True(EngineHost.RunUntil(() => (scene = Scene.CurrentScene()?.GetComponent<PlaySceneHandler>()) != null
            && scene.puzzleCtrl.currentLevel == level, 10f));
        pc = scene.puzzleCtrl;
    }

    void Enter(int moves, int hanging, params int[] startColor)
    {
        Boot();
        // The default board is the red pair at 4,0 and 5,0, a bubble of type hanging with colour 1
        // at 4,1, and a colour-2 bubble at 9,0. With a duck hanging, Take(3) leaves out the 9,0
        // bubble, so freeing the duck leaves the board empty.
        Level.bubbles = board ?? new[] { B(0, 0, 4, 0), B(0, 0, 5, 0), B(hanging, 1, 4, 1), B(0, 2, 9, 0) }.Take(hanging == 0 ? 4 : 3).ToArray();
        Level.rubberDuckCount = hanging == 0 ? 0 : 1;
        Level.covers = covers;
        Level.creators = creators;
        Level.boardCondition.moveCount = moves;
        Level.boardCondition.color = new[] { 0, 1, 2 };
        Level.boardCondition.startColor = startColor;
        Open(Root.packages[0], Level);
        Assert.True(EngineHost.RunUntil(Ready, 10f));
    }

    bool Ready()
    {
        PuzzleCtrl p = scene.puzzleCtrl;
        // All four must hold before the next shot: game in play, shooter at rest, no ball swap
        // running, and the pump idle.
        return p.State == GAMESTATE.PLAY && p.shooterState == ShooterState.Stay && p.ballChangeState == BallChangeState.None && p.Pump == p.idlePump;
    }

    static Vector3 ToScreen(Vector3 world)
    {
        Camera cam = Camera.main;
        Vector3 d = world - cam.transform.position;
        // The same orthographic mapping as the editor tests: the offset from the camera over the
        // half extents, from -1..1 to 0..1, then to pixels.
        return new Vector3((d.x / (cam.orthographicSize * cam.aspect) + 1f) * 0.5f * Screen.width, (d.y / cam.orthographicSize + 1f) * 0.5f * Screen.height, 0f);
    }

    // Straight up to the top row at column x (even rows: cell 5 is above the shooter).
    Vector3 Column(int x)
    {
        return pc.grid.transform.position + Coordinate.PuzzleToWorld(x, 0);
    }

    void Aim(Vector3 world)
    {
        EngineHost.MousePosition = ToScreen(world);
        EngineHost.SetMouseButton(0, true);
        // The button is held for 0.3 s so the aim is taken before the release.
        EngineHost.Run(0.3f);
    }

    // Aim, release, and wait for the shot to settle.
    void Shoot(Vector3 world)
    {
        Aim(world);
        EngineHost.SetMouseButton(0, false);
        EngineHost.Run(0.1f);
        // Also stops when the state leaves PLAY, so a shot that clears or fails the level returns;
        // the result of RunUntil is not checked here.
        EngineHost.RunUntil(() => Ready() || pc.State != GAMESTATE.PLAY, 15f);
    }

    static void Click(GameObject root, string name)
    {
        root.GetComponentsInChildren<tk2dUIItem>().First(i => i.name == name).SimulateClick();
    }

    static void Click<T>(string name) where T : Component
    {
        // past the popup's show animation
        EngineHost.Run(0.3f);
        Click(UnityEngine.Object.FindObjectOfType<T>().gameObject, name);
    }

    [Fact]
    public void ShotPopsThreeAndWhatHungFromThemDropsAndBreaksTheSpecialsItTouches()
    {
        Enter(20, 0, 0);
        Assert.Equal(0, pc.shooter.bubbleInfo.c);
        Shoot(Column(6));
        Assert.Equal(19, Moves);
        // The red shot at 6,0 makes three reds, 30 points. The green at 4,1 loses its hold and
        // drops, 20 points.
        Assert.Equal(30, pc.scoreInfo.popScore);
        Assert.Equal(20, pc.scoreInfo.dropScore);
        Assert.True(pc.scoreInfo.score >= 50);
        Assert.Equal(pc.scoreInfo.score.ToString("#,##0"), pc.scoreText.text);
        // Only the colour-2 bubble at 9,0 is left.
        Assert.Single(pc.grid.GetRemainBubbles());
        Assert.Equal(GAMESTATE.PLAY, pc.State);

        // A red shot at 6,0 beside a beach ball (5,0) and a water bomb (7,0): the ball breaks, and
        // the bomb blasts the greens around it (8,0 and 7,1) with the shot.
        board = new[] { B(0, 0, 4, 0), B(14, 3, 5, 0), B(22, 0, 7, 0), B(0, 1, 8, 0), B(0, 1, 7, 1), B(0, 2, 9, 0) };
        Enter(20, 0, 0);
        Shoot(Column(6));
        // Positions are sorted, so the check does not depend on the grid's order.
        Assert.Equal("4,0 9,0", string.Join(" ", pc.grid.GetRemainBubbles().Select(b => b.bubbleInfo.x + "," + b.bubbleInfo.y).OrderBy(p => p)));
    }

    // A green with wings and a bee on it hangs under the red pair: cut loose, it flies back onto the
    // board and the bee falls. The board then grows past its 100 rows and keeps every layer.
    [Fact]
    public void WingedBubbleCutLooseFliesBackItsBeeDropsAndTheBoardGrowsKeepingEveryLayer()
    {
        covers = new[] { B((int)BubbleType.Wing, 0, 4, 1) };
        creators = new[] { B((int)BubbleType.Bee, 0, 4, 1), B((int)BubbleType.Bee, 0, 9, 0) };
        Enter(20, 0, 0);
        // Taken before the shot, so the bee can be watched after it falls.
        BubbleHandler bee = pc.grid.GetCreator(4, 1);
        Shoot(Column(6));
        Assert.True(Ready());
        // The green is still on the board after being cut loose, and its wing cover has come with
        // it.
        BubbleHandler green = pc.grid.GetRemainBubbles().Single(b => b.bubbleInfo.c == 1);
        Assert.Equal((int)BubbleType.Wing, pc.grid.GetCover(green.bubbleInfo.x, green.bubbleInfo.y).bubbleInfo.t);
        Assert.True(EngineHost.RunUntil(() => !bee.gameObject.activeSelf, 5f));

        // Scans rows 0 to 99 of 11 columns, listing each cell's cover and creator types, so the
        // string shows the whole layer content.
        Func<string> layers = () => string.Join(" ", Enumerable.Range(0, 100 * 11).Select(i => new Point(i % 11, i / 11))
            .Where(p => pc.grid.GetCover(p) != null || pc.grid.GetCreator(p) != null)
            .Select(p => p.x + "," + p.y + ":" + pc.grid.GetCover(p)?.bubbleInfo.t + "/" + pc.grid.GetCreator(p)?.bubbleInfo.t));
        string kept = layers();
        Assert.Contains("/" + (int)BubbleType.Bee, kept);
        BubbleHandler low = BMPool.GetItem<BubbleHandler>("Bubble", pc.grid.transform);
        low.SetData(B(0, 2, 0, 0), BubbleState.Stay);
        // Row 100 lies past the 100 rows scanned above, so setting it makes the grid grow; the
        // layers must read the same after.
        pc.grid.Set(new Point(5, 100), low);
        Assert.Same(low, pc.grid.Get(5, 100));
        Assert.Equal(kept, layers());
    }

    [Fact]
    public void DropEffectStartedAgainShowsItsFullSecond()
    {
        Enter(20, 0, 0);
        DropAnimationHandler drop = BMPool.GetItem<DropAnimationHandler>("DropAnimation", pc.center.transform);
        drop.StartAnimation();
        EngineHost.Run(0.5f);
        // Restarted at 0.5 s. At 0.75 s after the restart (1.25 s in all) the effect still shows,
        // and it has ended by 1.25 s after the restart, so a restart gives a full new second.
        drop.StartAnimation();
        EngineHost.Run(0.75f);
        Assert.True(drop.gameObject.activeSelf);
        EngineHost.Run(0.5f);
        Assert.False(drop.gameObject.activeSelf);
    }

    [Fact]
    public void DuckLevelClearsWhenItsDuckIsFreedAndSavesTheRecords()
    {
        Enter(20, (int)BubbleType.RubberDuck, 0);
        Shoot(Column(6));
        Assert.True(EngineHost.RunUntil(() => Scene.IsPopupOpen("ClearPopup"), 30f));
        var record = Level.record;
        Assert.True(record.isClear);
        Assert.Equal(pc.scoreInfo.score, record.bestScore);
        Assert.Equal(pc.scoreInfo.star, record.starCount);
        // The clear is stored with the final score and stars, and level 6 is unlocked.
        Assert.True(record.bestScore > 150 && record.starCount > 0);
        Assert.False(Root.packages[0].levels[5].record.locked);

        Click<ClearPopupHandler>("Next");
        Assert.True(EngineHost.RunUntil(() => Scene.CurrentScene()?.GetComponent<PlaySceneHandler>()?.puzzleCtrl.currentLevel == Root.packages[0].levels[5], 10f));
    }

    [Fact]
    public void OutOfMovesOffersContinueForCoinsThenFail()
    {
        // Two moves and an all-green shooter, so shots at columns 1 and 8 match nothing.
        Enter(2, 0, 1, 1, 1, 1, 1, 1, 1, 1);
        Wallet.Gain("coin", 200);
        Shoot(Column(1));
        Shoot(Column(8));
        Assert.True(EngineHost.RunUntil(() => Scene.IsPopupOpen("ContinuePopup"), 10f));
        Click<ContinuePopupHandler>("OK");
        Assert.True(EngineHost.RunUntil(Ready, 10f));
        // Continue takes 150 of the 200 coins and gives 5 more moves.
        Assert.Equal(50, Wallet.GetItemCount("coin"));
        Assert.Equal(5, Moves);
        Assert.Contains("DWATTHelper.logEvent:Use_Item v1:Continue v2:Level_5", EngineHost.Log);

        for (int i = 0; i < 5; i++)
        {
            // Uses the five extra moves, alternating columns 1 and 8.
            Shoot(Column(i % 2 == 0 ? 1 : 8));
        }
        Assert.True(EngineHost.RunUntil(() => Scene.IsPopupOpen("ContinuePopup"), 10f));
        Click<ContinuePopupHandler>("No");
        Assert.True(EngineHost.RunUntil(() => Scene.IsPopupOpen("FailPopup"), 10f));
        Click<FailPopupHandler>("Retry");
        Assert.True(EngineHost.RunUntil(() => Ready() && Moves == 2 && pc.grid.GetRemainBubbles().Count == 4, 10f));
        // Retry restores 2 moves and all four bubbles, and costs no coins.
        Assert.Equal(50, Wallet.GetItemCount("coin"));
    }

    [Fact]
    public void BoosterShotTakesOneFromTheWallet()
    {
        Enter(20, 0, 1);
        Wallet.Gain("bomb", 1);
        Click(scene.gameObject, "Bomb");
        Assert.True(EngineHost.RunUntil(Ready, 5f));
        // After the Bomb click, the bomb is loaded as the current item.
        Assert.Equal((int)BubbleType.Bomb, pc.CurrentItemType());
        Shoot(Column(5));
        Assert.Equal(0, Wallet.GetItemCount("bomb"));
        Assert.Equal(19, Moves);
        // Firing the bomb takes it from the wallet, uses one move, and clears the current item.
        Assert.Equal(0, pc.CurrentItemType());
        Assert.True(pc.scoreInfo.popScore >= 30);
    }

    [Fact]
    public void QuickReleaseAfterTheAimJumpedShootsNothing()
    {
        Enter(20, 0);
        Vector3 shooter = pc.shooter.transform.position;
        Aim(shooter + new Vector3(-5f, 5f, 0f));
        // The aim jumps from the left side to the right side within one frame; the release that
        // follows fires nothing and costs no move.
        EngineHost.MousePosition = ToScreen(shooter + new Vector3(5f, 5f, 0f));
        EngineHost.Step();
        EngineHost.SetMouseButton(0, false);
        EngineHost.Run(1f);
        Assert.Equal(20, Moves);
        Assert.Equal(ShooterState.Stay, pc.shooterState);

        Aim(shooter + new Vector3(4f, 5f, 0f));
        EngineHost.SetMouseButton(0, false);
        EngineHost.Step();
        // A steady aim released normally starts the shot on the very next frame.
        Assert.Equal(ShooterState.Move, pc.shooterState);
    }

    [Fact]
    public void PauseOffersStayRetryAndQuit()
    {
        Enter(20, 0, 1);
        Shoot(Column(1));
        Click(scene.gameObject, "Pause");
        Assert.True(EngineHost.RunUntil(() => Scene.IsPopupOpen("SettingPopup"), 5f));
        Click<SettingPopupHandler>("Close");
        Assert.True(EngineHost.RunUntil(Ready, 5f));
        // Closing the pause popup returns to play without using a move.
        Assert.Equal(19, Moves);

        Click(scene.gameObject, "Pause");
        EngineHost.Run(0.5f);
        Click<SettingPopupHandler>("Retry");
        // Retry brings back 20 moves and the four starting bubbles.
        Assert.True(EngineHost.RunUntil(() => Ready() && Moves == 20 && pc.grid.GetRemainBubbles().Count == 4, 10f));

        Click(scene.gameObject, "Pause");
        EngineHost.Run(0.5f);
        Click<SettingPopupHandler>("Back");
        Assert.True(EngineHost.RunUntil(() => Scene.CurrentScene()?.name == "LevelScene", 10f));
    }

    [Fact]
    public void MovesPulseAndChangeShineComeBackAsTheyWereAfterAStopOrAHide()
    {
        Enter(3, 0, 1);
        ChangeShine shine = pc.changeShine;
        Assert.True(EngineHost.RunUntil(() => shine.isAnimation && shine.arrow1.color.a > 0.5f, 5f));
        // The shine is hidden and shown again mid-animation; after 3 s its arrow is back near full
        // alpha.
        shine.gameObject.SetActive(false);
        shine.gameObject.SetActive(true);
        EngineHost.Run(3f);
        Assert.True(shine.arrow1.color.a > 0.9f);

        // The retry stops the counter's pulse halfway; the next pulse starts from the counter's size.
        Transform moves = scene.remainCount.transform;
        Shoot(Column(1));
        Assert.True(EngineHost.RunUntil(() => moves.localScale.x > 1.05f, 2f));
        Click(scene.gameObject, "Pause");
        EngineHost.Run(0.5f);
        Click<SettingPopupHandler>("Retry");
        Assert.True(EngineHost.RunUntil(() => Ready() && Moves == 3, 10f));
        Shoot(Column(1));
        float least = float.MaxValue;
        // The smallest scale over 60 frames must be 1 to two decimals, so the new pulse starts
        // from the counter's normal size.
        for (int frame = 0; frame < 60; frame++, EngineHost.Step())
        {
            least = Math.Min(least, moves.localScale.x);
        }
        Assert.Equal(1f, least, 2);
    }

    [Fact]
    public void UnlockLevelTipsShowInTheTutorialPopupAndGrantTwoFreeItemsOnce()
    {
        Boot();
        // the rainbow unlock level of set B (12), in its second package
        Data.Level unlock = Root.packages[1].levels[Director.unlockRainbowItem - 11];
        int rainbows = Wallet.GetItemCount("rainbow");
        for (int round = 0; round < 2; round++)
        {
            Open(Root.packages[1], unlock);
            Assert.True(EngineHost.RunUntil(() => Scene.IsPopupOpen("TutorialPopup"), 10f));
            TutorialPopupHandler tip = UnityEngine.Object.FindObjectOfType<TutorialPopupHandler>();
            Assert.True(tip.small.activeSelf && !tip.full.activeSelf);
            Assert.Equal(TutorialInfo.GetTutorial(Director.unlockRainbowItem, 0).message, tip.smallMessage.text);
            Click<TutorialPopupHandler>("Click");
            Assert.True(EngineHost.RunUntil(() => (tip = UnityEngine.Object.FindObjectOfType<TutorialPopupHandler>()) != null && tip.full.activeSelf, 5f));
            Assert.False(tip.small.activeSelf);
            Assert.Equal("New item!", tip.fullTitle.text);
            Assert.Equal(TutorialInfo.GetTutorial(Director.unlockRainbowItem, 5).message, tip.fullMessage.text);
            // Opened twice, and both rounds see rainbows + 2, so the free items are given only
            // once.
            Assert.Equal(rainbows + 2, Wallet.GetItemCount("rainbow"));
            Click<TutorialPopupHandler>("Close");
            Assert.True(EngineHost.RunUntil(() => !Scene.IsPopupOpen("TutorialPopup"), 5f));
        }
        Assert.True(Root.userdata.record.isUnlockRainbowItem);
        // pc holds the last round's controller, which has the rainbow loaded as its current item.
        Assert.Equal((int)BubbleType.Rainbow, pc.CurrentItemType());
    }
}
