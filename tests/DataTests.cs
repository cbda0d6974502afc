/*
 * Tests the level data that DataContainer<Data.Root> loads for a chosen set. They check that
 * packages and levels are numbered in order, that player records survive a restart and a switch of
 * data set, that tutorial points sit on the right bubbles, and that package and level navigation
 * stops at the ends. Each test gets its own preferences folder. The constructor resets EngineHost,
 * points it at that folder and loads set A, so every test starts as a new player of set A. Dispose
 * deletes the folder.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DataTests : IDisposable
{
    /// <summary>
    /// A new Guid per test instance (format "N": 32 hex digits, no dashes) keeps one test's saved
    /// records from reaching another.
    /// </summary>
    readonly string prefs = Path.Combine(Path.GetTempPath(), "datatests-" + Guid.NewGuid().ToString("N"));

    public DataTests()
    {
        EngineHost.Reset();
        EngineHost.PrefsFolder = prefs;
        Load("A");
    }

    public void Dispose()
    {
        // The folder only exists once something has been saved, so it is checked before the
        // recursive delete.
        if (Directory.Exists(prefs)) Directory.Delete(prefs, true);
    }

    static Data.Root Load(string postfix)
    {
        DataContainer<Data.Root>.SetPostfix(postfix);
        DataContainer<Data.Root>.Reload();
        return DataContainer<Data.Root>.Data;
    }

    [Fact]
    public void DataSetLoadsPackagesAndLevelsInOrder()
    {
        var root = DataContainer<Data.Root>.Data;
        Assert.True(root.packages.Length >= 2);
        Assert.Equal(10, root.packages[0].levels.Length);
        // number runs across every package, so levelNumber counts through the whole set while num
        // restarts at 0 in each package.
        int number = 0;
        for (int i = 0; i < root.packages.Length; i++)
        {
            Assert.Equal(i, root.packages[i].index);
            Assert.True(root.packages[i].record.locked);
            for (int j = 0; j < root.packages[i].levels.Length; j++)
            {
                var level = root.packages[i].levels[j];
                Assert.Equal(j, level.num);
                Assert.Equal(number++, level.levelNumber);
                Assert.True(level.record.locked);
                Assert.NotEmpty(level.bubbles);
                Assert.Equal(3, level.boardCondition.starScore.Length);
            }
        }
        // enough levels for the review popup at index 29 and the level box after 36 clears
        Assert.True(number >= 37);
        // Flattens all packages so the three checks below can find a spinner level, a duck level
        // and a plain level anywhere in the set.
        var levels = root.packages.SelectMany(p => p.levels).ToList();
        Assert.Contains(levels, l => l.isSpinner);
        Assert.Contains(levels, l => l.rubberDuckCount > 0);
        Assert.Contains(levels, l => !l.isSpinner && l.rubberDuckCount == 0);
        Assert.Equal(0, root.StarCount());
    }

    [Fact]
    public void RecordsSurviveRestartAndASetSwitch()
    {
        // A new user of set A clears level 3 with 2 stars; the clear is saved as the play scene does.
        var level = DataContainer<Data.Root>.Data.packages[0].levels[2];
        level.record.isClear = true;
        level.record.starCount = 2;
        level.record.bestScore = 310;
        // Each record owner saves itself: the level, the package and the userdata each need their
        // own SaveContext call.
        level.SaveContext();
        DataContainer<Data.Root>.Data.packages[0].record.locked = false;
        DataContainer<Data.Root>.Data.packages[0].SaveContext();
        DataContainer<Data.Root>.Data.userdata.record.useStarCount = 20;
        DataContainer<Data.Root>.Data.userdata.record.notice = false;
        DataContainer<Data.Root>.Data.userdata.SaveContext();

        // start again: the preferences are read back from disk and the data is loaded anew
        EngineHost.Reset();
        EngineHost.PrefsFolder = prefs;
        var root = Load("A");
        // A different object proves the values that follow were read from storage, not kept in
        // memory.
        Assert.NotSame(level, root.packages[0].levels[2]);
        Assert.True(root.packages[0].levels[2].record.isClear);
        Assert.Equal(2, root.packages[0].levels[2].record.starCount);
        Assert.Equal(310, root.packages[0].levels[2].record.bestScore);
        Assert.False(root.packages[0].levels[3].record.isClear);
        Assert.False(root.packages[0].record.locked);
        // StarCount sums the stored stars, and only level 3 has any: 2.
        Assert.Equal(2, root.StarCount());
        Assert.Equal(20, root.userdata.record.useStarCount);
        Assert.False(root.userdata.record.notice);

        // switching to set B loads B's levels; the records stay with the player, so the map still opens
        var a1 = root.packages[0].levels[1];
        root = Load("B");
        Assert.Equal("B", DataContainer<Data.Root>.GetPostfix());
        Assert.DoesNotContain(a1.bubbles, b => b.t == (int)BubbleType.Bomb);
        Assert.Contains(root.packages[0].levels[1].bubbles, b => b.t == (int)BubbleType.Bomb);
        Assert.True(root.packages[0].levels[2].record.isClear);
        Assert.False(root.packages[0].record.locked);
        Assert.Equal(20, root.userdata.record.useStarCount);
    }

    [Fact]
    public void TutorialPointsShowTheirLevelsDucksAndSpinner()
    {
        foreach (string set in new[] { "A", "B", "D" })
        {
            var root = Load(set);
            var levels = root.packages.SelectMany(p => p.levels).ToList();
            foreach (var level in levels)
            {
                // GetTutorial takes the 1-based level number and a step from 0 to 10, and gives
                // null where there is no tutorial.
                for (int step = 0; step < 11; step++)
                {
                    var tutorial = TutorialInfo.GetTutorial(level.levelNumber + 1, step);
                    if (tutorial == null || tutorial.points == null) continue;
                    if (level.isSpinner)
                    {
                        // data cell (5,6) is the spinner point (9,10) once the board is offset by 4
                        Assert.Equal(new Point(9, 10), tutorial.points[0]);
                        Assert.Contains(level.bubbles, b => b.t == (int)BubbleType.Spinner && b.x + 4 == 9 && b.y + 4 == 10);
                        continue;
                    }
                    // Outside spinner levels, each tutorial point stands on one rubber duck, in
                    // unshifted data coordinates.
                    Assert.Equal(tutorial.points.Length, level.rubberDuckCount);
                    foreach (var p in tutorial.points)
                        Assert.Contains(level.bubbles, b => b.t == (int)BubbleType.RubberDuck && b.x == p.x && b.y == p.y);
                }
            }
        }
    }

    [Fact]
    public void NextAndPreviousStopAtTheEnds()
    {
        var packages = DataContainer<Data.Root>.Data.packages;
        var last = packages[packages.Length - 1];
        Assert.Null(PackageInfo.PrevPackage(packages[0]));
        Assert.Same(packages[1], PackageInfo.NextPackage(packages[0]));
        Assert.Same(packages[packages.Length - 2], PackageInfo.PrevPackage(last));
        Assert.Null(PackageInfo.NextPackage(last));

        var levels = packages[1].levels;
        // Level navigation stays inside one package: the first level of package 1 has no previous
        // level even though package 0 exists.
        Assert.Null(LevelInfo.PrevLevel(packages[1], levels[0]));
        Assert.Same(levels[1], LevelInfo.NextLevel(packages[1], levels[0]));
        Assert.Same(levels[levels.Length - 2], LevelInfo.PrevLevel(packages[1], levels[levels.Length - 1]));
        Assert.Null(LevelInfo.NextLevel(packages[1], levels[levels.Length - 1]));
    }
}
