/*
 * Runs the level editor scene end to end in a throwaway working folder. The constructor copies the
 * shipped data into the folder, makes it the current directory, boots Director, loads set A and
 * waits for EditScene's handler. Tests pick brushes by clicking the view's buttons and place
 * bubbles with simulated mouse presses. They then check what SaveLevel writes into the package
 * text files, what the game and the editor load back, the level sheet CSV, generated boards, the
 * trip into play and back, and the level list commands. Dispose restores the current directory
 * before deleting the folder, since the folder is still the current directory until then.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

// The editor runs in a working folder holding its Assets/Data/text (a copy of the shipped level data).
public class EditorTests : IDisposable
{
    readonly string folder = Path.Combine(Path.GetTempPath(), "editortests-" + Guid.NewGuid().ToString("N"));
    /// <summary>
    /// Captured when the test is built so Dispose can return to it.
    /// </summary>
    readonly string cwd = Directory.GetCurrentDirectory();
    EditSceneHandler edit;

    /// <summary>
    /// Tests compare this file's text before and after an action to prove that nothing, or only
    /// another file, was written.
    /// </summary>
    string Episode1 { get { return Path.Combine(folder, "Assets/Data/text/A/Episode1_package.txt"); } }

    public EditorTests()
    {
        string shipped = Path.Combine(AppContext.BaseDirectory, "Resources", "Data");
        foreach (string file in Directory.GetFiles(shipped, "*", SearchOption.AllDirectories))
        {
            string copy = Path.Combine(folder, "Assets", "Data", Path.GetRelativePath(shipped, file));
            Directory.CreateDirectory(Path.GetDirectoryName(copy));
            File.Copy(file, copy);
        }
        // From here on, relative paths in the editor resolve into the copy, not into the shipped
        // data.
        Directory.SetCurrentDirectory(folder);
        EngineHost.Reset();
        EngineHost.PrefsFolder = Path.Combine(folder, "prefs");
        new GameObject("Director").AddComponent<Director>();     // the host's part: the Play scene's Director
        // Director gets a second of frames before the data is loaded and the scene change is asked
        // for.
        EngineHost.Run(1f);
        DataContainer<Data.Root>.SetPostfix("A");
        DataContainer<Data.Root>.Reload();
        Director.SetUnlockItem();
        Scene.ChangeTo("EditScene", null);
        // Waits up to 2 s, because the scene change completes over frames and not within ChangeTo.
        Assert.True(EngineHost.RunUntil(() => Scene.CurrentScene() != null && (edit = Scene.CurrentScene().GetComponent<EditSceneHandler>()) != null, 2f));
        // One more frame after the handler appears, so its entry work has run before the tests
        // read the board.
        EngineHost.Step();
    }

    public void Dispose()
    {
        EngineHost.Reset();
        Directory.SetCurrentDirectory(cwd);
        Directory.Delete(folder, true);
    }

    static string Cells(Data.Bubble[] bubbles)
    {
        // Turns the bubbles into "type:colour@x,y" entries joined by spaces. For example, type 0
        // with colour 20 at 5,0 gives "0:20@5,0". Order counts, so two lists match only if both
        // content and order agree.
        return string.Join(" ", bubbles.Select(b => b.t + ":" + b.c + "@" + b.x + "," + b.y));
    }

    // A press (left places, right removes) on the board cell, as the mouse gives it.
    void Press(int button, int x, int y)
    {
        // Converts the cell to a screen position for an orthographic camera. The offset from the
        // camera is divided by the half extents (orthographicSize high, orthographicSize × aspect
        // wide), which gives a value from -1 to 1. Adding 1 and halving gives 0 to 1, which is
        // then scaled to pixels. A cell at the camera's centre maps to (width/2, height/2).
        Vector3 world = edit.editCtrl.board.transform.position + Coordinate.PuzzleToWorld(x, y);
        Vector3 v = world - edit.editCtrl.viewCamera.transform.position;
        Camera cam = edit.editCtrl.viewCamera;
        EngineHost.MousePosition = new Vector3((v.x / (cam.orthographicSize * cam.aspect) + 1f) * 0.5f * Screen.width, (v.y / cam.orthographicSize + 1f) * 0.5f * Screen.height, 0f);
        // Button down and button up fall in separate frames, so the handler sees a full press.
        EngineHost.SetMouseButton(button, true);
        EngineHost.Step();
        EngineHost.SetMouseButton(button, false);
        EngineHost.Step();
    }

    // A button of the EditScene view, by the handler method it sends its click to.
    void Brush(string name) { edit.gameObject.GetComponentsInChildren<tk2dUIItem>().Single(i => i.SendMessageOnClickMethodName == name).SimulateClick(); }

    [Fact]
    public void EnterLoadsThePackageAndBrushesBuildALevelThatSavesAndLoadsBack()
    {
        var shipped = DataContainer<Data.Root>.Data.packages[0].levels[0];
        // On entry the editor shows the first level of the first package of set A, with its move
        // count.
        Assert.Equal(Cells(shipped.bubbles), Cells(edit.editCtrl.GetBubbles()));
        Assert.Equal(shipped.boardCondition.moveCount, edit.conditions.move);

        Brush("OnClickClear");
        Brush("OnClickRed"); Press(0, 4, 0); Press(0, 5, 0); Press(0, 6, 1);
        Brush("OnClickBlue"); Press(0, 6, 0); Press(0, 5, 0);   // blue on red packs both colours: 20
        Brush("OnClickLego"); Press(0, 4, 1);
        Brush("OnClickRed"); Press(1, 6, 1);                     // right button removes
        Brush("OnClickLadybird"); Press(0, 6, 0);                // on the generator layer, over 6,0
        edit.conditions.color = new[] { BubbleColor.Red, BubbleColor.Blue };
        edit.conditions.move = 12;
        edit.conditions.starCount = new[] { 0, 500, 900 };
        // The right-button press removed the red at 6,1, and the ladybird is absent because
        // GetBubbles lists only the bubble layer.
        string built = "0:0@4,0 0:20@5,0 0:2@6,0 1:0@4,1";
        Assert.Equal(built, Cells(edit.editCtrl.GetBubbles()));

        edit.conditions.SaveLevel(0);
        EngineHost.Step();
        // What the editor wrote is what the game loads, and what the editor loads back.
        DataContainer<Data.Root>.Reload();
        var saved = DataContainer<Data.Root>.Data.packages[0].levels[0];
        Assert.Equal(built, Cells(saved.bubbles));
        // The colours are stored as their int values: Red and Blue come out as 0 and 2.
        Assert.Equal(new[] { 0, 2 }, saved.boardCondition.color);
        Assert.Equal(new[] { 30, 500, 900 }, saved.boardCondition.starScore);   // star 1 = the match scores
        Assert.Equal(12, saved.boardCondition.moveCount);
        // Loading another level first makes the next LoadLevel really replace the board from the
        // file.
        edit.conditions.LoadLevel(2);
        edit.conditions.LoadLevel(1);
        Assert.Equal(built, Cells(edit.editCtrl.GetBubbles()));
        Assert.Equal(12, edit.conditions.move);

        // The level sheet is made from the saved files.
        string csv = Path.Combine(Application.dataPath, "..", "LevelInfo", "LevelInfoA.csv");
        edit.conditions.MakeLevelInfo();
        // normal 2, lego 1, fusion 1, and the ladybird in its own (last) column
        Assert.Equal("1,1,all clear,12,2,4,2,2,0,0,0,0,0,1,0,0,1,0,0,0,0,0,0,0,0,0,1", File.ReadAllLines(csv)[1]);
        File.Delete(csv);
    }

    [Fact]
    public void AnAllBurstLevelHoldingARubberDuckIsRefusedWithItsAlertAndNothingIsWritten()
    {
        // The file text is captured first; matching it at the end proves the refused save wrote
        // nothing.
        string before = File.ReadAllText(Episode1);
        Brush("OnClickRubberDuck");                              // only for collect levels
        // Alerts reach EngineHost.Log as lines prefixed "Platform.SystemAlert : ".
        Assert.Contains(EngineHost.Log, l => l.StartsWith("Platform.SystemAlert : Collect Rubber Duck"));
        // The clear type is switched to collect only to place the duck, then set back so the save
        // meets a duck on an all-burst level.
        edit.conditions.clearType = EditClearType.CollectRubberDuck;
        Brush("OnClickRed"); Brush("OnClickRubberDuck"); Press(0, 5, 5);
        Assert.Contains(edit.editCtrl.GetBubbles(), b => b.t == (int)BubbleType.RubberDuck && b.x == 5 && b.y == 5);
        edit.conditions.clearType = EditClearType.AllBurst;
        edit.conditions.SaveLevel(0);
        EngineHost.Step();
        Assert.Contains(EngineHost.Log, l => l.StartsWith("Platform.SystemAlert : All Burst - 1"));
        Assert.Equal(before, File.ReadAllText(Episode1));
    }

    [Fact]
    public void GeneratedBoardsHaveTheShapeAsked()
    {
        edit.conditions.shape = BOARD_SHAPE.HEXAGON;
        edit.conditions.shapeSize = 2;
        edit.conditions.MakeBoard();
        var rows = edit.editCtrl.GetBubbles().GroupBy(b => b.y).ToDictionary(g => g.Key, g => g.Count());
        // Rows are grouped by y and counted. The hexagon of size 2 spans rows 4 to 8 with 3, 4, 5,
        // 4, 3 cells; the rectangle of the same size alternates 5 and 4.
        Assert.Equal(new Dictionary<int, int> { { 4, 3 }, { 5, 4 }, { 6, 5 }, { 7, 4 }, { 8, 3 } }, rows);
        edit.conditions.shape = BOARD_SHAPE.RECTANGLE;
        edit.conditions.MakeBoard();
        rows = edit.editCtrl.GetBubbles().GroupBy(b => b.y).ToDictionary(g => g.Key, g => g.Count());
        Assert.Equal(new Dictionary<int, int> { { 4, 5 }, { 5, 4 }, { 6, 5 }, { 7, 4 }, { 8, 5 } }, rows);

        // Pattern levels: random-coloured pieces stacked from the shipped patterns.
        edit.conditions.RandomGenerator();
        var bubbles = edit.editCtrl.GetBubbles();
        // At least 24 pieces, each of type 0 with colour 99.
        Assert.True(bubbles.Length >= 4 * 6 && bubbles.All(b => b.t == 0 && b.c == 99));
        edit.conditions.Generator();
        EngineHost.Step(); EngineHost.Step();                   // the alert answers "yes" on the next frame
        // The generator writes ten package files straight into Assets/Data/text, not under a set
        // folder.
        Assert.Equal(10, Directory.GetFiles("Assets/Data/text", "generator_*_package.txt").Length);
        edit.conditions.selectGeneratorPackageName = GENERATOR_PACKAGE_NAME.HEXA_QUAD;
        edit.conditions.GetRandomGeneratorLevel();
        Assert.Contains(edit.editCtrl.GetBubbles(), b => b.c == 99);
    }

    [Fact]
    public void PlaySavesTheLevelPlaysItWithIsEditAndLeavingReturnsToTheEditor()
    {
        Brush("OnClickRed"); Press(0, 5, 3);
        // Play saves the level and switches to PlayScene; the wait below allows 10 s for the game
        // to reach its PLAY state.
        Brush("OnClickPlay");

        PlaySceneHandler play = null;
        Assert.True(EngineHost.RunUntil(() => Scene.CurrentScene() != null && (play = Scene.CurrentScene().GetComponent<PlaySceneHandler>()) != null
            && play.puzzleCtrl.State == GAMESTATE.PLAY, 10f));
        // The red placed at 5,3 in the editor is on the play grid.
        Assert.Equal(0, play.puzzleCtrl.grid.Get(5, 3).bubbleInfo.c);

        Scene.SendMessage<PlaySceneHandler>("OnClickPause");
        Assert.True(EngineHost.RunUntil(() => Scene.IsPopupOpen("SettingPopup"), 3f));
        // Back from a play started by the editor returns to EditScene, and the placed bubble is
        // still there.
        Scene.SendMessage<SettingPopupHandler>("OnClickBack");
        Assert.True(EngineHost.RunUntil(() => Scene.CurrentScene() != null && (edit = Scene.CurrentScene().GetComponent<EditSceneHandler>()) != null, 5f));
        EngineHost.Step();
        Assert.Contains(edit.editCtrl.GetBubbles(), b => b.x == 5 && b.y == 3 && b.c == 0);
    }

    [Fact]
    public void SwitchingThePackageLoadsItsLevelAndSavesIntoItsFile()
    {
        string episode1 = File.ReadAllText(Episode1);
        string episode2 = Path.Combine(folder, "Assets/Data/text/A/Episode2_package.txt");
        edit.conditions.packageName = "Episode2";
        edit.conditions.LoadLevel(3);
        // LoadLevel(3) matches element [2] of Episode2's file, read directly as JSON.
        Assert.Equal(Cells(JsonFx.Json.JsonReader.Deserialize<Data.Level[]>(File.ReadAllText(episode2))[2].bubbles), Cells(edit.editCtrl.GetBubbles()));

        Brush("OnClickClear"); Brush("OnClickRed"); Press(0, 5, 0);
        edit.conditions.color = new[] { BubbleColor.Red };
        edit.conditions.SaveLevel(2);
        EngineHost.Step();
        Assert.Equal("0:0@5,0", Cells(JsonFx.Json.JsonReader.Deserialize<Data.Level[]>(File.ReadAllText(episode2))[2].bubbles));
        // Saving into Episode2 leaves Episode1's text untouched.
        Assert.Equal(episode1, File.ReadAllText(Episode1));
    }

    // Each level of the file as "bubbles/moves".
    string Levels()
    {
        // For example, "1/19" is one bubble and 19 moves.
        return string.Join(" ", JsonFx.Json.JsonReader.Deserialize<Data.Level[]>(File.ReadAllText(Episode1)).Select(l => l.bubbles.Length + "/" + l.boardCondition.moveCount));
    }

    [Fact]
    public void LevelCommandsEditThePackageFileAndTheDataSetSwitches()
    {
        Brush("OnClickClear"); Brush("OnClickRed"); Press(0, 5, 0);
        edit.conditions.color = new[] { BubbleColor.Red };
        edit.conditions.SaveLevel(1);                            // level 2 becomes one red bubble
        // Indices are 0-based: the first two levels swap, so the one-bubble level saved at index 1
        // comes first.
        edit.conditions.ChangeLevel(0, 1);
        Assert.StartsWith("1/19 15/19 15/19 ", Levels());
        // A copy of index 0 is put in at index 2, and the later levels move up by one.
        edit.conditions.CopyLevel(2, 0, "");
        Assert.StartsWith("1/19 15/19 1/19 15/19 ", Levels());
        edit.conditions.Add(1);                                  // a blank level put in at 2
        // A blank level has no bubbles and 40 moves.
        Assert.StartsWith("1/19 0/40 15/19 1/19 ", Levels());
        edit.conditions.DeleteLevel(0);
        Assert.StartsWith("0/40 15/19 1/19 15/19 ", Levels());
        int count = Levels().Split(' ').Length;
        edit.conditions.New(0);                                  // a blank level at the end, now shown
        Assert.Equal(count + 1, Levels().Split(' ').Length);
        // levelIndex is 1-based, so the new last level of count + 1 levels is number count + 1.
        Assert.Equal(count + 1, edit.conditions.levelIndex);
        Assert.Empty(edit.editCtrl.GetBubbles());
        // With count + 1 levels, index count - 1 is the second-to-last; after the delete the blank
        // last level is shown, with its 40 moves.
        edit.conditions.DeleteLevel(count - 1);                  // the second-to-last: the blank level takes its place, shown
        Assert.Equal(count, Levels().Split(' ').Length);
        Assert.Empty(edit.editCtrl.GetBubbles());
        Assert.Equal(40, edit.conditions.move);

        edit.conditions.levelIndex = 1;
        // The data set button moves from A to B, updates the label, and shows B's level at the
        // 1-based levelIndex 1.
        Brush("OnClickDataSet");
        Assert.Equal("B", DataContainer<Data.Root>.GetPostfix());
        Assert.Equal("DataSet : B", edit.dataSet.text);
        Assert.Equal(Cells(DataContainer<Data.Root>.Data.packages[0].levels[0].bubbles), Cells(edit.editCtrl.GetBubbles()));
    }
}
