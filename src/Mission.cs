/*
 * Tracks a level's mission counter and flies collected mission icons into it. Init picks the
 * mission from the level: spinner levels target one mom duck, levels with rubber ducks target
 * their duck count, and others show a remaining-bubble number. Init also destroys icons left from
 * earlier runs. SetMission waits out the bubble's effect time, then spawns an icon at the bubble
 * and moves it along a curved path to the mission sprite while scaling it. When the icon arrives,
 * count goes up, the text updates, the check mark shows once count reaches targetCount, and the
 * callback runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using PriveLio.Diagnostics;

public class Mission : MonoBehaviour {

    public tk2dSprite missionSprite;
    public TMPro.TextMeshPro missionText;
    public GameObject checkIcon;
    [HideInInspector]
    public int targetCount;
    private Data.Level level;
    /// <summary>
    /// Rises once per icon that reaches the mission sprite; only Init resets it.
    /// </summary>
    private int count;

    public ParticleSystem starParticle;

    /// <summary>
    /// Every spawned icon is added here, and Init destroys any still left.
    /// </summary>
    private List<MissionIconHandler> missionIcons = new List<MissionIconHandler>();

    /// <summary>
    /// Indexed by the bubble's c value for every icon except the mom duck, so c must be 0 to 4.
    /// </summary>
    private string[] bubbleRubberDuckName = new string[]
    {
        "duck_red",
        "duck_green",
        "duck_blue",
        "duck_yellow",
        "duck_purple"
    };

    public void Init(Data.Level _level, int remainCount)
    {
        this.level = _level;
        this.count = 0;

        if(level.isSpinner)
        {
            gameObject.SetActive(true);
            missionSprite.spriteName = "icon_mission_momduck";
            missionText.text = string.Format("{0}/{1}", count, 1);
            targetCount = 1;
        } 
        else if(level.rubberDuckCount > 0)
        {
            gameObject.SetActive(true);
            missionSprite.spriteName = "icon_mission_duck";
            targetCount = level.rubberDuckCount;
            missionText.text = string.Format("{0}/{1}", count, level.rubberDuckCount);
        } 
        else
        {
            // Unlike the other branches, this leaves the object's active state unchanged.
            missionSprite.spriteName = "icon_mission_bbl";
            this.targetCount = remainCount;
            missionText.text = string.Format("{0}", remainCount);
        }   

        checkIcon.SetActive(false);
        missionText.gameObject.SetActive(true);

        InitClearMissionIcons();        
    }
   
    private void InitClearMissionIcons()
    {
        for(int i = 0; i < missionIcons.Count; i++)
        {
            // Icons that finished flying have already been destroyed; Unity's null check skips
            // them.
            if(missionIcons[i] != null) Destroy(missionIcons[i].gameObject);            
        }
        missionIcons.Clear();
    }

    public void SetMission(BubbleHandler bubble, System.Action callback = null)
    {
        StartCoroutine(CoAnimationMission(bubble, callback));
    }

    public void SetAllBurstMission(int remainNormalBubble)
    {
        missionText.text = string.Format("{0}", remainNormalBubble);
    }

    IEnumerator CoAnimationMission(BubbleHandler bubble, System.Action callback)
    {
        // Waiting for effectTime makes the icon appear after the bubble's own effect.
        yield return new WaitForSeconds(bubble.effectTime);
        MissionIconHandler missionIcon = Widget.Create<MissionIconHandler>();
        missionIcon.transform.parent = this.transform;
        missionIcon.transform.position = bubble.transform.position;
        // Sizes follow Coordinate.sizeX. Icons grow from 1.5x to 2.5x, and rubber ducks from 0.5x
        // to 2x. All then shrink to an absolute scale of one in the second half.
        missionIcon.transform.localScale = Vector3.one * Coordinate.sizeX * 1.5f;
        Vector3 targetScale = Vector3.one * Coordinate.sizeX * 2.5f;
        if(bubble.bubbleInfo.t == (int)BubbleType.RUBBERDUCK) 
        {
            targetScale = Vector3.one * Coordinate.sizeX * 2f;
            missionIcon.transform.localScale = Vector3.one * Coordinate.sizeX * .5f;
        }
        missionIcon.name = "missionIcon";
        missionIcons.Add(missionIcon);
        if(bubble.bubbleInfo.t == (int)BubbleType.RUBBERDUCK)
        {
            BMSoundHelper.Play("mission_rubberduck");
        }
        if(bubble.bubbleInfo.t == (int)BubbleType.MOMDUCK)
        {
            missionIcon.sprite.spriteName = "img_momduck";
        } 
        else
        {
            missionIcon.sprite.spriteName = this.bubbleRubberDuckName[bubble.bubbleInfo.c];
        }

        // The path starts 10 units along -z from the bubble. Its middle point is random within 2
        // units either side in x, 2 lower, and 10 further along -z. It ends 10 units along -z from
        // the mission sprite.
        Vector3 startPos = bubble.transform.position + Vector3.back * 10f;
        Vector3[] path = new Vector3[]{
            startPos,
            new Vector3(Random.Range(startPos.x - 2, startPos.x + 2), startPos.y - 2, startPos.z) + Vector3.back * 10f,
            missionSprite.transform.position + Vector3.back * 10f

        };

        // The particle plays only after all three tweens finish.
        Sequence sequence = new Sequence(new SequenceParms()
        .OnComplete(()=>
        {
            starParticle.Play();
        }));        
        // Counting lives on the path tween's OnComplete, so count rises only when the icon
        // arrives.
        TweenParms tweenParms = new TweenParms()
            .Prop("position", new PlugVector3Path(path, Holoville.HOTween.PathType.Curved))
            .Ease(EaseType.EaseInOutSine)
            .OnComplete(()=>
            {
                BMSoundHelper.Play("mission_comp");
                count++;
                Debugger.Assert(missionIcon != null, "SetMission missionIcon == null");
                if(missionIcon != null) Destroy(missionIcon.gameObject);
                missionText.text = string.Format("{0}/{1}", count, level.rubberDuckCount);
                // The callback still runs on every arrival, including after the mission is
                // cleared.
                if(count >= targetCount)
                {
                    MissionClear();
                }
                if(callback != null) callback();
            });
        // Example: with a duration of 1.0, the icon grows from 0 to 0.5 s and shrinks from 0.5 to
        // 1.0 s while the path takes the full 1.0 s.
        float duration = Random.Range(0.9f, 1.1f);
        sequence.Insert(0, HOTween.To(missionIcon.transform, duration / 2f, new TweenParms().
            Prop("localScale", targetScale)));
        sequence.Insert(duration / 2f, HOTween.To(missionIcon.transform, duration / 2f, new TweenParms().
            Prop("localScale", Vector3.one)));
        sequence.Insert(0, HOTween.To(missionIcon.transform, duration,
            tweenParms
        ));

        sequence.Play();
    }

    public void MissionClear()
    {
        checkIcon.SetActive(true);
        missionText.gameObject.SetActive(false);        
    }
    
    /// <summary>
    /// The result is target and count joined by an underscore: a target of 3 with count 2 gives
    /// "3_2".
    /// </summary>
    public string RemainMissionInfo()
    {   
        return string.Format("{0}_{1}", targetCount, count);
    }

}
