/*
 * Runs the level editor scene. When the scene is entered it subscribes handlers to the events
 * raised by EditLevelConditions, and it removes those same handlers when the scene is left. Most
 * handlers follow the same steps: read the current package file of levels as JSON, change the
 * list, renumber it and write the whole file back. They then call LoadPackage to reread the file,
 * pick a level into the shared `level` field, and call LoadLevel, which pushes that level into
 * EditCtrl and copies its settings back into the conditions. Save does the reverse, building a
 * level from the conditions plus the board held by EditCtrl. Other routines export a CSV summary
 * of all episodes, build random levels by stacking pattern levels, and rewrite episode files in
 * bulk.
 */
using System;
using System.Linq;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using JsonFx;
using JsonFx.Json;
using PriveLio;

/// <summary>
/// Scene handler that connects the editor UI (conditions, buttons, preview bubble) to the package
/// files on disk. The shared state is editPackage and level: most handlers replace them before
/// calling LoadLevel.
/// </summary>
public class EditSceneHandler : MonoBehaviour, IGameScene, IHandlerBase
{
    /// <summary>
    /// Only its aspect ratio is read, in OnEnterScene, to place btn.
    /// </summary>
    [SerializeField]
    Camera cam;
    [SerializeField]
    GameObject curtain;
    /// <summary>
    /// Holds the board being edited. Init resets it, LevelLoad fills it from a level, and
    /// GetBubbles, GetCovers and GetCreators read it back when GetLevel builds a level to save.
    /// </summary>
    public EditCtrl editCtrl;

    /// <summary>
    /// Raises the editor events and stores the editor settings. Its levelIndex is 1-based in
    /// OnLevelLoad and OnClickPlay, while the index passed to the delete, change, add, save and
    /// copy handlers is used as 0-based.
    /// </summary>
    public EditLevelConditions conditions;
    /// <summary>
    /// Preview of editCtrl.currentBubble. Every palette handler calls SetData on it after changing
    /// that bubble, so the preview shows the current selection.
    /// </summary>
    public BubbleHandler currentBubble;

    public GameObject btn;
    public TextMeshPro dataSet;
    /// <summary>
    /// Levels of the package last read by LoadPackage, with num set to each level's array position.
    /// It stays null until the first load, which OnLevelLoad checks for.
    /// </summary>
    Data.Package editPackage;
    /// <summary>
    /// Level most recently selected, loaded or generated. LoadLevel reads it, so a handler must
    /// assign it before calling LoadLevel.
    /// </summary>
    Data.Level level;

    float time;

    void Update()
    {

    }

    public void DoDataExchange()
    {

    }

    public void OnEnterScene(object param)
    {
        // Every += here has a matching -= in OnLeaveScene. A handler added without its removal
        // would stay attached to conditions after the scene is left.
        conditions.OnLevelLoad += OnLevelLoad;
        conditions.OnDeleteLevel += OnDeleteLevel;
        conditions.OnChangeLevel += OnChangeLevel;
        conditions.OnNew += OnNew;
        conditions.OnAdd += OnAdd;
        conditions.OnSaveLevel += OnSaveLevel;
        conditions.OnCopyLevel += OnCopyLevel;
        conditions.OnStarCheck += OnClickStarCheck;
        conditions.OnSetSpinner += OnSetSpinner;
        conditions.OnMakeBoard += OnMakeBoard;
        conditions.OnMakeLevelInfo += OnMakeLevelInfo;

        conditions.OnGenerator += OnGenerator;
        conditions.OnRandomGenerator += OnRandomGenerator;

        conditions.OnGetRandomGeneratorLevel += OnGetRandomGeneratorLevel;

        // The board is reset before the first load. OnLevelLoad can return without loading
        // anything, and then the editor starts with this empty board.
        editCtrl.Init();
        // levelIndex is passed as a 1-based number; OnLevelLoad subtracts one to reach the array
        // slot.
        OnLevelLoad(conditions.levelIndex);

        // Shows the active data set postfix. OnClickDataSet rewrites this label when the data set
        // is cycled.
        dataSet.text = "DataSet : " + DataContainer<Data.Root>.GetPostfix();

        // Picks btn's x position from the screen aspect ratio. For example, 1080x1920 gives
        // 0.5625, so btn goes to x = 1.1, and a 3:4 screen gives 0.75, so btn goes to x = -0.7.
        if (cam.aspect >= 0.6f)
        {
            btn.transform.localPosition = new Vector3(-0.7f, 0, 0);
        }
        else
        {
            btn.transform.localPosition = new Vector3(1.1f, 0, 0);
        }
    }

    public void OnLeaveScene()
    {
        conditions.OnLevelLoad -= OnLevelLoad;
        conditions.OnDeleteLevel -= OnDeleteLevel;
        conditions.OnChangeLevel -= OnChangeLevel;
        conditions.OnNew -= OnNew;
        conditions.OnAdd -= OnAdd;
        conditions.OnSaveLevel -= OnSaveLevel;
        conditions.OnCopyLevel -= OnCopyLevel;
        conditions.OnStarCheck -= OnClickStarCheck;
        conditions.OnSetSpinner -= OnSetSpinner;
        conditions.OnMakeBoard -= OnMakeBoard;
        conditions.OnMakeLevelInfo -= OnMakeLevelInfo;

        conditions.OnGenerator -= OnGenerator;
        conditions.OnRandomGenerator -= OnRandomGenerator;

        conditions.OnGetRandomGeneratorLevel -= OnGetRandomGeneratorLevel;

        // The board is deleted only after every handler has been detached.
        editCtrl.Delete();
    }

    /// <summary>
    /// Loads "&lt;packageName&gt;_package" through JsonFileSystem, first installing a
    /// ResourceFileSystem if no valid one is set. It catches only FileNotFoundException; a missing
    /// file becomes an empty package, and any other read or parse error propagates.
    /// </summary>
    void LoadPackage(string packageName)
    {
        Data.Level[] levels;
        try
        {
            string name = packageName + "_package";
            Debug.Log(packageName);
            if (!JsonFileSystem.HasVaileFileSystem())
            {
                JsonFileSystem.SetFileSystem(new ResourceFileSystem());
            }
            levels = JsonReader.Deserialize<Data.Level[]>(JsonFileSystem.Read(name));
        }
        catch (FileNotFoundException ex)
        {
            Debug.Log(ex);
            levels = new Data.Level[0];
        }

        editPackage = new Data.Package();
        editPackage.levels = levels;
        // Renumbers num to each level's 0-based position, so three levels get 0, 1 and 2, whatever
        // the file stored.
        for (int i = 0; i < editPackage.levels.Length; i++)
        {
            editPackage.levels[i].num = i;
        }
        // levelLength follows the package just read. OnNew relies on it to point levelIndex at the
        // last level, and OnSaveLevel relies on it to choose between add and update.
        conditions.levelLength = editPackage.levels.Length;
        // Recording the name here lets OnLevelLoad skip rereading the file while the package name
        // is unchanged.
        conditions.prevPackageName = packageName;
    }

