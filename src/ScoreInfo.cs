using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Score of the level being played. The combo counters start at -1: the first popping (or
/// dropping) shot makes them 0, and each further one in a row raises the index into the
/// multiplier tables (pop up to 7, drop up to 2).
/// </summary>
public class ScoreInfo
{
    public int score;
    public int star;

    public int popScore;
    public int dropScore;
    public int dropCount;

    public int popCombo = -1;
    public int dropCombo = -1;
    public int boosterPopCombo = -1;

    public int[] popComboMultiple = new int[] { 0, 1, 2, 3, 4, 5, 6, 7 };
    public int[] dropComboMultiple = new int[] { 1, 2, 3 };

    public List<Vector3> popComboPositions = new List<Vector3>();
    public List<Vector3> dropComboPositions = new List<Vector3>();
    public List<BubbleHandler> matchBubbles = new List<BubbleHandler>();
}
