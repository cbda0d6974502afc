/*
 * Holds one level's editor settings (move count, bubble colors, star counts, fixed bubbles, clear
 * type, board shape) as public fields. It also exposes Action fields that other components attach
 * handlers to. Each public command method only invokes its matching Action, so this component does
 * no level work itself. The two size methods give each board shape's allowed size range.
 */
using UnityEngine;
using System;

public class EditLevelConditions : MonoBehaviour {
    [HideInInspector]
    public int levelIndex;
    /// <summary>
    /// Default move count, which Init restores to the same 40.
    /// </summary>
    public int move = 40;
    public BubbleColor[] color = new[] { BubbleColor.Red, BubbleColor.Green, BubbleColor.Blue, BubbleColor.Orange };
    /// <summary>
    /// Three entries, all zero by default; Init replaces this with a fresh three-element zero
    /// array.
    /// </summary>
    public int[] starCount = new[] { 0, 0, 0 };
    [HideInInspector]
    public int levelLength;
    [HideInInspector]
    public string prevPackageName;

    public string packageName;
    public BubbleColor[] fixedBubble;
    public EditClearType clearType;

    [HideInInspector]
    public int rubberDuckCount;
    [HideInInspector]
    public string packageTextName;
    [HideInInspector]
    public bool isSpinner;
    [HideInInspector]
    public BOARD_SHAPE shape;
    [HideInInspector]
    public int shapeSize = 1;
    [HideInInspector]
    public string copyPackage;
    [HideInInspector]
    public GENERATOR_PACKAGE_NAME selectGeneratorPackageName;

    /// <summary>
    /// Resets only move, color, starCount, fixedBubble and clearType; levelIndex, packageName,
    /// shape, shapeSize and the other hidden fields keep their values. fixedBubble becomes an empty
    /// array rather than null.
    /// </summary>
    public void Init() {
        move = 40;
        color = new[] { BubbleColor.Red, BubbleColor.Green, BubbleColor.Blue, BubbleColor.Orange };
        starCount = new int[3];
        fixedBubble = new BubbleColor[0];
        starCount = new int[3];
        clearType = EditClearType.AllBurst;
    }

    public Action<int> OnLevelLoad;
    /// <summary>
    /// Every wrapper method below follows this pattern: invoke the matching Action if a handler is
    /// attached, otherwise return with no effect. Because Actions are multicast, all attached
    /// handlers run in subscription order, and an exception in one stops the later ones from
    /// running.
    /// </summary>
    public void LoadLevel(int index) {
        if (OnLevelLoad != null) {
            OnLevelLoad(index);
        }
    }

    public Action<int> OnDeleteLevel;
    public Action<int, int> OnChangeLevel;
    public Action<int> OnNew;
    public Action<int> OnAdd;
    public Action<int> OnSaveLevel;
    public Action<int, int, string> OnCopyLevel;
    public Action OnStarCheck;
    public Action OnMakeBoard;
    public Action OnMakeLevelInfo;
    public Action OnGenerator;
    public Action OnRandomGenerator;
    public Action OnGetRandomGeneratorLevel;
    public Action<bool> OnSetSpinner;
    /// <summary>
    /// 클리어 타입을 바꿨다!
    /// </summary>
    public Action OnChangeClearType;

    public void ChangeLevel(int index, int index2) {
        if (OnChangeLevel != null) {
            OnChangeLevel(index, index2);
        }
    }

    public void DeleteLevel(int index) {
        if (OnDeleteLevel != null) {
            OnDeleteLevel(index);
        }
    }

    public void New(int index) {
        if (OnNew != null) {
            OnNew(index);
        }
    }

    public void Add(int index) {
        if (OnAdd != null) {
            OnAdd(index);
        }
    }

    public void SaveLevel(int index) {
        if (OnSaveLevel != null) {
            OnSaveLevel(index);
        }
    }

    /// <summary>
    /// The arguments are passed through unchanged and in the same order, with no check on the
    /// indices or the package string.
    /// </summary>
    public void CopyLevel(int index, int index2, string package) {
        if (OnCopyLevel != null) {
            OnCopyLevel(index, index2, package);
        }
    }

    public void ChangeClearType() {
        if (OnChangeClearType != null) {
            OnChangeClearType();
        }
    }

    public void StarCheck() {
        if (OnStarCheck != null) {
            OnStarCheck();
        }
    }

    public void MakeBoard() {
        if (OnMakeBoard != null) {
            OnMakeBoard();
        }
    }

    public void MakeLevelInfo() {
        if (OnMakeLevelInfo != null) {
            OnMakeLevelInfo();
        }
    }

    public void Generator() {
        if (OnGenerator != null) {
            OnGenerator();
        }
    }

    public void RandomGenerator() {
        if (OnRandomGenerator != null) {
            OnRandomGenerator();
        }
    }

    public void GetRandomGeneratorLevel() {
        if (OnGetRandomGeneratorLevel != null) {
            OnGetRandomGeneratorLevel();
        }
    }

    public void SetSpinner(bool isSpinner) {
        if (OnSetSpinner != null) {
            OnSetSpinner(isSpinner);
        }
    }

    /// <summary>
    /// Returns 2 for each of the seven listed shapes and 0 for any other BOARD_SHAPE value, so a 0
    /// result means the shape has no entry here.
    /// </summary>
    public int GetMinShapeSize(BOARD_SHAPE _shape) {
        int minSize = 0;
        switch (_shape) {
            case BOARD_SHAPE.HEXAGON: minSize = 2; break;
            case BOARD_SHAPE.TRIANGLE: minSize = 2; break;
            case BOARD_SHAPE.STAR: minSize = 2; break;
            case BOARD_SHAPE.CIRCLE: minSize = 2; break;
            case BOARD_SHAPE.DIAMOND: minSize = 2; break;
            case BOARD_SHAPE.PARALLELOGRAM: minSize = 2; break;
            case BOARD_SHAPE.RECTANGLE: minSize = 2; break;
        }

        return minSize;
    }

    /// <summary>
    /// Pairs with GetMinShapeSize to bound a size. HEXAGON, CIRCLE and RECTANGLE allow up to 4, and
    /// the other listed shapes allow up to 3, so TRIANGLE spans 2 to 3. Unlisted shapes give 0,
    /// which makes a 0 to 0 range.
    /// </summary>
    public int GetMaxShapeSize(BOARD_SHAPE _shape) {
        int maxSize = 0;
        switch (_shape) {
            case BOARD_SHAPE.HEXAGON: maxSize = 4; break;
            case BOARD_SHAPE.TRIANGLE: maxSize = 3; break;
            case BOARD_SHAPE.STAR: maxSize = 3; break;
            case BOARD_SHAPE.CIRCLE: maxSize = 4; break;
            case BOARD_SHAPE.DIAMOND: maxSize = 3; break;
            case BOARD_SHAPE.PARALLELOGRAM: maxSize = 3; break;
            case BOARD_SHAPE.RECTANGLE: maxSize = 4; break;
        }

        return maxSize;
    }
}