    /// <summary>
    /// Copies the level in the `level` field into the board and the conditions. It is the inverse
    /// of GetLevel. It expects `level` and the boardCondition arrays color, startColor and
    /// starScore to be non-null.
    /// </summary>
    void LoadLevel()
    {
        // Init runs before LevelLoad so the board holds only the new level's bubbles.
        editCtrl.Init();
        editCtrl.LevelLoad(level);

        conditions.isSpinner = level.isSpinner;

        conditions.move = level.boardCondition.moveCount;
        conditions.color = new BubbleColor[level.boardCondition.color.Length];

        // A spinner level takes precedence over the duck count. For example, isSpinner false with
        // rubberDuckCount 3 gives CollectRubberDuck with 3, and both unset gives AllBurst with 0.
        // GetLevel keeps the duck count only for CollectRubberDuck, so a save and reload returns
        // the same clear type.
        if (level.isSpinner)
        {
            conditions.clearType = EditClearType.Spinner;
            conditions.rubberDuckCount = 0;
        }
        else if (level.rubberDuckCount > 0)
        {
            conditions.clearType = EditClearType.CollectRubberDuck;
            conditions.rubberDuckCount = level.rubberDuckCount;
        }
        else
        {
            conditions.clearType = EditClearType.AllBurst;
            conditions.rubberDuckCount = 0;
        }

        for (int i = 0; i < conditions.color.Length; i++)
        {
            // Stored ints are cast straight to BubbleColor; no range check is done here.
            conditions.color[i] = (BubbleColor)level.boardCondition.color[i];
        }
        conditions.fixedBubble = new BubbleColor[level.boardCondition.startColor.Length];
        for (int i = 0; i < conditions.fixedBubble.Length; i++)
        {
            conditions.fixedBubble[i] = (BubbleColor)level.boardCondition.startColor[i];
        }
        conditions.starCount = level.boardCondition.starScore;

        // Refreshes the preview, because editCtrl.Init above may have changed
        // editCtrl.currentBubble.
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }
    /// <summary>
    /// index is 1-based: index 1 shows levels[0]. The package is reread only when the selected
    /// package name differs from the last one loaded.
    /// </summary>
    void OnLevelLoad(int index)
    {
        if (conditions.packageName != conditions.prevPackageName)
        {
            LoadPackage(conditions.packageName);
        }
        // Only the upper bound is checked. With 5 levels, index 6 gives 5 >= 5, so the call
        // returns and the board keeps its previous contents.
        if (editPackage == null || index - 1 >= editPackage.levels.Length)
        {
            return;
        }
        level = editPackage.levels[index - 1];
        LoadLevel();
    }

    /// <summary>
    /// Deletes the level at 0-based index, rereads the file, and shows the level that now sits at
    /// that slot, or the one before it if the deleted level was last. With 5 levels, deleting index
    /// 4 leaves 4, so 4 &lt;= 4 selects levels[3]. Deleting index 1 selects the new levels[1],
    /// which was levels[2] before.
    /// </summary>
    void OnDeleteLevel(int index)
    {
        DeleteLevel(index);
        LoadPackage(conditions.packageName);
        if (editPackage.levels.Length <= index)
        {
            level = editPackage.levels[index - 1];
        }
        else
        {
            level = editPackage.levels[index];
        }
        LoadLevel();
    }

    /// <summary>
    /// After the swap, slot index holds the level that was at index2, and that level is shown.
    /// </summary>
    void OnChangeLevel(int index, int index2)
    {
        ChangeLevel(index, index2);
        LoadPackage(conditions.packageName);
        level = editPackage.levels[index];
        LoadLevel();
    }

    /// <summary>
    /// Resets both the board and the editor settings. OnNew and OnAdd call it so that Save builds
    /// its level from the reset state.
    /// </summary>
    void Init()
    {
        editCtrl.Init();
        conditions.Init();
    }

    /// <summary>
    /// Appends a level built from the reset editor and jumps to it. With 4 levels, levelLength
    /// becomes 5 after the reload, levelIndex is set to 5, and levels[4] is shown. The index
    /// argument is passed to Save but is ignored for "add".
    /// </summary>
    void OnNew(int index)
    {
        Init();
        if (Save(index, "add"))
        {
            LoadPackage(conditions.packageName);
            conditions.levelIndex = conditions.levelLength;
            level = editPackage.levels[conditions.levelIndex - 1];
            LoadLevel();
        }
    }

    /// <summary>
    /// Inserts a level built from the reset editor at the 0-based index and shows it there. For an
    /// empty package, Save appends instead, and levels[index] is read after the reload.
    /// </summary>
    void OnAdd(int index)
    {
        Init();
        if (Save(index, "insert"))
        {
            LoadPackage(conditions.packageName);
            level = editPackage.levels[index];
            LoadLevel();
        }
    }

    /// <summary>
    /// An empty package cannot take "update", because that writes to an existing slot, so the first
    /// save uses "add" and shows levels[0]. Later saves use "update", which runs IsValidLevel. When
    /// validation fails, nothing is written and the board is left as it is.
    /// </summary>
    void OnSaveLevel(int index)
    {
        if (conditions.levelLength == 0)
        {
            if (Save(index, "add"))
            {
                LoadPackage(conditions.packageName);
                level = editPackage.levels[0];
                LoadLevel();
            }
        }
        else
        {
            if (Save(index, "update"))
            {
                LoadPackage(conditions.packageName);
                level = editPackage.levels[index];
                LoadLevel();
            }
        }
    }

    /// <summary>
    /// An empty or same package name copies within the current package; any other name copies from
    /// that package into the current one. In both cases the current package is reread and slot
    /// index is shown.
    /// </summary>
    void OnCopyLevel(int index, int index2, string package)
    {
        if (package.Equals(conditions.packageName) || package.Equals(""))
        {
            CopyLevel(index, index2);
        }
        else
        {
            CopyLevel(index, index2, package);
        }

        LoadPackage(conditions.packageName);
        level = editPackage.levels[index];
        LoadLevel();
    }

