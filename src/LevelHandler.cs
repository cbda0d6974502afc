/*
 * Draws one level button on the level map from a package and a level record. It shows the
 * one-based number, the lock or package colour, the earned stars, a reward box on every eighth
 * level and a marker for the current level. A click forwards the level to the scene's
 * LevelSceneHandler. With cheats enabled, it first unlocks and completes the saved progress up to
 * this level.
 */
using PriveLio;
using UnityEngine;

public class LevelHandler : BMRecycler
{
    public GameObject lockObj;
    public GameObject unlockObj;
    public GameObject curEffect;

    public GameObject[] star;
    public GameObject box;
    public GameObject me;

    public tk2dSprite btnSprite;
    public TMPro.TextMeshPro levelnum;

    public Data.Package package;
    public Data.Level level;


    /// <summary>
    /// Six sprite colour suffixes; packages cycle through them by index, so package 7 gets 7 % 6 =
    /// 1, "yellow".
    /// </summary>
    private string[] colors = new string[6] { "green", "yellow", "blue", "purple", "red", "orange" };

    /// <summary>
    /// Stores the package and level before the refresh, because DoDataExchange reads both fields.
    /// </summary>
    public void SetData(Data.Package _package, Data.Level _level, int levelTotalCount)
    {
        package = _package;
        level = _level;

        DoDataExchange(levelTotalCount);
    }

    public void DoDataExchange(int levelTotalCount)
    {
        // levelNumber is zero-based, so level 0 is shown as "1".
        levelnum.text = string.Format("{0}", level.levelNumber + 1);

        // Three-digit numbers get size 6 rather than 6.4 so they fit; a locked level then shrinks
        // that by a further 10%, for example 6.4 to 5.76.
        if(level.levelNumber+1 >= 100)
            levelnum.fontSize = 6;
        else
            levelnum.fontSize = 6.4f;

        if (level.record.locked == true)
        {
            unlockObj.SetActive(false);
            levelnum.fontSize *= 0.9f;
        }
        else
        {
            unlockObj.SetActive(true);
            int colorIndex = package.index % 6;
            btnSprite.spriteName = "bbl_" + colors[colorIndex];
        }

        // All stars are hidden first, then the first starCount are shown; a count above
        // star.Length simply shows them all.
        for (int i = 0; i < star.Length; i++)
            star[i].SetActive(false);

        for (int i = 0; i < star.Length; i++) {
            if (level.record.starCount > i) {
                star[i].SetActive(true);
            }
        }

        // Reward levels are displayed numbers 4, 12, 20 and so on; for 12, (12 - 4) % 8 == 0.
        // Displayed 1 to 3 give negative remainders and never match.
        if (level.levelNumber + 1 == 4 || (level.levelNumber + 1 - 4)%8 == 0)
        {
            if (level.record.isGainReward)
            {
                box.SetActive(false);
                lockObj.SetActive(true);
                levelnum.transform.localPosition = new Vector3(-0.002f, -0.26f, -0.15f);
            }
            else
            {
                // An unclaimed reward shows the box in place of the lock and unlock art and moves
                // the number 0.1 lower.
                box.SetActive(true);
                lockObj.SetActive(false);
                unlockObj.SetActive(false);
                levelnum.transform.localPosition = new Vector3(-0.002f, -0.36f, -0.15f);
            }
        }
        else
        {
            box.SetActive(false);
            lockObj.SetActive(true);
            levelnum.transform.localPosition = new Vector3(-0.002f, -0.26f, -0.15f);
        }

        // Any unlocked, uncleared level gets the highlight and the me marker; the check below also
        // shows me on the final level once it is cleared.
        if (!level.record.locked && !level.record.isClear)
        {
            curEffect.SetActive(true);
            me.SetActive(true);
        }
        else
        {
            curEffect.SetActive(false);
            me.SetActive(false);
        }

        if (levelTotalCount == level.levelNumber + 1 && level.record.isClear)
        {
            me.SetActive(true);
        }
    }

    /// <summary>
    /// Plays the button sound and finds LevelSceneHandler on the scene root above the parent. With
    /// cheats on, even a locked level opens after Cheat rewrites progress; otherwise a locked level
    /// ignores the click.
    /// </summary>
    private void OnClick_Self()
    {
        BMSoundHelper.Play("common_button", false, 1f);

        LevelSceneHandler handler = Scene.FindSceneRoot(transform.parent.gameObject).GetComponent<LevelSceneHandler>();

        if (Profile.IsEnableCheat)
        {
            Cheat(package, level);
            handler.OnClickLevel(package, level);
            return;
        }

        if (level.record.locked)
            return;

        handler.OnClickLevel(package, level);
    }

    /// <summary>
    /// For each package from 0 to _package.index, unlocks and saves it and marks the one before it
    /// cleared. In each package it unlocks levels in order and fully completes them until it
    /// reaches one whose levelNumber equals _level's. That level is only unlocked and saved. A
    /// package with no such level has every level completed.
    /// </summary>
    void Cheat(Data.Package _package, Data.Level _level)
    {
        for (int i = 0; i <= _package.index; i++)
        {
            DataContainer<Data.Root>.Data.packages[i].record.locked = false;
            if (i > 0 && i <= _package.index)
            {
                DataContainer<Data.Root>.Data.packages[i - 1].record.isClear = true;
                DataContainer<Data.Root>.Data.packages[i - 1].SaveContext();
            }
            DataContainer<Data.Root>.Data.packages[i].SaveContext();

            for (int j = 0, count = DataContainer<Data.Root>.Data.packages[i].levels.Length; j < count; j++)
            {
                DataContainer<Data.Root>.Data.packages[i].levels[j].record.locked = false;
                if (DataContainer<Data.Root>.Data.packages[i].levels[j].levelNumber == _level.levelNumber)
                {
                    DataContainer<Data.Root>.Data.packages[i].levels[j].SaveContext();
                    break;
                }
                DataContainer<Data.Root>.Data.packages[i].levels[j].record.isClear = true;
                DataContainer<Data.Root>.Data.packages[i].levels[j].record.isGainReward = true;
                DataContainer<Data.Root>.Data.packages[i].levels[j].record.starCount = 3;
                // Best score is set to the third star threshold, matching the three stars given.
                DataContainer<Data.Root>.Data.packages[i].levels[j].record.bestScore = DataContainer<Data.Root>.Data.packages[i].levels[j].boardCondition.starScore[2];
                DataContainer<Data.Root>.Data.packages[i].levels[j].SaveContext();
            }
        }
    }
}