    /// <summary>
    /// Read-modify-write of the whole current package file. The levels on disk come from GetLevels,
    /// the edited level from GetLevel. type selects the change: "add" appends, "insert" inserts at
    /// index (or appends to an empty list), and "update" validates and then replaces slot index.
    /// Only "update" can return false. Any other type string writes the list back unchanged except
    /// for renumbering.
    /// </summary>
    bool Save(int index, string type)
    {
        List<Data.Level> tempLevels = GetLevels();

        Data.Level saveLevel = GetLevel();
        // Star 1 is always recomputed from the board's bubbles on save; entries 1 and 2 keep the
        // values taken from conditions.starCount.
        if (saveLevel.boardCondition.starScore.Length != 0)
        {
            saveLevel.boardCondition.starScore[0] = GetStar1Score(saveLevel);
        }

        if (type.Equals("add"))
        {
            tempLevels.Add(saveLevel);
        }
        else if (type.Equals("insert"))
        {
            if (tempLevels.Count == 0)
            {
                tempLevels.Add(saveLevel);
            }
            else
            {
                // List.Insert accepts index equal to Count, which appends, and throws
                // ArgumentOutOfRangeException for larger values.
                tempLevels.Insert(index, saveLevel);
            }
        }
        else if (type.Equals("update"))
        {
            if (!IsValidLevel(saveLevel)) return false;
            // The list indexer throws for an index outside the list, so an update needs an
            // existing slot.
            tempLevels[index] = saveLevel;
        }

        // Renumbering after the change keeps num equal to list position, for example after an
        // insert at 1 the old 1 and 2 become 2 and 3.
        for (int i = 0; i < tempLevels.Count; i++)
        {
            tempLevels[i].num = i;
        }
        string json = JsonWriter.Serialize(tempLevels);

        string postfix = "";
        // A data set postfix adds a subfolder. With postfix "B" and package "Episode3" the path is
        // Assets/Data/text/B/Episode3_package.txt; with no postfix it is
        // Assets/Data/text/Episode3_package.txt. The path is relative, so File resolves it against
        // the process working directory.
        if (!string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
        {
            postfix = DataContainer<Data.Root>.GetPostfix() + "/";
        }
        File.WriteAllText("Assets/Data/text/" + postfix + conditions.packageName + "_package.txt", json);
        return true;
    }

    /// <summary>
    /// Adds up BubbleScore.matchScore for each bubble's type. If matchScore gave 10 for each of 12
    /// bubbles, star 1 would be 120. Covers and creators are not counted.
    /// </summary>
    int GetStar1Score(Data.Level saveLevel)
    {
        int star1Sum = 0;
        for (int i = 0; i < saveLevel.bubbles.Length; i++)
        {
            star1Sum += BubbleScore.matchScore[(BubbleType)saveLevel.bubbles[i].t];
        }
        return star1Sum;
    }

    /// <summary>
    /// Writes the current package with the levels at index1 and index2 swapped. With five levels
    /// and a swap of 1 and 3, the new order is 0, 3, 2, 1, 4. When index1 equals index2, the first
    /// branch matches and the list is unchanged. Both indices must lie inside the list, or the read
    /// of the other one throws.
    /// </summary>
    public void ChangeLevel(int index1, int index2)
    {
        List<Data.Level> tempLevels = new List<Data.Level>();
        List<Data.Level> tempLevels1 = GetLevels();

        for (int i = 0; i < tempLevels1.Count; i++)
        {
            if (i == index1)
            {
                tempLevels.Add(tempLevels1[index2]);
            }
            else if (i == index2)
            {
                tempLevels.Add(tempLevels1[index1]);
            }
            else
            {
                tempLevels.Add(tempLevels1[i]);
            }
        }

        for (int i = 0; i < tempLevels.Count; i++)
        {
            tempLevels[i].num = i;
        }
        string json = JsonWriter.Serialize(tempLevels);

        string postfix = "";
        if (!string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
        {
            postfix = DataContainer<Data.Root>.GetPostfix() + "/";
        }
        File.WriteAllText("Assets/Data/text/" + postfix + conditions.packageName + "_package.txt", json);
    }

    /// <summary>
    /// Overwrites slot index1 with the level at index2 and keeps index2 in place. A, B, C, D with
    /// CopyLevel(0, 2) becomes C, B, C, D, so the level that was at index1 is no longer in the
    /// file. The length does not change.
    /// </summary>
    public void CopyLevel(int index1, int index2)
    {
        List<Data.Level> tempLevels = new List<Data.Level>();
        List<Data.Level> tempLevels1 = GetLevels();
        List<Data.Level> tempLevels2 = GetLevels();

        for (int i = 0; i < tempLevels1.Count; i++)
        {
            if (i == index1)
            {
                tempLevels.Add(tempLevels1[index2]);
            }
            else if (i == index2)
            {
                // Slot index2 is filled from the second read rather than from tempLevels1, so the
                // two slots come from separately deserialized lists.
                tempLevels.Add(tempLevels2[index2]);
            }
            else
            {
                tempLevels.Add(tempLevels1[i]);
            }
        }

        for (int i = 0; i < tempLevels.Count; i++)
        {
            tempLevels[i].num = i;
        }
        string json = JsonWriter.Serialize(tempLevels);

        string postfix = "";
        if (!string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
        {
            postfix = DataContainer<Data.Root>.GetPostfix() + "/";
        }
        File.WriteAllText("Assets/Data/text/" + postfix + conditions.packageName + "_package.txt", json);
    }

    /// <summary>
    /// Replaces slot index1 of the current package with level index2 of another package, keeping
    /// the current length. A, B, C with index1 = 1 becomes A, X, C, where X is the source level.
    /// The source is read through JsonFileSystem, with the same fallback to ResourceFileSystem as
    /// LoadPackage.
    /// </summary>
    public void CopyLevel(int index1, int index2, string package)
    {
        Data.Level[] levels;
        try
        {
            string name = package + "_package";
            Debug.Log("Copy PackageName : " + name);
            if (!JsonFileSystem.HasVaileFileSystem())
            {
                JsonFileSystem.SetFileSystem(new ResourceFileSystem());
            }
            levels = JsonReader.Deserialize<Data.Level[]>(JsonFileSystem.Read(name));
        }
        catch (FileNotFoundException ex)
        {
            Debug.Log(ex);
            // A missing source package gives an empty array. levels[index2] then throws once the
            // loop reaches index1, so nothing is written.
            levels = new Data.Level[0];
        }

        List<Data.Level> tempLevels1 = GetLevels();
        List<Data.Level> tempLevels = new List<Data.Level>();
        List<Data.Level> tempLevels2 = GetLevels();

        for (int i = 0; i < tempLevels1.Count; i++)
        {
            if (i == index1)
            {
                tempLevels.Add(levels[index2]);
            }
            else
            {
                tempLevels.Add(tempLevels1[i]);
            }
        }

        for (int i = 0; i < tempLevels.Count; i++)
        {
            tempLevels[i].num = i;
        }
        string json = JsonWriter.Serialize(tempLevels);

        string postfix = "";
        if (!string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
        {
            postfix = DataContainer<Data.Root>.GetPostfix() + "/";
        }
        File.WriteAllText("Assets/Data/text/" + postfix + conditions.packageName + "_package.txt", json);
    }

    /// <summary>
    /// RemoveAt throws ArgumentOutOfRangeException for an index outside the list, and in that case
    /// the file is not rewritten.
    /// </summary>
    public void DeleteLevel(int index)
    {
        var tempLevels = GetLevels();
        tempLevels.RemoveAt(index);
        for (int i = 0; i < tempLevels.Count; i++)
        {
            tempLevels[i].num = i;
        }

        string json = JsonWriter.Serialize(tempLevels);

        string postfix = "";
        if (!string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
        {
            postfix = DataContainer<Data.Root>.GetPostfix() + "/";
        }
        File.WriteAllText("Assets/Data/text/" + postfix + conditions.packageName + "_package.txt", json);
    }

    /// <summary>
    /// Reads the current package through JsonFileSystem, although the writers in this class save
    /// with File under Assets/Data/text. A missing file becomes an empty list, so Save can create
    /// the first level of a new package. Other exceptions propagate to the caller.
    /// </summary>
    List<Data.Level> GetLevels()
    {
        try
        {
            return JsonReader.Deserialize<Data.Level[]>(JsonFileSystem.Read(conditions.packageName + "_package")).ToList();
        }
        catch (FileNotFoundException ex)
        {
            Debug.Log(ex);
            return new List<Data.Level>();
        }
    }

    /// <summary>
    /// Builds a level from the editor state and is the inverse of LoadLevel. The spinner flag, move
    /// count, colors, start colors and star scores come from conditions; bubbles, covers and
    /// creators come from editCtrl.
    /// </summary>
    Data.Level GetLevel()
    {
        Data.Level saveLevel = new Data.Level();
        saveLevel.isSpinner = conditions.isSpinner;
        saveLevel.boardCondition.moveCount = conditions.move;
        saveLevel.boardCondition.color = new int[conditions.color.Length];
        // Only the CollectRubberDuck clear type stores a duck count; every other type saves 0, so
        // GetMode and LoadLevel do not read such a level as a collect level.
        if (conditions.clearType == EditClearType.CollectRubberDuck)
        {
            saveLevel.rubberDuckCount = conditions.rubberDuckCount;
        }
        else
        {
            saveLevel.rubberDuckCount = 0;
        }

        for (int i = 0; i < conditions.color.Length; i++)
        {
            saveLevel.boardCondition.color[i] = (int)conditions.color[i];
        }
        saveLevel.boardCondition.startColor = new int[conditions.fixedBubble.Length];
        for (int i = 0; i < conditions.fixedBubble.Length; i++)
        {
            saveLevel.boardCondition.startColor[i] = (int)conditions.fixedBubble[i];
        }
        saveLevel.boardCondition.starScore = conditions.starCount;

        saveLevel.bubbles = editCtrl.GetBubbles();
        saveLevel.covers = editCtrl.GetCovers();
        saveLevel.creators = editCtrl.GetCreators();

        return saveLevel;
    }

    /// <summary>
    /// Checks a level before an "update" save. It shows one alert per failed check and keeps
    /// checking, so a single call can raise several alerts; only the duplicate-color scan stops at
    /// its first hit. It returns false if any check failed.
    /// </summary>
    bool IsValidLevel(Data.Level saveLevel)
    {
        bool isValid = true;
        int rdCount = 0;
        List<int> colors = new List<int>();
        // Collects the distinct colors used on the board and counts bubbles of type RubberDuck.
        for (int i = 0; i < saveLevel.bubbles.Length; i++)
        {
            if (saveLevel.bubbles[i].t == (int)BubbleType.RubberDuck)
            {
                rdCount++;
            }
            // For type 0 bubbles, except those with c equal to 99, a value above 9 contributes
            // only its tens digit and a value of 0 to 9 contributes itself. For example, c = 23
            // records 2 and c = 4 records 4.
            if (saveLevel.bubbles[i].t == 0 && saveLevel.bubbles[i].c != 99)
            {
                if (saveLevel.bubbles[i].c > 9)
                {
                    if (!colors.Contains(saveLevel.bubbles[i].c / 10))
                    {
                        colors.Add(saveLevel.bubbles[i].c / 10);
                    }
                }
                else if (!colors.Contains(saveLevel.bubbles[i].c % 10))
                {
                    colors.Add(saveLevel.bubbles[i].c % 10);
                }
            }
            // RubberDuck, Ghost and GhostDisable bubbles contribute their c value unchanged, again
            // except 99.
            if (saveLevel.bubbles[i].t == (int)BubbleType.RubberDuck ||
                saveLevel.bubbles[i].t == (int)BubbleType.Ghost ||
                saveLevel.bubbles[i].t == (int)BubbleType.GhostDisable)
            {
                if (saveLevel.bubbles[i].c != 99 && !colors.Contains(saveLevel.bubbles[i].c))
                {
                    colors.Add(saveLevel.bubbles[i].c);
                }
            }
        }

        // An empty board fails, but the remaining checks still run.
        if (saveLevel.bubbles.Length == 0)
        {
            Platform.SystemAlert("보드", string.Format("보드에 버블이 존재하지 않음."), "확인", null, (bool ok) =>
            {
            });
            isValid = false;
        }

        // Configured colors must be distinct. For example, {0, 2, 0} alerts when the second 0 is
        // found and stops scanning.
        List<int> boardColor = new List<int>();
        for (int i = 0; i < saveLevel.boardCondition.color.Length; i++)
        {
            if (boardColor.FindIndex(item=>item == saveLevel.boardCondition.color[i]) < 0)
            {
                boardColor.Add(saveLevel.boardCondition.color[i]);
            }
            else
            {
                Platform.SystemAlert("컬러 중복", string.Format("설정에 컬러값 중복."), "확인", null, (bool ok) =>
                {
                });
                isValid = false;
                break;
            }
        }

        // The board may not use more colors than are configured. A board using {0, 1, 3} with
        // config {0, 1} fails here because 3 > 2, and it also fails the next loop once, for color
        // 3.
        if (colors.Count > saveLevel.boardCondition.color.Length)
        {
            Platform.SystemAlert("색상지정오류", string.Format("보드에 컬러종류가 {0}개 존재하고, 설정에는 {1}개로 되어있다.", colors.Count, saveLevel.boardCondition.color.Length), "확인", null, (bool ok) =>
            {
            });
            isValid = false;
        }
        for (int i = 0; i < colors.Count; i++)
        {
            if (Array.FindIndex(saveLevel.boardCondition.color, item => item == colors[i]) < 0)
            {
                Platform.SystemAlert("존재하지 않음", string.Format("보드에 {0} 컬러가 존재.", (BubbleColor)colors[i]), "확인", null, (bool ok) =>
                {
                });
                isValid = false;
            }
        }

        // The duck rule follows the clear mode. A spinner level and an all-burst level must have
        // no ducks. A collect level needs exactly rubberDuckCount ducks, so 4 on the board against
        // a setting of 3 fails. The spinner test reads the saved level, while the collect test
        // reads conditions.clearType.
        if (saveLevel.isSpinner)
        {
            if (rdCount > 0)
            {
                Platform.SystemAlert("Spinner", string.Format("{0}개의 러버덕이 존재한다.", rdCount), "확인", null, (bool ok) =>
                {
                });
                isValid = false;
            }
        }
        else if (conditions.clearType == EditClearType.CollectRubberDuck)
        {
            if (rdCount != saveLevel.rubberDuckCount)
            {
                Platform.SystemAlert("Collect Rubber Duck", string.Format("보드에는 {0}개의 러버덕이 있지만, 클리어조건에는 {1}개로 되어있다.", rdCount, saveLevel.rubberDuckCount), "확인", null, (bool ok) =>
                {
                });
                isValid = false;
            }
        }
        else
        {
            if (rdCount > 0)
            {
                Platform.SystemAlert("All Burst", string.Format("{0}개의 러버덕이 존재한다.", rdCount), "확인", null, (bool ok) =>
                {
                });
                isValid = false;
            }
        }
        return isValid;
    }

    public void OnSetSpinner(bool isSpinner)
    {
        editCtrl.SetSpinnerBoard(isSpinner);
    }

    /// <summary>
    /// Builds a board of conditions.shapeSize in the selected shape. An unlisted shape leaves the
    /// board untouched.
    /// </summary>
    void OnMakeBoard()
    {
        switch (conditions.shape)
        {
            case BOARD_SHAPE.HEXAGON:
                MakeHexagon();
                break;
            case BOARD_SHAPE.TRIANGLE:
                MakeTriangle();
                break;
            case BOARD_SHAPE.STAR:
                MakeStar();
                break;
            case BOARD_SHAPE.CIRCLE:
                MakeCircle();
                break;
            case BOARD_SHAPE.DIAMOND:
                MakeDiamond();
                break;
            case BOARD_SHAPE.PARALLELOGRAM:
                MakeParallelogram();
                break;
            case BOARD_SHAPE.RECTANGLE:
                MakeRectangle();
                break;
            default:
                break;
        }
    }

    void MakeHexagon()
    {
        // Each of the seven shape helpers calls editCtrl.Init before building, so the new shape is
        // drawn on a reset board.
        editCtrl.Init();
        editCtrl.MakeHexagon(conditions.shapeSize);
    }

    void MakeTriangle()
    {
        editCtrl.Init();
        editCtrl.MakeTriangle(conditions.shapeSize);
    }

    void MakeStar()
    {
        editCtrl.Init();
        editCtrl.MakeStar(conditions.shapeSize);
    }

    void MakeCircle()
    {
        editCtrl.Init();
        editCtrl.MakeCircle(conditions.shapeSize);
    }

    void MakeDiamond()
    {
        editCtrl.Init();
        editCtrl.MakeDiamond(conditions.shapeSize);
    }

    void MakeParallelogram()
    {
        editCtrl.Init();
        editCtrl.MakeParallelogram(conditions.shapeSize);
    }

    void MakeRectangle()
    {
        editCtrl.Init();
        editCtrl.MakeRectangle(conditions.shapeSize);
    }

    /// <summary>
    /// Logs the 1-based numbers of levels in the loaded editPackage whose starScore does not have
    /// exactly three entries, or has an entry of zero or less. The break lists each level once. A
    /// level with an empty starScore never enters the inner loop and is not listed. Levels 2 and 5
    /// failing give "2, 5, ". Only the package as last read is checked, not unsaved edits.
    /// </summary>
    void OnClickStarCheck()
    {
        string notValidStarLevelInfo = "";
        for (int i = 0; i < editPackage.levels.Length; i++)
        {
            for (int j = 0; j < editPackage.levels[i].boardCondition.starScore.Length; j++)
            {
                if (editPackage.levels[i].boardCondition.starScore.Length != 3 ||
                    editPackage.levels[i].boardCondition.starScore[j] <= 0)
                {
                    notValidStarLevelInfo += (i + 1).ToString() + ", ";
                    break;
                }
            }
        }
        Debug.Log("NotValid Level : " + notValidStarLevelInfo);
    }

    /// <summary>
    /// Each palette handler sets the type code t, and most also set the color code c, on
    /// editCtrl.currentBubble, then refreshes the preview. The codes are used as given.
    /// </summary>
    void OnClickRamdomColor()
    {
        editCtrl.currentBubble.c = 99;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickRed()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickGreen()
    {
        editCtrl.currentBubble.c = 1;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickBlue()
    {
        editCtrl.currentBubble.c = 2;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickYellow()
    {
        editCtrl.currentBubble.c = 3;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickPurple()
    {
        editCtrl.currentBubble.c = 4;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickOrange()
    {
        editCtrl.currentBubble.c = 5;
        editCtrl.currentBubble.t = 0;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickRandomFusion()
    {
        editCtrl.currentBubble.c = 99;
        editCtrl.currentBubble.t = 11;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    /// <summary>
    /// Only t changes here, so the bubble keeps the color chosen earlier. For example, picking c =
    /// 0 and then this handler gives t = 20 with c = 0. The same holds for every handler below that
    /// sets only t.
    /// </summary>
    void OnClickGhostEnable()
    {
        editCtrl.currentBubble.t = 20;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickGhostDisable()
    {
        editCtrl.currentBubble.t = 21;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickBomb()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 7;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickLightning()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 5;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickLego()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 1;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickCopy()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 2;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickSpike()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 3;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickMorph()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 4;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickRainbow()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 8;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickCloud()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 9;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickSpikeEnable()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 30;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickSpikeDisable()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 31;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickWood1()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 10;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    /// <summary>
    /// The three Wood handlers share t = 10 and differ only in c (0, 1 and 2).
    /// </summary>
    void OnClickWood2()
    {
        editCtrl.currentBubble.c = 1;
        editCtrl.currentBubble.t = 10;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickWood3()
    {
        editCtrl.currentBubble.c = 2;
        editCtrl.currentBubble.t = 10;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickPlus()
    {
        editCtrl.currentBubble.t = 60;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickMinus()
    {
        editCtrl.currentBubble.t = 61;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickPaint()
    {
        editCtrl.currentBubble.t = 62;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickHoney()
    {
        editCtrl.currentBubble.t = 13;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickWaterBomb()
    {
        editCtrl.currentBubble.t = 22;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickWaterballoon()
    {
        editCtrl.currentBubble.t = 32;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickBeachball()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 14;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickPinata()
    {
        editCtrl.currentBubble.c = 1;
        editCtrl.currentBubble.t = 15;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickRope()
    {
        editCtrl.currentBubble.t = 16;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickFrogOpen()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 17;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickFrogClose()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 18;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickLeaves()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 19;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickWing()
    {
        editCtrl.currentBubble.t = 23;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickPlusTurn()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 24;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickMinusTurn()
    {
        editCtrl.currentBubble.c = 0;
        editCtrl.currentBubble.t = 25;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickBee()
    {
        editCtrl.currentBubble.t = 26;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    void OnClickLadybird()
    {
        editCtrl.currentBubble.t = 27;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    /// <summary>
    /// Refuses to place a rubber duck unless the clear type is CollectRubberDuck, and refuses when
    /// the current color is Orange. Otherwise it keeps the current color and changes only the type.
    /// This matches IsValidLevel, which counts ducks only against a collect setting.
    /// </summary>
    void OnClickRubberDuck()
    {
        if (conditions.clearType != EditClearType.CollectRubberDuck)
        {
            Platform.SystemAlert("Collect Rubber Duck", string.Format("Clear Type이 Collect Rubber Duck인 경우에만 사용할 수 있습니다."), "확인", null, (bool ok) =>
            {
            });

            return;
        }
        if (editCtrl.currentBubble.c == (int)BubbleColor.Orange)
        {
            Platform.SystemAlert("RubberDuck Color 오류", string.Format("오렌지 칼라는 쓸 수 없습니다."), "확인", null, (bool ok) =>
            {
            });

            return;
        }

        editCtrl.currentBubble.t = (int)BubbleType.RubberDuck;
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    /// <summary>
    /// Saves the edited level as an update at levelIndex - 1. A failed validation stops here and
    /// the scene stays. On success the saved level is reread, editPackage and level are set on
    /// DataContainer&lt;Data.Root&gt;.Data, and the handler switches to PlayScene with isEdit true
    /// and addMoveCount 0.
    /// </summary>
    void OnClickPlay()
    {
        if (Save(conditions.levelIndex - 1, "update"))
        {
            LoadPackage(conditions.packageName);
            level = editPackage.levels[conditions.levelIndex - 1];
            LoadLevel();

            DataContainer<Data.Root>.Data.currentPackage = editPackage;
            DataContainer<Data.Root>.Data.currentLevel = level;

            Dictionary<string, object> param = new Dictionary<string, object>();
            param.Add("isEdit", true);
            param.Add("addMoveCount", 0);
            Scene.ChangeTo("PlayScene", param);
        }
    }

    /// <summary>
    /// Resets the board and refreshes the preview from whatever bubble Init leaves selected. The
    /// conditions are not reset.
    /// </summary>
    void OnClickClear()
    {
        editCtrl.Init();
        currentBubble.SetData(editCtrl.currentBubble, BubbleState.Stay);
    }

    /// <summary>
    /// Writes a CSV with one row per level across every episode. packages.txt is read only for its
    /// length N, which selects the files Episode1 to EpisodeN under the current postfix folder. The
    /// header has seven fixed columns followed by bubble columns filled by GetBubbleInfo.
    /// </summary>
    void OnMakeLevelInfo()
    {
        string csv = "Episode Num,Level Num,mode,move,color,bubble,bubble row," +
            "기본버블,러버덕,물폭탄,스피너,복제버블,비치공,레고,로프,가시버블," +
            "퓨전버블,꿀,턴가시버블,변신버블,두꺼비,나뭇잎,날개,플러스&마이너스버블,벌,피냐타,무당벌레,기타버블\n";
        string postfix = "";
        if (!string.IsNullOrEmpty(DataContainer<Data.Root>.GetPostfix()))
        {
            postfix = DataContainer<Data.Root>.GetPostfix() + "/";
        }
        // Level Num runs across all episodes from 1. If Episode1 has 20 levels, the first level of
        // Episode2 is numbered 21.
        int levelMaxCount = 1;
        var packages = JsonReader.Deserialize<Data.Package[]>(File.ReadAllText("Assets/Data/text/" + postfix + "packages.txt"));
        for (int i = 1, imax = packages.Length; i <= imax; i++)
        {
            var levels = JsonReader.Deserialize<Data.Level[]>(File.ReadAllText("Assets/Data/text/" + postfix + "Episode" + i + "_package.txt"));
            for (int j = 0; j < levels.Length; j++)
            {
                // The bubble row column is the y of the last bubble in the array plus one, so a
                // level with no bubbles throws here.
                csv +=
                    i + "," + (levelMaxCount) + "," + GetMode(levels[j]) + "," + levels[j].boardCondition.moveCount + ","+ levels[j].boardCondition.color.Length + ","+ levels[j].bubbles.Length+"," + (levels[j].bubbles[levels[j].bubbles.Length - 1].y + 1) +
                    "," + GetBubbleInfo(levels[j]) + "\n";

                levelMaxCount++;
            }
        }
        string directory = Application.dataPath + "/../LevelInfo/";
        // The file lands in a LevelInfo folder beside the Assets folder, with the postfix joined
        // without a slash. For example, postfix "B" gives LevelInfoB.csv.
        string outPath = directory + "LevelInfo" + DataContainer<Data.Root>.GetPostfix() + ".csv";
        if (!Directory.Exists(directory))
        {
            Directory.CreateDirectory(directory);
        }
        // The stream is closed by hand; an exception inside Write would leave it open until
        // collected.
        StreamWriter outStream = new StreamWriter(outPath);
        outStream.Write(csv);
        outStream.Close();
        Debug.Log("outPath : " + outPath);
    }

    /// <summary>
    /// Counts bubbles, covers and creators by type and returns them as comma-separated fields. The
    /// twenty pre-seeded keys give the twenty named bubble columns, in the order they were added.
    /// Any type found later gets its own key, a warning, and a field of the form "Type:count/". One
    /// extra type X with 3 bubbles adds ",X:3/".
    /// </summary>
    string GetBubbleInfo(Data.Level level)
    {
        string info = "";

        Dictionary<int, int> infoDic = new Dictionary<int, int>();
        infoDic.Add((int)BubbleType.Normal, 0); //보통
        infoDic.Add((int)BubbleType.RubberDuck, 0); //러버덕
        infoDic.Add((int)BubbleType.WaterBomb, 0); //물폭탄
        infoDic.Add((int)BubbleType.Spinner, 0); //스피너
        infoDic.Add((int)BubbleType.Copy, 0); // 복제
        infoDic.Add((int)BubbleType.Beachball, 0); // 비치공
        infoDic.Add((int)BubbleType.Lego, 0); //레고
        infoDic.Add((int)BubbleType.Rope, 0); // 로프
        infoDic.Add((int)BubbleType.Spike, 0); // 가시
        infoDic.Add((int)BubbleType.RandomFusion, 0); // 랜덤 퓨전
        infoDic.Add((int)BubbleType.Honey, 0); //꿀
        infoDic.Add((int)BubbleType.DeadlySpike, 0); //턴수 가시
        infoDic.Add((int)BubbleType.Morph, 0); // 모프
        infoDic.Add((int)BubbleType.FrogOpen, 0); //두꺼비-오픈
        infoDic.Add((int)BubbleType.Leaves, 0); //나뭇잎
        infoDic.Add((int)BubbleType.Wing, 0); // 날개
        infoDic.Add((int)BubbleType.BlockOpen, 0); //+턴블럭
        infoDic.Add((int)BubbleType.Bee, 0); // 벌
        infoDic.Add((int)BubbleType.Pinata, 0); // 피냐타
        infoDic.Add((int)BubbleType.LadyBug, 0); //무당벌레

        // Paired states share one column. DeadlySpikeDisable counts as DeadlySpike and BlockClose
        // counts as BlockOpen. Normal bubbles whose c is above 9 and is not Random count as
        // RandomFusion.
        for (int i = 0, imax = level.bubbles.Length; i < imax; i++)
        {
            if ((BubbleType)level.bubbles[i].t == BubbleType.DeadlySpikeDisable) // 턴수 가시
            {
                infoDic[(int)BubbleType.DeadlySpike]++;
            }
            else if ((BubbleType)level.bubbles[i].t == BubbleType.BlockClose) // - 턴블럭
            {
                infoDic[(int)BubbleType.BlockOpen]++;
            }
            else if ((BubbleType)level.bubbles[i].t == BubbleType.Normal) //보통
            {
                if (level.bubbles[i].c != (int)BubbleColor.Random && level.bubbles[i].c > 9)
                {
                    infoDic[(int)BubbleType.RandomFusion]++;
                }
                else
                {
                    infoDic[(int)BubbleType.Normal]++;
                }
            }
            else
            {
                if (!infoDic.ContainsKey(level.bubbles[i].t))
                {
                    Debug.LogWarning("추가하세요 : " + (BubbleType)level.bubbles[i].t);
                    infoDic.Add(level.bubbles[i].t, 0);
                }
                infoDic[level.bubbles[i].t]++;
            }
        }

        // Covers and creators may be null and are skipped then; bubbles must be present. A
        // FrogClose cover counts toward FrogOpen.
        if (level.covers != null)
        {
            for (int i = 0, imax = level.covers.Length; i < imax; i++)
            {
                if ((BubbleType)level.covers[i].t == BubbleType.FrogClose) //두꺼비 닫힘
                {
                    infoDic[(int)BubbleType.FrogOpen]++;
                }
                else
                {
                    if (!infoDic.ContainsKey(level.covers[i].t))
                    {
                        Debug.LogWarning("추가하세요 : " + (BubbleType)level.covers[i].t);
                        infoDic.Add(level.covers[i].t, 0);
                    }
                    infoDic[level.covers[i].t]++;
                }
            }
        }

        if (level.creators != null)
        {
            for (int i = 0, imax = level.creators.Length; i < imax; i++)
            {
                if (!infoDic.ContainsKey(level.creators[i].t))
                {
                    Debug.LogWarning("추가하세요 : " + (BubbleType)level.creators[i].t);
                    infoDic.Add(level.creators[i].t, 0);
                }
                infoDic[level.creators[i].t]++;
            }
        }

        // Keys past the first twenty were added during counting, so they are written with their
        // type name.
        List<int> keyList = new List<int>(infoDic.Keys);
        for (int i = 0, imax = keyList.Count; i < imax; i++)
        {
            if (i < 20)
            {
                info += infoDic[keyList[i]];
            }
            else
            {
                info += ((BubbleType)keyList[i]) + ":" + infoDic[keyList[i]] + "/";
            }

            if (i < imax - 1)
            {
                info += ",";
            }
        }

        return info;
    }

    /// <summary>
    /// Uses the same precedence as LoadLevel: spinner first, then a positive duck count, otherwise
    /// all clear.
    /// </summary>
    string GetMode(Data.Level level)
    {
        string mode = "";
        if (level.isSpinner)
        {
            mode = "spinner";
        }
        else if (level.rubberDuckCount > 0)
        {
            mode = "collect";
        }
        else
        {
            mode = "all clear";
        }
        return mode;
    }

    bool IsOrangeColor(int[] colors)
    {
        for (int i = 0; i < colors.Length; i++)
        {
            if (colors[i] == (int)BubbleColor.Orange)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Picks a replacement color from 0 to 4 that the level does not already use, preferring 2. For
    /// example, {0, 1, 5} gives 2, and {0, 2, 5} gives a random choice from 1, 3 and 4. If 0 to 4
    /// are all in use, the list is empty; Random.Range(0, 0) returns 0, so the index read throws.
    /// </summary>
    int ChangeColor(int[] colors)
    {
        List<int> colorIndex = new int[] { 0, 1, 2, 3, 4 }.ToList();
        for (int i = 0; i < colors.Length; i++)
        {
            if (colorIndex.Contains(colors[i]))
            {
                colorIndex.Remove(colors[i]);
            }
        }
        int ret;
        if (colorIndex.Contains(2))
        {
            ret = 2;
        }
        else ret = colorIndex[UnityEngine.Random.Range(0, colorIndex.Count)];

        return ret;
    }

    /// <summary>
    /// Concatenates the levels of Episode1 to Episode38 in the B folder. It replaces Orange with
    /// one color chosen per level in bubbles, startColor and color, and writes the levels back into
    /// the same folder as new episodes. Each level's num is its 0-based position within its new
    /// episode.
    /// </summary>
    void Porting()
    {
        List<Data.Level> levels = new List<Data.Level>();
        for (int j = 1; j <= 38; j++)
        {
            Data.Level[] tempLevels = JsonReader.Deserialize<Data.Level[]>(File.ReadAllText("Assets/Data/text/B/Episode" + j + "_package.txt"));
            for (int i = 0; i < tempLevels.Length; i++)
            {
                levels.Add(tempLevels[i]);
            }
        }

        List<Data.Level> tempLevel = new List<Data.Level>();
        int episodeCount = 1;
        // The first batch ends at i = 9 and each later batch is 20 long, so the batches end at 9,
        // 29, 49 and so on. With 75 levels, Episode1 gets 10 levels, Episodes 2 to 4 get 20 each,
        // and Episode5 gets 5. Episode files beyond the new count keep their old contents.
        int levelMaxCount = 10;
        for (int i = 0, imax = levels.Count; i < imax; i++)
        {
            if (IsOrangeColor(levels[i].boardCondition.color))
            {
                int change = ChangeColor(levels[i].boardCondition.color);
                for (int j = 0; j < levels[i].bubbles.Length; j++)
                {
                    if (levels[i].bubbles[j].c == (int)BubbleColor.Orange)
                    {
                        levels[i].bubbles[j].c = change;
                    }
                }
                for (int j = 0; j < levels[i].boardCondition.startColor.Length; j++)
                {
                    if (levels[i].boardCondition.startColor[j] == (int)BubbleColor.Orange)
                    {
                        levels[i].boardCondition.startColor[j] = change;
                    }
                }
                for (int j = 0; j < levels[i].boardCondition.color.Length; j++)
                {
                    if (levels[i].boardCondition.color[j] == (int)BubbleColor.Orange)
                    {
                        levels[i].boardCondition.color[j] = change;
                    }
                }
            }

            levels[i].num = tempLevel.Count;
            tempLevel.Add(levels[i]);

            if (i == levelMaxCount - 1 || i == levels.Count - 1)
            {
                string json = JsonWriter.Serialize(tempLevel);
                Debug.Log(episodeCount + " -- " + levelMaxCount + " --  " + tempLevel.Count + " write : Assets/Data/text/B/Episode" + episodeCount + "_package.txt");
                File.WriteAllText("Assets/Data/text/B/Episode" + episodeCount + "_package.txt", json);
                levelMaxCount += 20;
                episodeCount++;
                tempLevel = new List<Data.Level>();
            }
        }
    }

    /// <summary>
    /// Maps an old cover code t, and for code 27 the state s, to another code. For example, 27 with
    /// s = 0 gives 18 and with any other s gives 17. Codes 14 and 19 return 0 without logging, and
    /// any unlisted code returns 0 and logs the level and code.
    /// </summary>
    int ChangeCoverType(int level, int t, int s)
    {
        int temp = 0;
        switch (t)
        {
            case 16: //돌
                temp = 16;
                break;
            case 8: //언덕
                temp = 23;
                break;
            case 4: // 구름
                temp = 19;
                break;
            case 27: // 두꺼비 닫힘상태
                if (s == 0)
                {
                    temp = 18; // 두꺼비 열림상태
                }
                else
                {
                    temp = 17;
                }
                break;
            case 34://스피너버튼
                temp = 13;
                break;
            case 14://비치볼 버튼
                break;
            case 19://파티버튼
                break;
            default:
                Debug.Log("level : " + level + " t : " + t);
                break;
        }
        return temp;
    }

    /// <summary>
    /// Both generator handlers build file names from these names. Unordered pairs with i &lt;= j
    /// give four single names and six pairs, ten generator files in all, such as generator_hexa and
    /// generator_hexa_quad.
    /// </summary>
    private string[] patternNames = new string[] { "hexa", "quad", "tri", "ver" };
    /// <summary>
    /// Filled on the first call to OnGetRandomGeneratorLevel and reused while it is non-empty, so
    /// files that OnGenerator rewrites later are not reread by this instance.
    /// </summary>
    Dictionary<string, List<Data.Level>> generatorLevel = new Dictionary<string, List<Data.Level>>();
    /// <summary>
    /// After confirmation, builds a pool for each of the ten single names and pairs from the
    /// matching pattern files, draws 30 levels from each pool with GetPatternLevel, and overwrites
    /// the generator file for that pool. A missing pattern file throws FileNotFoundException out of
    /// the callback.
    /// </summary>
    void OnGenerator()
    {
        Platform.SystemAlert("경고", string.Format("패턴별 패키지를 다시 생성할까요?"), "생성", "취소", (bool ok) =>
        {
            if (ok)
            {
                for (int i = 0; i < patternNames.Length; i++)
                {
                    for (int j = i; j < patternNames.Length; j++)
                    {
                        var levels = new List<Data.Level>();

                        List<Data.Level> patternInfo = new List<Data.Level>();

                        var tempLevel = new List<Data.Level>();

                        tempLevel = JsonReader.Deserialize<Data.Level[]>(File.ReadAllText("Assets/Data/text/pattern_" + patternNames[i] + "_package.txt")).ToList();
                        patternInfo.AddRange(tempLevel);

                        if (i != j)
                        {
                            tempLevel = JsonReader.Deserialize<Data.Level[]>(File.ReadAllText("Assets/Data/text/pattern_" + patternNames[j] + "_package.txt")).ToList();
                            patternInfo.AddRange(tempLevel);
                        }

                        for (int k = 1, kmax = 30; k <= kmax; k++)
                        {
                            levels.Add(GetPatternLevel(patternInfo));
                        }
                        string json = JsonWriter.Serialize(levels);
                        if (i == j)
                        {
                            Debug.Log("write : Assets/Data/text/generator_" + patternNames[i] + "_package.txt");
                            File.WriteAllText("Assets/Data/text/generator_" + patternNames[i] + "_package.txt", json);
                        }
                        else
                        {
                            Debug.Log("write : Assets/Data/text/generator_" + patternNames[i] + "_" + patternNames[j] + "_package.txt");
                            File.WriteAllText("Assets/Data/text/generator_" + patternNames[i] + "_" + patternNames[j] + "_package.txt", json);
                        }
                    }
                }
            }
        });
    }

    /// <summary>
    /// Stacks 4 to 6 randomly chosen pattern levels (Range's upper bound is exclusive) from top to
    /// bottom. It stops early once yIndex passes 40. Every placed bubble gets t = 0 and c = 99. The
    /// level has a single color entry of 0, no start colors, covers or creators, and fixed star
    /// scores of 2000, 4000 and 6000. An empty pattern list throws at pattern[0].
    /// </summary>
    Data.Level GetPatternLevel(List<Data.Level> pattern)
    {
        var patternCount = pattern.Count;
        List<Data.Bubble> bubbles = new List<Data.Bubble>();
        List<Data.Bubble> covers = new List<Data.Bubble>();
        List<Data.Bubble> creators = new List<Data.Bubble>();
        List<int> startColor = new List<int>();
        int[] color = new int[1];
        int[] starScore = { 2000, 4000, 6000 };

        bubbles = new List<Data.Bubble>();
        Data.Level level = new Data.Level();

        int yIndex = 0;
        int patternMaxCount = UnityEngine.Random.Range(4, 7);
        for (int i = 0; i < patternMaxCount; i++)
        {
            if (yIndex > 40) break;
            int prevY = 0;
            Data.Bubble tempBubble;
            int patternIndex = UnityEngine.Random.Range(0, patternCount);
            var bub = pattern[patternIndex].bubbles;
            for (int j = 0, jmax = bub.Length; j < jmax; j++)
            {
                // Matches the pattern's row parity to the board's: each pattern row lands on a
                // board row of the same parity. If yIndex is even and the pattern starts on row 1,
                // an 11-wide filler row fills yIndex. If yIndex is odd and the pattern starts on
                // row 0, a 10-wide filler row fills yIndex and moves down one. If yIndex is odd
                // and the pattern starts on row 1, yIndex steps back one; for example, 5 becomes
                // 4, and the row step below brings it back to 5.
                if (j == 0 && yIndex % 2 == 0 && bub[j].y == 1)
                {
                    for (int k = 0; k < 11; k++)
                    {
                        tempBubble = new Data.Bubble();
                        tempBubble.x = k;
                        tempBubble.y = yIndex;
                        tempBubble.c = 99;
                        tempBubble.t = 0;
                        bubbles.Add(tempBubble);
                    }
                }
                else if (j == 0 && yIndex % 2 == 1 && bub[j].y == 0)
                {
                    for (int k = 0; k < 10; k++)
                    {
                        tempBubble = new Data.Bubble();
                        tempBubble.x = k;
                        tempBubble.y = yIndex;
                        tempBubble.c = 99;
                        tempBubble.t = 0;
                        bubbles.Add(tempBubble);
                    }
                    yIndex++;
                }
                else if (j == 0 && yIndex % 2 == 1 && bub[j].y == 1)
                {
                    yIndex--;
                }
                // yIndex moves down one each time a bubble's y exceeds the highest row seen in
                // this pattern, so the pattern's bubbles are expected in row order. A gap in rows
                // still advances by only one.
                if (prevY < bub[j].y)
                {
                    prevY = bub[j].y;
                    yIndex++;
                }

                tempBubble = new Data.Bubble();
                tempBubble.x = bub[j].x;
                tempBubble.y = yIndex;
                tempBubble.c = 99;
                tempBubble.t = 0;
                bubbles.Add(tempBubble);
            }
            // Moves past the pattern's last row, so the next pattern starts on the next free row.
            yIndex++;
        }
        level.bubbles = bubbles.ToArray();
        level.covers = covers.ToArray();
        level.creators = creators.ToArray();
        level.boardCondition.color = color;
        level.boardCondition.startColor = startColor.ToArray();
        level.boardCondition.starScore = starScore;

        return level;
    }

    /// <summary>
    /// Pools all four pattern files, generates one level into `level` and shows it. Nothing is
    /// saved to disk.
    /// </summary>
    void OnRandomGenerator()
    {
        List<Data.Level> patternInfo = new List<Data.Level>();

        List<Data.Level> tempLevels = new List<Data.Level>();

        for (int i = 0; i < patternNames.Length; i++)
        {
            tempLevels = JsonReader.Deserialize<Data.Level[]>(File.ReadAllText("Assets/Data/text/pattern_" + patternNames[i] + "_package.txt")).ToList();
            patternInfo.AddRange(tempLevels);
        }

        level = GetPatternLevel(patternInfo);

        LoadLevel();
    }

    /// <summary>
    /// Shows one random level from the cached generator files. The lowercased selection "all" pools
    /// every list. Any other value must match a key exactly, such as "hexa" or "hexa_quad";
    /// "quad_hexa" is not a key, and the dictionary indexer throws KeyNotFoundException. An empty
    /// pool raises an alert instead.
    /// </summary>
    void OnGetRandomGeneratorLevel()
    {
        if (generatorLevel.Count == 0)
        {
            generatorLevel = new Dictionary<string, List<Data.Level>>();

            var levels = new List<Data.Level>();
            for (int i = 0; i < patternNames.Length; i++)
            {
                for (int j = i; j < patternNames.Length; j++)
                {
                    if (i == j)
                    {
                        levels = JsonReader.Deserialize<Data.Level[]>(File.ReadAllText("Assets/Data/text/generator_" + patternNames[i] + "_package.txt")).ToList();
                        generatorLevel.Add(patternNames[i], levels);
                    }
                    else
                    {
                        levels = JsonReader.Deserialize<Data.Level[]>(File.ReadAllText("Assets/Data/text/generator_" + patternNames[i] + "_" + patternNames[j] + "_package.txt")).ToList();
                        generatorLevel.Add(patternNames[i] + "_" + patternNames[j], levels);
                    }
                }
            }
        }
        string name = conditions.selectGeneratorPackageName.ToString().ToLower();
        Debug.Log("name : " + name);
        List<Data.Level> getLevel = new List<Data.Level>();
        if (name.Equals("all"))
        {
            var key = generatorLevel.Keys;
            foreach (var item in key)
            {
                getLevel.AddRange(generatorLevel[item]);
            }
        }
        else
        {
            getLevel = generatorLevel[name];
        }

        int levelCount = getLevel.Count;
        Debug.Log("generatorLevelCount : " + levelCount);
        if (levelCount > 0)
        {
            level = getLevel[UnityEngine.Random.Range(0, levelCount)];
            LoadLevel();
        }
        else
        {
            Platform.SystemAlert("Generator 레벨이 없습니다.", string.Format("Generator 버튼부터 누르세요."), "확인", null, (bool ok) =>
             {
             });
        }
    }

    /// <summary>
    /// Returns false for the eight listed codes and for any code above 31, and true otherwise. For
    /// example, 10 and 14 return true, while 25 and 40 return false.
    /// </summary>
    bool HasColor(int t)
    {
        bool hasColor = true;
        switch (t)
        {
            case 3:
            case 5:
            case 21:
            case 15:
            case 7:
            case 25:
            case 26:
            case 31:
                hasColor = false;
                break;
            case 0:
            case 14:
                break;
            default:
                if (t > 31)
                {
                    hasColor = false;
                }
                break;
        }

        return hasColor;
    }

    public class Grid
    {
        public Bubble[] b;
        public int[] p;
    }

    public class Bubble
    {
        public int id;
        public BubbleInfo p;
    }

    public class BubbleInfo
    {
        public int c;
        public int s;
        public int fc;
        public int sc;
    }

    public class BubbleWitch3Level
    {
        public int lid;
        public int q;
        public Grid[] g;
        public int[] sl;
    }

    /// <summary>
    /// Switches to the next entry of Director.dataSets, wrapping from the last to the first. A
    /// postfix not in the list gives IndexOf -1, which becomes 0 after the increment. After
    /// reloading the data it rereads the package, shows slot levelIndex - 1, and sets editPackage
    /// and level on DataContainer&lt;Data.Root&gt;.Data.
    /// </summary>
    void OnClickDataSet()
    {
        int dataSetIndex = Array.IndexOf(Director.dataSets, DataContainer<Data.Root>.GetPostfix());
        dataSetIndex++;
        if (dataSetIndex == Director.dataSets.Length)
        {
            dataSetIndex = 0;
        }
        DataContainer<Data.Root>.SetPostfix(Director.dataSets[dataSetIndex]);
        DataContainer<Data.Root>.Reload();
        Director.SetUnlockItem();
        dataSet.text = string.Format("DataSet : {0}", DataContainer<Data.Root>.GetPostfix());

        LoadPackage(conditions.packageName);
        level = editPackage.levels[conditions.levelIndex - 1];
        LoadLevel();

        DataContainer<Data.Root>.Data.currentPackage = editPackage;
        DataContainer<Data.Root>.Data.currentLevel = level;
    }

    /// <summary>
    /// Leaves for LevelScene only if the confirmation is accepted; unsaved edits are not saved.
    /// </summary>
    void OnEscape()
    {
        Platform.SystemAlert("경고", "정말로 나가겠습니까?", "네", "아니요", (bool isOk) =>
        {
            Debug.Log(isOk);
            if (isOk)
            {
                Scene.ChangeTo("LevelScene", null);
            }
        });
    }

    /// <summary>
    /// True only for the eight listed bubble types; every other type returns false.
    /// </summary>
    bool IsColorType(int type)
    {
        bool ret = false;
        switch (type)
        {
            case (int)BubbleType.Normal:    //일반버블
            case (int)BubbleType.RandomFusion:  //일반버블 x100
            case (int)BubbleType.Honey:             //꿀
            case (int)BubbleType.Ghost:
            case (int)BubbleType.GhostDisable:
            case (int)BubbleType.Plus:           //플러스 버블
            case (int)BubbleType.Minus:          //마이너스 버블
            case (int)BubbleType.Paint:      //색칠버블
                ret = true;
                break;
            default:
                break;
        }
        return ret;
    }

    #region Porting
    /// <summary>
    /// Concatenates Episode1 to Episode28 and writes them to the text2 folder in episodes of 20
    /// levels, with num set to each level's position within its episode.
    /// </summary>
    void Split()
    {
        List<Data.Level> levels = new List<Data.Level>();
        for (int j = 1; j <= 28; j++)
        {
            Data.Level[] tempLevels = JsonReader.Deserialize<Data.Level[]>(File.ReadAllText("Assets/Data/text/Episode" + j + "_package.txt"));
            for (int i = 0; i < tempLevels.Length; i++)
            {
                levels.Add(tempLevels[i]);
            }
        }
        Debug.Log("allLevel : " + levels.Count);

        List<Data.Level> tempLevel = new List<Data.Level>();

        for (int i = 0, imax = levels.Count; i < imax; i++)
        {
            // A full batch is written when the next batch begins. For example, i = 20 writes
            // levels 0 to 19 as Episode1.
            if (i > 0 && i % 20 == 0)
            {
                string json = JsonWriter.Serialize(tempLevel);
                Debug.Log("write : Assets/Data/text2/Episode" + (i / 20) + "_package.txt");
                File.WriteAllText("Assets/Data/text2/Episode" + (i / 20) + "_package.txt", json);
            }

            // The same list object is reused, so it must be serialized above before Clear empties
            // it in the same pass.
            if (i % 20 == 0)
            {
                tempLevel.Clear();
            }
            levels[i].num = (i % 20);
            tempLevel.Add(levels[i]);

            // The last batch is written at the final index; with 45 levels, i = 44 gives
            // 44 / 20 + 1 = 3, so it goes to Episode3, and with 41 levels i = 40 gives Episode3.
            if (i == levels.Count - 1)
            {
                string json = JsonWriter.Serialize(tempLevel);
                Debug.Log("write : Assets/Data/text2/Episode" + (i / 20 + 1) + "_package.txt");
                File.WriteAllText("Assets/Data/text2/Episode" + (i / 20 + 1) + "_package.txt", json);
            }
        }
    }

    /// <summary>
    /// Maps an old type code to another code. For example, 6 gives 60 and 31 gives 11. Codes 0 and
    /// 14 return 0, and any unlisted code returns 10 and logs the level and code.
    /// </summary>
    int ChangeType(int level, int t)
    {
        int temp = 0;
        switch (t)
        {
            case 3: //가시
                temp = 1;
                break;
            case 5: // 벼락
                temp = 22;
                break;
            case 21: // 퓨전
                temp = 10;
                break;
            case 15: //오라
                temp = 2;
                break;
            case 7://모프
                temp = 5;
                break;
            case 25://턴가시(+턴숫 가시)
                temp = 10;
                break;
            case 26://턴가시
                temp = 10;
                break;
            case 31://턴가시생성
                temp = 11;
                break;
            case 6://로프
                temp = 60;
                break;
            case 0:
            case 14:
                break;
            default:
                temp = 10;
                Debug.Log("level : " + level + " t : " + t);
                break;
        }

        return temp;
    }
    #endregion
}
