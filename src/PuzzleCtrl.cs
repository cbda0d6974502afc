/*
 * Runs one bubble-shooter level on a Unity MonoBehaviour. It builds the BubbleGrid from a Level
 * and keeps a queue of up to four waiting shooter bubbles. It traces aim lines and flight paths,
 * resolves matches, covers, creators and unlinked drops, keeps the score and move count, and plays
 * the clear bonus or the fail sequence. Update reads shooterState every frame: Stay handles touch
 * aiming, Move starts the flight coroutine, and Park books the move and hands the match phase to
 * matchPump. CoPump steps whichever GamePump is current once per frame while State is PLAY. Most
 * effects are coroutines or HOTween sequences whose completion callbacks add to scoreInfo and
 * return objects to BMPool, so LoadLevel must run first to reset that shared state and start
 * CoPump.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using PriveLio.Diagnostics;
using Data;
using PriveLio;

public class PuzzleCtrl : MonoBehaviour
{
    /// <summary>
    /// Raised with the moves left after a shot is parked, after a Plus or Minus change has been
    /// animated, and from InitAddMove and AddMove; onMoveLeft below receives the same value at the
    /// same moments.
    /// </summary>
    public System.Action<int> onRemainCount;
    public System.Action<int> onMoveLeft;
    /// <summary>
    /// Raised during the clear bonus with the number of moves still waiting to become clear
    /// bubbles, counting down; Skip sends zero.
    /// </summary>
    public System.Action<int> onClearRemainCount;
    /// <summary>
    /// Receives a continuation that starts CoClearAnimation, so the bonus sequence only begins when
    /// a listener calls it back.
    /// </summary>
    public System.Action<System.Action> onPuzzleClearStart;
    /// <summary>
    /// EndGame passes the final scoreInfo here, either when the last clear bubble finishes or when
    /// Skip cuts the bonus short.
    /// </summary>
    public System.Action<ScoreInfo> onPuzzleClear;
    /// <summary>
    /// Receives the fired bubble's type name and a flag: false when an item bubble from itemShooter
    /// is fired, true when a bomb or rocket sitting in the main shooter slot is fired.
    /// </summary>
    public System.Action<string, bool> onUseItem;
    public System.Action onPuzzleFail;
    public System.Action onPuzzleReady;
    public System.Action onItemReset;
    /// <summary>
    /// Invoked with false as a rocket is fired.
    /// </summary>
    public System.Action<bool>  onBombReset;
    public System.Action onBoosterBomb;
    public System.Action onBoosterRocket;
    public System.Action onClearAnimation;

    /// <summary>
    /// Turns mouse positions into rays for the touch-area test and into world points for aiming.
    /// </summary>
    public Camera viewCamera;

    /// <summary>
    /// While this object is active, Update ignores all input.
    /// </summary>
    public GameObject playCurtain;
    public BubbleGrid grid;
    public GameObject center;
    public GameObject spinnerCenter;
    public GameObject shooterBoard;
    /// <summary>
    /// Falling bubbles land at this object's y and z, with a random x near where they started.
    /// </summary>
    public GameObject dropPosition;
    /// <summary>
    /// Pool of guide-dot objects along the aim line; only the first directionCount are shown, and
    /// directions[0].activeSelf is used throughout as the flag for whether aiming is currently
    /// visible.
    /// </summary>
    public List<GameObject> directions;
    public TMPro.TextMeshPro scoreText;
    public BubbleProgress scoreProgress;
    public ComboProgress bombComboProgress;
    public ComboProgress rocketComboProgress;
    public Mission missionCtrl;
    public ChangeShine changeShine;

    /// <summary>
    /// World anchors for the four queue slots, from the ready bubble to the furthest waiting one;
    /// they pair with the scales nextScale, thirdScale and fourthScale.
    /// </summary>
    public GameObject currentPosition;
    public GameObject nextPosition;
    public GameObject thirdPosition;
    public GameObject fourthPosition;

    public GameObject btnCancel;
    public GameObject itemForm;

    public GameObject goodjob1;
    public GameObject goodjob2;

    /// <summary>
    /// Anything other than None means a queue swap or item animation is running; Update ignores
    /// input and the swap and item methods refuse to start until a completion callback sets it
    /// back.
    /// </summary>
    public BallChangeState ballChangeState;
    /// <summary>
    /// Shot cycle: Stay while aiming, Move once released, None while flying, Park when landed, then
    /// None again until the match phase returns it to Stay through Match or GetUnlinkBubbles.
    /// </summary>
    public ShooterState shooterState;

    [HideInInspector]
    public BubbleHandler shooter;
    [HideInInspector]
    public BubbleHandler moveShooter;
    [HideInInspector]
    public int tryCount;
    [HideInInspector]
    public bool isTryBoardPosition;
    [HideInInspector]
    public bool hasBombBubble;
    [HideInInspector]
    public bool hasRocketBubble;
    [HideInInspector]
    public bool IsStart;
    [HideInInspector]
    public float invisiableAreaY;  //게임이 시작될 때 맨 윗줄에서 몇칸 내려 갈것인가.

    /// <summary>
    /// Side walls for aim tracing and the range that falling bubbles' x is clamped into; minY and
    /// maxY below act as the bottom and top walls on spinner levels.
    /// </summary>
    public float maxX = 5f;
    public float minX = -5f;

    public float maxY = 5f;
    public float minY = -5f;

    public bool isSpinner = false;

    /// <summary>
    /// Drops needed to charge the bomb gauge; CoChargeBooster compares scoreInfo.dropCount with it.
    /// </summary>
    private int boosterDropCount = 20;
    /// <summary>
    /// Consecutive popping shots needed to earn a rocket; it also caps scoreInfo.popCombo and
    /// boosterPopCombo.
    /// </summary>
    private int boosterComboCount = 7;

    /// <summary>
    /// Scales of the fourth, third and next queue slots, as fractions of Coordinate.sizeX; the
    /// ready bubble uses the full sizeX.
    /// </summary>
    private float fourthScale = 0.6f;
    private float thirdScale = 0.7f;
    private float nextScale = 0.8f;
    /// <summary>
    /// Unit aim vector in the xy plane; SetShooterDirection only ever stores angles between 10 and
    /// 170 degrees.
    /// </summary>
    private Vector3 shooterDirection = Vector3.zero;
    public ScoreInfo scoreInfo = new ScoreInfo();
    /// <summary>
    /// World points the flying bubble visits, one per trace step; Shoot divides their count by 60,
    /// or 90 on spinner levels, to get the flight time.
    /// </summary>
    private List<Vector3> movePaths = new List<Vector3>();
    /// <summary>
    /// Indexes into movePaths where a wall bounce happened, so CoShoot plays the bounce sound on
    /// reaching that point.
    /// </summary>
    private List<int> bounceSound = new List<int>();
    /// <summary>
    /// The last two randomly drawn queue colours; GenerateShooter uses them to keep a third bubble
    /// of the same colour out of the queue.
    /// </summary>
    private List<int> colorList = new List<int>();
    /// <summary>
    /// Result of the last path trace: the destination cell and world position, plus, on spinner
    /// levels, the last wall hit, where it was hit and the final direction, which Rotate uses.
    /// </summary>
    private ParkingStateInfo parkingStateInfo = new ParkingStateInfo();
    /// <summary>
    /// Bubbles spawned for the clear bonus; they are returned to the pool before the next board is
    /// generated.
    /// </summary>
    private List<BubbleHandler> clearBubbles = new List<BubbleHandler>();
    private List<GuideArea> guideAreas = new List<GuideArea>();
    /// <summary>
    /// Maps each running drop coroutine to its bubble, so InitInfo and Skip can stop it and return
    /// the bubble; clearCoroutines below does the same for clear-bonus bubbles.
    /// </summary>
    private Dictionary<IEnumerator, BubbleHandler> dropCoroutines = new Dictionary<IEnumerator, BubbleHandler>();
    private Dictionary<IEnumerator, BubbleHandler> clearCoroutines = new Dictionary<IEnumerator, BubbleHandler>();
    /// <summary>
    /// Wall bounces on the current trace; above 20 the trace stops and CoShoot discards the shot
    /// instead of parking it.
    /// </summary>
    private int reflectCount = 0;
    /// <summary>
    /// Shots fired, counted for the item tutorial in Park; it is set to -1 after the tutorial shows
    /// and back to 0 when the matching item is fired.
    /// </summary>
    private int commonShootCount = 0;
    /// <summary>
    /// Time since the aim direction last changed; a release within 0.15 s of a change falls back to
    /// the direction before that change.
    /// </summary>
    private float touchTime = 0f;
    /// <summary>
    /// Argument passed to grid.GetRemainColor whenever queue colours are picked.
    /// </summary>
    private int calculateColorLineCount = 9;
    /// <summary>
    /// Guide-dot sprite names indexed by a normal bubble's colour value; rainbow shots cycle
    /// through all six along the line.
    /// </summary>
    private string[] normalSpriteNames =
    {
		"obj_guideball_red",
		"obj_guideball_green",
		"obj_guideball_blue",
		"obj_guideball_yellow",
		"obj_guideball_purple",
		"obj_guideball_orange"
	};

    //Item
    private BubbleHandler itemShooter;
    /// <summary>
    /// Queue slots behind the ready bubble; third and fourth only exist while a booster has pushed
    /// the queue back.
    /// </summary>
    private BubbleHandler nextShooter;
    private BubbleHandler thirdShooter;
    private BubbleHandler fourthShooter;
    /// <summary>
    /// Bubble data saved by CreateItemShooter when the queue is hidden for an item, and put back by
    /// ItemCancel.
    /// </summary>
    private Bubble shooterBubble;
    private Bubble nextShooterBubble;
    private Bubble thirdShooterBubble;
    private Bubble fourthShooterBubble;
    private BubbleHandler leadTheDove;
    #region Level
    public Level currentLevel;
    /// <summary>
    /// Unlock flags; isUnlockBomb gates bomb charging from drops and isUnlockRocket gates rocket
    /// charging from combos.
    /// </summary>
    public bool isUnlockBomb = false;
    public bool isUnlockLightning = false;
    public bool isUnlockRainbow = false;
    public bool isUnlockRocket = false;
    #endregion
    /// <summary>
    /// Counts shots parked this level; reset to zero in InitInfo.
    /// </summary>
    public int MoveCount
    {
        get
        {
            return moveCount;
        }
    }

    /// <summary>
    /// Returns the moves left at the moment the clear bonus began, not the live count.
    /// </summary>
    public int RemainCount
    {
        get
        {
            return clearRemainCount;
        }
    }


    /// <summary>
    /// Decremented per parked shot and floored at zero there, changed by Plus and Minus bubbles in
    /// CoMatch, and at zero Update ignores input.
    /// </summary>
    private int remainCount = 0;  // 남은 무브수
    private int clearRemainCount = 0; // 클리어 했을 때 남은 수.
    private int moveCount = 0;
    /// <summary>
    /// Next index into boardCondition.startColor; the ready and next slots share it, so the
    /// scripted colours are dealt in order across both.
    /// </summary>
    private int shooterBubbleCreateCount = 0;
    /// <summary>
    /// Number of guide dots shown, set from the last aim trace.
    /// </summary>
    private int directionCount = 0;
    /// <summary>
    /// The last two distinct aim directions; Park resets both to zero so the quick-release rule in
    /// MouseTouch never compares with the previous shot.
    /// </summary>
    private Vector3 prevShooterDirection;
    private Vector3 prev2ShooterDirection;

    /// <summary>
    /// Stages of the play loop; CoPump replaces Pump with Pump.Next() each frame during play.
    /// </summary>
    public IdlePump idlePump = new IdlePump();
    public MatchPump matchPump = new MatchPump();
    public CreatePump createPump = new CreatePump();
    public CloudPump cloudPump = new CloudPump();
    public EndPump endPump = new EndPump();
    public ClearPump clearPump = new ClearPump();
    public FailPump failPump = new FailPump();

    /// <summary>
    /// The running spinner rotation; it is stopped before a new one starts and when the board is
    /// rebuilt.
    /// </summary>
    private System.Collections.IEnumerator rotateCoroutine;

    /// <summary>
    /// Keeps CoPump from running twice; it is cleared when the loop ends and by InitInfo and
    /// ContinueGame before restarting.
    /// </summary>
    private bool enabledPump = false;
    /// <summary>
    /// Accumulates frame time in Update and is reset in InitComboScore and CoBoardPosition.
    /// </summary>
    private float testTime = 0.0f;

    private GAMESTATE state;
    public GAMESTATE State
    {
        get
        {
            return state;
        }
        // Ignores assignments of the current value, so a log line only appears on a real change.
        set
        {
            if (state == value) return;
            
            Debug.Log(string.Format("STATE CHANGED : {0} => {1}", state, value));
            state = value;
        }
    }

    private GamePump pump; 
    public GamePump Pump
    {
        get
        {
            return pump;
        }
        set
        {
            pump = value;
        }
    }

    /// <summary>
    /// Reset to zero with the other per-shot tallies.
    /// </summary>
    private int prevMatchBubbleCount = 0;

    private void Awake()
    {
    }

    private void Start()
    {
    }

    /// <summary>
    /// Reads the shot cycle once per frame; each branch leaves shooterState so that the next frame
    /// does not repeat its work.
    /// </summary>
    private void Update()
    {
        testTime += Time.deltaTime;

        // With no moves left nothing can be fired until InitAddMove or AddMove raises the count
        // again.
        if (remainCount == 0)
        {
            return;
        }

        // IsClear(false) skips the clearPump work, so a cleared board blocks input until the pump
        // acts on it.
        if (playCurtain.activeSelf || ballChangeState != BallChangeState.None || IsClear(false))
        {
            return;
        }

        if (shooterState == ShooterState.Stay)
        {
            if (shooter == null)
            {
                return;
            }

            // The aim counts as unchanged while shooterDirection still equals the direction last
            // stored by the aim trace.
            if (shooterDirection == prevShooterDirection)
            {
                touchTime += Time.deltaTime;
            }

            // MouseTouch runs before SetShine, so a release both fires and restarts the shine
            // animation in the same frame.
            MouseTouch();
            SetShine();
        }
        else if (shooterState == ShooterState.Move)
        {
            if (shooter == null)
            {
                return;
            }

            // Shoot sets shooterState to None before starting the flight, so it runs once per
            // shot.
            Shoot();
        }
        else if (shooterState == ShooterState.Park)
        {
            // Park moves the state to None first for the same reason.
            Park();
        }
    }

    /// <summary>
    /// Books a landed shot: it takes one move, notifies listeners, clears the per-shot tallies,
    /// nudges nearby bubbles and makes matchPump current, and CoPump then runs the match phase on
    /// later frames. InitComboScore must come before the pump switch so that this shot's pop and
    /// drop scores start from zero.
    /// </summary>
    public void Park()
    {
        shooterState = ShooterState.None;

        remainCount--;
        moveCount++;
        if (remainCount < 0)
        {
            remainCount = 0;
        }
        if (onRemainCount != null)
        {
            onRemainCount(remainCount);
        }
        if (onMoveLeft != null)
        {
            onMoveLeft(remainCount);
        }

        InitComboScore();
        BounceBubbles();

        //연결이 된게 있으면 그게 끝난 다음에 비연결이 된걸 처리해야 한다.
        matchPump.ResetPump();
        Pump = matchPump;

        // On the level just before an item unlocks, the fifth counted shot shows the item tutorial
        // and sets the counter to -1.
        if (currentLevel.levelNumber == Director.unlockRainbowItem - 1)
        {
            if (commonShootCount == 5)
            {
                Scene.SendMessage<PlaySceneHandler>("ShowTutorial", PlaySceneHandler.TutorialType.Item_Rainbow);
                commonShootCount = -1;
            }
        }
        else if (currentLevel.levelNumber == Director.unlockLightningItem - 1)
        {
            if (commonShootCount == 5)
            {
                Scene.SendMessage<PlaySceneHandler>("ShowTutorial", PlaySceneHandler.TutorialType.Item_Rainbow);
                commonShootCount = -1;
            }
        }
        // Both stored directions are cleared so the next aim starts fresh.
        prevShooterDirection = Vector3.zero;
        prev2ShooterDirection = Vector3.zero;
    }

    /// <summary>
    /// Drives the play loop: every frame while State is PLAY it asks the current pump for its
    /// successor; in other states it idles. It ends when State becomes OVER, clearing enabledPump
    /// so a later start, such as ContinueGame, can run it again.
    /// </summary>
    private IEnumerator CoPump()
    {
        if (enabledPump) yield break;
        enabledPump = true;

        while(State != GAMESTATE.OVER)
        {
            yield return null;

            if (State == GAMESTATE.PLAY)
            {
                Pump = Pump.Next();
            }
        }

        enabledPump = false;
    }

    /// <summary>
    /// The clear rule depends on the mode: rubber-duck levels need no rubber ducks left,
    /// spinner levels need no colour bubbles, and other levels need no colour bubbles while the
    /// all-burst mission is updated. Side effects run only when isClearPump is true.
    /// </summary>
    public bool IsClear(bool isClearPump)
    {
        // Rubber-duck levels are cleared when the grid reports no ducks left, whatever else
        // remains.
        if (currentLevel.rubberDuckCount > 0)
        {
            if (!grid.IsRemainBubble((int)BubbleType.RubberDuck))
            {
                if (isClearPump)
                {
                    clearPump.SetWaitTime(true, 0.8f);
                }

                return true;
            }
        }
        else if (currentLevel.isSpinner)
        {
            if (grid.GetRemainColorBubbleCount() <= 0)
            {
                if (isClearPump)
                {
                    clearPump.SetWaitTime(true, 2.2f);
                    // The spinner's centre bubble plays its own clear animation; its callback
                    // updates the mission and score and returns the bubble to the pool.
                    var spinnerBubble = grid.Get(Coordinate.spinnerPoint);
                    StartCoroutine(spinnerBubble.CoAnimationClearSpinnerBubble((handler, _score) =>
                    {
                        missionCtrl.SetMission(handler);
                        scoreInfo.score += _score;

                        scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                        scoreProgress.SetProgress(scoreInfo);

                        if (handler != null)
                        {
                            BMPool.Abandon(spinnerBubble.gameObject);
                        }
                    }));
                }

                return true;
            }
        }
        else
        {
            // This local holds the count of colour bubbles on the board and hides the move-count
            // field of the same name.
            int remainCount = grid.GetRemainColorBubbleCount();
            missionCtrl.SetAllBurstMission(remainCount);

            if (remainCount <= 0)
            {
                if (isClearPump)
                {
                    missionCtrl.MissionClear();
                    // Ordinary levels reset the clear pump instead of giving it a wait time.
                    clearPump.ResetPump();
                }

                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Running out of moves is the only fail condition checked here.
    /// </summary>
    public bool IsFailLevel()
    {
        if (IsOverMove())
        {
            return true;
        }

        return false;
    }

	private bool IsOverMove()
	{
		return remainCount <= 0;
	}

    //Clear
    public void ExecuteBonusTime()
    {
        DirectionActive(false);
        GuideAreaActive(false);

        clearRemainCount = remainCount;
        if (onPuzzleClearStart != null)
        {
            onPuzzleClearStart(() =>
            {
                StartCoroutine("CoClearAnimation");
            });
        }
    }


    //Fail
    public void ExecuteFail()
    {
        DirectionActive(false);
        GuideAreaActive(false);

        if (IsOverMove())
        {
            Debug.Log("Game Over !!!");

            State = GAMESTATE.OVER;
            StartCoroutine(CoExecuteFail());
        }
    }

    private System.Collections.IEnumerator CoExecuteFail()
    {
        yield return new WaitForSeconds(0.5f);

        if (onPuzzleFail != null)
        {
            onPuzzleFail();
        }
    }

	/// <summary>
	/// Matched bubbles are added to scoreInfo.matchBubbles as a match starts and removed by their
	/// animation callbacks, so an empty list means no match animation is still pending.
	/// </summary>
	public bool IsAllBubbleStable()
	{
		return scoreInfo.matchBubbles.Count == 0;
	}

	/// <summary>
	/// Entry point for a level. Coordinate.PC is set first so that coordinate code can reach this
	/// controller, then all per-level state is rebuilt; isAddRocket loads a free rocket item after
	/// the board is built.
	/// </summary>
	public void LoadLevel(Level _level, bool isAddRocket)
    {
        Debugger.Assert(_level != null, "PuzzleCtrl _level != null");

        Coordinate.PC = this;
        currentLevel = _level;
        isSpinner = currentLevel.isSpinner;
        InitInfo(isAddRocket);
    }

    /// <summary>
    /// Resets everything for the level now in currentLevel. Leftover drop and clear coroutines from
    /// a previous board are stopped and their bubbles pooled first, so none of them can touch the
    /// fresh state. Counters, gauges, shooters and the board follow, and the rest runs in the
    /// CoGenerateBoard callback once the board exists.
    /// </summary>
    private void InitInfo(bool isAddRocket)
    {
        // The keys are copied into a list before the loop, and the dictionary is only cleared
        // after both loops.
        List<IEnumerator> dropCoList = new List<IEnumerator>(dropCoroutines.Keys); 
        for (int i = 0, max = dropCoList.Count; i < max; ++i)
        {
            StopCoroutine(dropCoList[i]);
            if (dropCoroutines[dropCoList[i]] != null)
            {
                BMPool.Abandon(dropCoroutines[dropCoList[i]].gameObject);
            }
        }

        List<IEnumerator> clearCoList = new List<IEnumerator>(clearCoroutines.Keys);
        for (int i = 0, max = clearCoList.Count; i < max; ++i)
        {
            StopCoroutine(clearCoList[i]);
            if (clearCoroutines[clearCoList[i]] != null)
            {
                BMPool.Abandon(clearCoroutines[clearCoList[i]].gameObject);
            }
        }

        dropCoroutines.Clear();
        clearCoroutines.Clear();
        scoreInfo = new ScoreInfo();

        scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);

        reflectCount = 0;
		moveCount = 0;
        tryCount = 0;
        commonShootCount = 0;
        shooterBubbleCreateCount = 0;
        // The move budget comes from the level's board condition.
        remainCount = currentLevel.boardCondition.moveCount;
        IsStart = true;
        hasRocketBubble = false;
        hasBombBubble = false;
        goodjob1.SetActive(false);
        goodjob2.SetActive(false);

        enabledPump = false;
        // PENDING keeps CoPump idle until GameStart switches to PLAY.
        State = GAMESTATE.PENDING;
        ballChangeState = BallChangeState.None;

        bombComboProgress.InitGauge();
        rocketComboProgress.InitGauge();
        scoreProgress.Init(currentLevel.boardCondition.starScore);
        colorList.Clear();
        // Pointing from the origin to (0,1,0) gives an angle of 90 degrees, so the initial aim is
        // straight up.
        SetShooterDirection(new Vector3(0f, 1f, 0f), new Vector3(0f, 0f, 0f));
        InitShooter();
        InitBoard();

        StartCoroutine(CoGenerateBoard(() =>
        {
            // Rubber-duck spinner levels start the mission with -1; every other level passes the
            // current colour-bubble count as the all-burst target.
            if (currentLevel.rubberDuckCount != 0 && currentLevel.isSpinner)
            {
                missionCtrl.Init(currentLevel, -1);
            }
            else
            {
                missionCtrl.Init(currentLevel, grid.GetRemainColorBubbleCount());
            }
            btnCancel.SetActive(false);
            itemForm.SetActive(true);

            // startGame true fills the ready and next slots without the promotion animation.
            GenerateShooter(true, true);
            if (isAddRocket)
            {
                // The free rocket is loaded with no cancel button.
                BallRocket(false);
            }
            // IsStart is true here, so the board and shooter board slide in from below and
            // onPuzzleReady fires at the end.
            StartCoroutine(CoBoardPosition(IsStart));

            DirectionActive(false);
            GuideAreaActive(false);

            idlePump.ResetPump();

            matchPump.InitPump();
            failPump.ResetPump();

            Pump = idlePump;

            // Restarted by name, since the by-name stop only reaches coroutines started by name.
            StopCoroutine("CoPump");
            StartCoroutine("CoPump");

        }));
    }

    /// <summary>
    /// Places the board for the level type. On spinner levels the grid is parented under
    /// spinnerCenter and offset so the spinner cell sits on the pivot, so rotating spinnerCenter
    /// turns the whole board around that cell. Other levels put the grid back under spinnerCenter's
    /// parent with no offset or rotation. In both cases the shooter board is parked 15 rows below
    /// minY for CoBoardPosition to slide it up.
    /// </summary>
    private void InitBoard()
    {
        if(rotateCoroutine != null)
        {
            StopCoroutine(rotateCoroutine);
        }

        if (isSpinner)
        {
            // Spinner levels move center by four cells left and four rows up.
            center.transform.localPosition = new Vector3(-Coordinate.sizeX * 4f, Coordinate.sizeY * 4f);
            Vector3 spinnerCenter3DPosition = Coordinate.PuzzleToWorld(Coordinate.spinnerPoint);
            spinnerCenter.transform.localPosition = spinnerCenter3DPosition;
            spinnerCenter.transform.localRotation = Quaternion.Euler(0,0,0);
            grid.transform.localPosition = -spinnerCenter3DPosition;
            grid.transform.localRotation = Quaternion.Euler(0, 0, 0);
            grid.transform.parent = spinnerCenter.transform;
        }
        else
        {
            center.transform.localPosition = new Vector3(0f, 0f);

            grid.transform.parent = spinnerCenter.transform.parent;
            grid.transform.localRotation = Quaternion.Euler(0, 0, 0);
            grid.transform.localPosition = Vector3.zero;
        }

        Vector3 shooterBoardPostion = shooterBoard.transform.position;
        shooterBoardPostion.y = minY - (Coordinate.sizeY * 15f);
        shooterBoard.transform.position = shooterBoardPostion;
    }

    /// <summary>
    /// Clears the previous clear bubbles and the grid, waits one frame, builds the new board and
    /// then runs the callback, so everything in the callback sees a populated grid.
    /// </summary>
    private IEnumerator CoGenerateBoard(System.Action callback)
    {
        InitClearBubbles();
        grid.Init();

        yield return null;

        GenerateBoard();

        callback();
    }

    /// <summary>
    /// The last argument to grid.Create chooses the layer: 0 for bubbles, -1 for covers, -2 for
    /// creators, the same values CreateBubble and MoveCreator use. Covers and creators may be null
    /// in the level data; bubbles may not.
    /// </summary>
    private void GenerateBoard()
    {
        for (int i = 0; i < currentLevel.bubbles.Length; i++)
        {
            grid.Create(currentLevel.bubbles[i], currentLevel.boardCondition.color, false, 0);
        }
        if (currentLevel.covers != null)
        {
            for (int i = 0; i < currentLevel.covers.Length; i++)
            {
                grid.Create(currentLevel.covers[i], currentLevel.boardCondition.color, false, -1);
            }
        }
        if (currentLevel.creators != null)
        {
            for (int i = 0; i < currentLevel.creators.Length; i++)
            {
                grid.Create(currentLevel.creators[i], currentLevel.boardCondition.color, false, -2);
            }
        }
    }

    /// <summary>
    /// Every leftover clear-bonus bubble goes back to the pool and the list is emptied.
    /// </summary>
    private void InitClearBubbles()
    {
        for (int i = 0; i < clearBubbles.Count; i++)
        {
            if (clearBubbles[i] != null)
            {
                BMPool.Abandon(clearBubbles[i].gameObject);
            }
        }
        clearBubbles.Clear();
    }

    /// <summary>
    /// Returns every queue, in-flight and item bubble to the pool and nulls its reference, so
    /// GenerateShooter starts from empty slots.
    /// </summary>
    private void InitShooter()
    {
        if (shooter != null)
        {
            BMPool.Abandon(shooter.gameObject);
            shooter = null;
        }
        if (nextShooter != null)
        {
            BMPool.Abandon(nextShooter.gameObject);
            nextShooter = null;
        }
        if (thirdShooter != null)
        {
            BMPool.Abandon(thirdShooter.gameObject);
            thirdShooter = null;
        }
        if (fourthShooter != null)
        {
            BMPool.Abandon(fourthShooter.gameObject);
            fourthShooter = null;
        }
        if (moveShooter != null)
        {
            BMPool.Abandon(moveShooter.gameObject);
            moveShooter = null;
        }

        if (itemShooter != null)
        {
            BMPool.Abandon(itemShooter.gameObject);
            itemShooter = null;
        }
    }

    /// <summary>
    /// Refills the queue after a shot or at start. If an item bubble is still loaded it is
    /// cancelled instead and the method returns. Otherwise colours come from what the grid reports,
    /// falling back to all level colours. If the last two drawn colours were equal and another
    /// colour exists, that colour is dropped from the pool; for example colorList [2,2] with
    /// colours [1,2,3] leaves [1,3]. The loop stops once one colour is left.
    /// </summary>
    private void GenerateShooter(bool startGame, bool isChangeBallState)
    {
        if (itemShooter != null)
        {
            ItemCancel();

            return;
        }

        //남은 색깔을 찾는다.
        List<int> colors = grid.GetRemainColor(calculateColorLineCount);
        if (colors.Count <= 0)
        {
            for (int i = 0; i < currentLevel.boardCondition.color.Length; i++)
            {
                colors.Add(currentLevel.boardCondition.color[i]);
            }
        }
        if (!startGame && colorList.Count == 2 && colors.Count > 1 && colorList[0] == colorList[1])
        {
            while (true)
            {
                int index = colors.FindIndex(item => item == colorList[0]);
                if (index >= 0 && colors.Count > 1)
                {
                    colors.RemoveAt(index);
                }
                else
                {
                    break;
                }
            }
        }

        // Order matters: CreateShooter promotes next into the ready slot before CreateNextShooter
        // refills next, and CheckRemainShooter then recolours any queued normal bubble whose
        // colour has left the board.
        CreateShooter(startGame, colors, isChangeBallState);
        CreateNextShooter(startGame, colors);
        CheckRemainShooter();
    }

    /// <summary>
    /// With startGame the ready bubble is created, or reused with its own data, and placed at once.
    /// Its colour comes first from the level's scripted startColor list, then at random from
    /// colors, with random picks recorded in the two-entry colorList. Without startGame the next
    /// bubble is promoted along a 0.3 s curve; ballChangeState blocks input and is only released
    /// here when isChangeBallState is true.
    /// </summary>
    private void CreateShooter(bool startGame, List<int> colors, bool isChangeBallState)
    {
        if (startGame)
        {
            Bubble initShooter = new Bubble();
            if (shooter == null)
            {
                if (currentLevel.boardCondition.startColor != null && shooterBubbleCreateCount < currentLevel.boardCondition.startColor.Length)
                {
                    initShooter.c = currentLevel.boardCondition.startColor[shooterBubbleCreateCount++];
                }
                else
                {
                    initShooter.c = colors[Random.Range(0, colors.Count)];
                    colorList.Add(initShooter.c);
                    if (colorList.Count > 2)
                    {
                        colorList.RemoveAt(0);
                    }
                }

                shooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
                shooter.gameObject.name = "shooter";
				shooter.objname = "shooter";
            }
            else
            {
                initShooter = shooter.bubbleInfo;
            }
            shooter.transform.position = currentPosition.transform.position;
            shooter.transform.localScale = Vector3.one * Coordinate.sizeX;
            shooter.SetData(initShooter, BubbleState.Stay);
        }
        else
        {
            if (nextShooter != null)
            {
                shooter = nextShooter;
                ballChangeState = BallChangeState.Change;
                Sequence moveSq = new Sequence(new SequenceParms()
                    .OnComplete(() =>
                    {
                        shooter.transform.position = currentPosition.transform.position;
                        if (isChangeBallState)
                        {
                            ballChangeState = BallChangeState.None;
                        }
                    }));

                Vector3[] paths = new Vector3[3];
                paths[0] = nextPosition.transform.position;
                paths[2] = currentPosition.transform.position;
                // The path keeps the bubble's own z so the move does not change its depth.
                paths[2].z = shooter.transform.position.z;
                // The control point is the midpoint pushed by (0.2, 0.2), which bows the curve up
                // and to the right.
                paths[1] = (paths[0] + paths[2]) * 0.5f + new Vector3(0.2f, 0.2f, 0f);
                moveSq.Insert(0f, HOTween.To(shooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(paths, PathType.Curved))));
                moveSq.Insert(0f, HOTween.To(shooter.gameObject.transform, 0.3f, "localScale", Vector3.one * Coordinate.sizeX));
                moveSq.Play();
            }
        }


        // The ready bubble is hidden when no moves are left, and next is hidden below two moves,
        // so the queue never shows more bubbles than moves.
        if (remainCount <= 0)
        {
            shooter.gameObject.SetActive(false);
        }
        else
        {
            shooter.gameObject.SetActive(true);
        }
        // Only the ready slot shows the item glow or rocket animation; the other slots get false.
        SetReadyEffect(shooter, true);
    }

    /// <summary>
    /// Refills the next slot, preferring to slide the third bubble forward and otherwise the
    /// fourth, which travels by way of the third slot. A new bubble is only made when not starting,
    /// or when there is no active next bubble. On a refill after a shot the new bubble grows from
    /// zero scale over 0.15 s.
    /// </summary>
    private void CreateNextShooter(bool startGame, List<int> colors)
    {
        if (thirdShooter != null && thirdShooter.gameObject.activeSelf)
        {
            nextShooter = thirdShooter;
            Sequence moveSq = new Sequence(new SequenceParms()
                .OnComplete(() =>
                {
                    nextShooter.transform.position = nextPosition.transform.position;
                }));

            // The control point bows the path 0.05 right and 0.05 down from the midpoint.
            Vector3[] paths = new[] { thirdPosition.transform.position, ((thirdPosition.transform.position + nextPosition.transform.position)/2f) + new Vector3(0.05f, -0.05f, 0f), nextPosition.transform.position };
            moveSq.Insert(0f, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(paths, PathType.Curved))));
            moveSq.Insert(0f, HOTween.To(nextShooter.gameObject.transform, 0.3f, "localScale", Vector3.one * Coordinate.sizeX * nextScale));
            moveSq.Play();

            SetReadyEffect(nextShooter, false);
            if (thirdShooter != null)
            {
                thirdShooter = null;
            }
        }
        else if (fourthShooter != null && fourthShooter.gameObject.activeSelf)
        {
            nextShooter = fourthShooter;
            Sequence moveSq = new Sequence(new SequenceParms()
                .OnComplete(() =>
                {
                    nextShooter.transform.position = nextPosition.transform.position;
                }));

            Vector3[] paths = new[] { fourthPosition.transform.position, thirdPosition.transform.position, nextPosition.transform.position };

            moveSq.Insert(0f, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(paths, PathType.Curved))));
            moveSq.Insert(0f, HOTween.To(nextShooter.gameObject.transform, 0.3f, "localScale", Vector3.one * Coordinate.sizeX * nextScale));
            moveSq.Play();

            SetReadyEffect(nextShooter, false);
            if (fourthShooter != null)
            {
                fourthShooter = null;
            }
        }
        else if (!startGame || nextShooter == null || !nextShooter.gameObject.activeSelf)
        {
            Bubble initShooter = new Bubble();

            // The same scripted-then-random colour rule as the ready slot, sharing
            // shooterBubbleCreateCount.
            if (currentLevel.boardCondition.startColor != null && shooterBubbleCreateCount < currentLevel.boardCondition.startColor.Length)
            {
                initShooter.c = currentLevel.boardCondition.startColor[shooterBubbleCreateCount++];
            }
            else
            {
                initShooter.c = colors[Random.Range(0, colors.Count)];
                colorList.Add(initShooter.c);
                if (colorList.Count > 2)
                {
                    colorList.RemoveAt(0);
                }
            }

            nextShooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
            nextShooter.transform.position = nextPosition.transform.position;
            if (startGame)
            {
                nextShooter.transform.localScale = Vector3.one * Coordinate.sizeX * nextScale;
            }
            else
            {
                nextShooter.transform.localScale = Vector3.zero;

                HOTween.To(nextShooter.gameObject.transform, 0.15f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX));
                HOTween.To(nextShooter.gameObject.transform, 0.15f, "localScale", Vector3.one * Coordinate.sizeX * nextScale);
            }
            nextShooter.gameObject.name = "shooter";
            nextShooter.objname = "shooter";
            nextShooter.SetData(initShooter, BubbleState.Stay);
            // Next stays hidden when at most one move remains.
            if (remainCount <= 1)
            {
                nextShooter.gameObject.SetActive(false);
            }
            else
            {
                nextShooter.gameObject.SetActive(true);
            }
            SetReadyEffect(nextShooter, false);
        }
    }

    /// <summary>
    /// Keeps the queue playable: if the board still has bubbles, any queued normal bubble whose
    /// colour is missing from the colours the grid reports gets a new random one from that list.
    /// Bomb, rocket and item bubbles are left alone. For example, with only colours 1 and 3 on the
    /// board, a waiting bubble of colour 5 becomes 1 or 3. Each new draw also goes through
    /// colorList.
    /// </summary>
    private void CheckRemainShooter()
    {
        if (grid.GetRemainCount() <= 0)
        {
            return;
        }

        List<int> colors = grid.GetRemainColor(calculateColorLineCount);
        if (colors.Count <= 0)
        {
            for (int i = 0; i < currentLevel.boardCondition.color.Length; i++)
            {
                colors.Add(currentLevel.boardCondition.color[i]);
            }
        }

        if (shooter.bubbleInfo.t == (int)BubbleType.Normal && colors.FindIndex(c => c == shooter.bubbleInfo.c) < 0)
        {
            Bubble shooterBubble = new Bubble();
            shooterBubble.c = colors[Random.Range(0, colors.Count)];
            colorList.Add(shooterBubble.c);
            if (colorList.Count > 2)
            {
                colorList.RemoveAt(0);
            }
            shooter.SetData(shooterBubble, BubbleState.Stay);
        }
        if (nextShooter != null && nextShooter.bubbleInfo.t == (int)BubbleType.Normal && colors.FindIndex(c => c == nextShooter.bubbleInfo.c) < 0)
        {
            Bubble nextShooterBubble = new Bubble();
            nextShooterBubble.c = colors[Random.Range(0, colors.Count)];
            colorList.Add(nextShooterBubble.c);
            if (colorList.Count > 2)
            {
                colorList.RemoveAt(0);
            }
            nextShooter.SetData(nextShooterBubble, BubbleState.Stay);
        }
        if (thirdShooter != null && thirdShooter.bubbleInfo.t == (int)BubbleType.Normal && colors.FindIndex(c => c == thirdShooter.bubbleInfo.c) < 0)
        {
            Bubble thirdShooterBubble = new Bubble();
            thirdShooterBubble.c = colors[Random.Range(0, colors.Count)];
            colorList.Add(thirdShooterBubble.c);
            if (colorList.Count > 2)
            {
                colorList.RemoveAt(0);
            }
            thirdShooter.SetData(thirdShooterBubble, BubbleState.Stay);
        }
        if (fourthShooter != null && fourthShooter.bubbleInfo.t == (int)BubbleType.Normal && colors.FindIndex(c => c == fourthShooter.bubbleInfo.c) < 0)
        {
            Bubble fourthShooterBubble = new Bubble();
            fourthShooterBubble.c = colors[Random.Range(0, colors.Count)];
            colorList.Add(fourthShooterBubble.c);
            if (colorList.Count > 2)
            {
                colorList.RemoveAt(0);
            }
            fourthShooter.SetData(fourthShooterBubble, BubbleState.Stay);
        }
    }

    /// <summary>
    /// Loads an item bubble over the queue. It refuses while another swap is animating, then makes
    /// or reuses itemShooter one unit in front of the ready slot and releases the lock when its
    /// appear animation ends. Inactive queue bubbles are dropped from the queue; active ones have
    /// their data saved for ItemCancel and are hidden after a disappear animation.
    /// </summary>
    private void CreateItemShooter(Bubble initShooter, bool isActiveCancle)
    {
        if (ballChangeState != BallChangeState.None)
        {
            return;
        }

        ballChangeState = BallChangeState.Change;
        if (itemShooter == null)
        {
            itemShooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
            itemShooter.transform.localScale = Vector3.one * Coordinate.sizeX;
            itemShooter.gameObject.name = "shooter";
			itemShooter.objname = "shooter";
        }
        itemShooter.SetData(initShooter, BubbleState.Stay);
        itemShooter.transform.position = currentPosition.transform.position + Vector3.back;

        StartCoroutine(itemShooter.CoAppearBubble(() => 
        {
            ballChangeState = BallChangeState.None;
        }, 1f));

        if (shooter != null)
        {
            if (!shooter.gameObject.activeSelf)
            {
                shooter = null;
            }
            else
            {
                shooterBubble = shooter.bubbleInfo;
                StartCoroutine(shooter.CoDisappearBubble(() =>
                {
                    shooter.gameObject.SetActive(false);
                }));
            }
        }
        if (nextShooter != null)
        {
            if (!nextShooter.gameObject.activeSelf)
            {
                nextShooter = null;
            }
            else
            {
                nextShooterBubble = nextShooter.bubbleInfo;
                StartCoroutine(nextShooter.CoDisappearBubble(() =>
                {
                    nextShooter.gameObject.SetActive(false);
                }));
            }
        }
        if (thirdShooter != null)
        {
            if (!thirdShooter.gameObject.activeSelf)
            {
                thirdShooter = null;
            }
            else
            {
                thirdShooterBubble = thirdShooter.bubbleInfo;
                StartCoroutine(thirdShooter.CoDisappearBubble(() =>
                {
                    thirdShooter.gameObject.SetActive(false);
                }));
            }
        }
        if (fourthShooter != null)
        {
            if (!fourthShooter.gameObject.activeSelf)
            {
                fourthShooter = null;
            }
            else
            {
                fourthShooterBubble = fourthShooter.bubbleInfo;
                StartCoroutine(fourthShooter.CoDisappearBubble(() =>
                {
                    fourthShooter.gameObject.SetActive(false);
                }));
            }
        }

        // The cancel button depends on the caller's flag, and the item menu is hidden while an
        // item is loaded.
        btnCancel.SetActive(isActiveCancle);
        itemForm.SetActive(false);
    }

    /// <summary>
    /// If no rocket is held, the combo is marked full and a rocket booster flies into the ready
    /// slot; otherwise one rocket is added to the Wallet and saved instead.
    /// </summary>
    public void SetRocketShooter()
    {
        if (!hasRocketBubble)
        {
            scoreInfo.boosterPopCombo = boosterComboCount;
            hasRocketBubble = true;
            StartCoroutine(CoCreateComboShooter(true, true));
        }
        else
        {
            Wallet.Gain("rocket", 1);
            Wallet.Save();
        }
    }

    /// <summary>
    /// Flies a bomb or rocket booster from its gauge into the ready slot and pushes the queue back
    /// one place. It copies data rather than moving objects: the next bubble's data goes into a
    /// third or fourth slot bubble, the ready bubble's data into nextShooter, and the ready object
    /// takes the booster data. Input is locked for 0.3 s before the 0.3 s animation and, when
    /// isChangeBallState is true, released when it ends.
    /// </summary>
    private IEnumerator CoCreateComboShooter(bool isRocket, bool isChangeBallState)
    {
        if (directions[0].activeSelf)
        {
            DirectionActive(false);
            GuideAreaActive(false);
        }

        ballChangeState = BallChangeState.Change;
        yield return new WaitForSeconds(0.3f);
        Sequence appearSq = new Sequence(new SequenceParms()
            .OnComplete(() =>
        {
            if (isChangeBallState)
            {
                ballChangeState = BallChangeState.None;
            }
        }));

        float animTime = 0.3f;

        Vector3 size = Vector3.one * Coordinate.sizeX;

        Bubble bubbleInfo = new Bubble();

        if (shooter != null)
        {
            if (nextShooter != null)
            {
                bubbleInfo = nextShooter.bubbleInfo;
                // With a fourth bubble already waiting, the copy goes to the third slot, creating
                // it if needed; otherwise a new fourth bubble travels next, then third, then
                // fourth.
                if (fourthShooter != null)
                {
                    //Create a third shooter
                    if (thirdShooter == null)
                    {
                        thirdShooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
                        thirdShooter.transform.localScale = size * nextScale;
                        thirdShooter.gameObject.name = "shooter";
                        thirdShooter.objname = "shooter";
                    }
                    thirdShooter.SetData(bubbleInfo, BubbleState.Stay);
                    thirdShooter.transform.position = nextPosition.transform.position;

                    Vector3[] paths = new[] { nextPosition.transform.position, ((nextPosition.transform.position + thirdPosition.transform.position) / 2f) + new Vector3(-0.05f, -0.05f, 0f), thirdPosition.transform.position };

                    var thirdTw = new TweenParms().Prop("position", new PlugVector3Path(paths, PathType.Curved));
                    appearSq.Insert(0f, HOTween.To(thirdShooter.transform, animTime, thirdTw));
                    appearSq.Insert(0f, HOTween.To(thirdShooter.transform, animTime, "localScale", size * thirdScale));
                }
                else
                {
                    //Create a fourth shooter
                    fourthShooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
                    fourthShooter.transform.localScale = size * nextScale;
                    fourthShooter.gameObject.name = "shooter";
                    fourthShooter.objname = "shooter";

                    fourthShooter.SetData(bubbleInfo, BubbleState.Stay);
                    fourthShooter.transform.position = nextPosition.transform.position;

                    Vector3[] paths = new[] { nextPosition.transform.position, thirdPosition.transform.position, fourthPosition.transform.position };

                    var fourthTw = new TweenParms().Prop("position", new PlugVector3Path(paths, PathType.Curved));
                    appearSq.Insert(0f, HOTween.To(fourthShooter.transform, animTime, fourthTw));
                    appearSq.Insert(0f, HOTween.To(fourthShooter.transform, animTime, "localScale", size * fourthScale));
                }
            }

            bubbleInfo = shooter.bubbleInfo;
            if (nextShooter == null)
            {
                nextShooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
                nextShooter.transform.localScale = size;
                nextShooter.gameObject.name = "shooter";
                nextShooter.objname = "shooter";
            }
            nextShooter.SetData(bubbleInfo, BubbleState.Stay);
            nextShooter.transform.position = currentPosition.transform.position;

            Vector3[] nextPaths = new[] { currentPosition.transform.position, ((currentPosition.transform.position + nextPosition.transform.position) / 2f) + new Vector3(0.2f, 0.2f, 0f), nextPosition.transform.position };

            var nextTw = new TweenParms().Prop("position", new PlugVector3Path(nextPaths, PathType.Curved));
            appearSq.Insert(0f, HOTween.To(nextShooter.transform, animTime, nextTw));
            appearSq.Insert(0f, HOTween.To(nextShooter.transform, animTime, "localScale", size * nextScale));
        }
        else
        {
            // With no ready bubble at all, a fresh one is made to carry the booster.
            shooter = BMPool.GetItem<BubbleHandler>("Bubble", shooterBoard.transform);
            shooter.transform.localScale = size;
            shooter.gameObject.name = "shooter";
			shooter.objname = "shooter";
        }


        Vector3[] paths2 = new Vector3[3];
        Bubble shooterSendInfo = new Bubble();
        if (isRocket)
        {
            shooterSendInfo.t = (int)BubbleType.Rocket;
            // A rocket carries (-1,-1) as its cell, the marker GetGridPointsGameObject reads as
            // the shooter.
            shooterSendInfo.x = -1;
            shooterSendInfo.y = -1;

            shooter.transform.position = rocketComboProgress.transform.position;

            paths2[0] = rocketComboProgress.transform.position + new Vector3(0, 0f, -5f);
            
            rocketComboProgress.InitGauge();
            // The booster callbacks only fire during play; the tutorial message is sent either
            // way.
            if (State == GAMESTATE.PLAY)
            {
                if (onBoosterRocket != null)
                {
                    onBoosterRocket();
                }
            }
            Scene.SendMessage<PlaySceneHandler>("ShowTutorial", PlaySceneHandler.TutorialType.Rocket_Rocket);
        }
        else
        {
            shooterSendInfo.t = (int)BubbleType.Bomb;
            shooter.transform.position = bombComboProgress.transform.position;

            paths2[0] = bombComboProgress.transform.position + new Vector3(0, 0f, -5f);

            // Firing into the bomb slot restarts the drop count that charges it.
            scoreInfo.dropCount = 0;
            bombComboProgress.InitGauge();

            if (State == GAMESTATE.PLAY)
            {
                if (onBoosterBomb != null)
                {
                    onBoosterBomb();
                }
            }
            Scene.SendMessage<PlaySceneHandler>("ShowTutorial", PlaySceneHandler.TutorialType.Bomb_Bomb);
        }
        shooter.SetData(shooterSendInfo, BubbleState.Stay);
        paths2[paths2.Length - 1] = currentPosition.transform.position;
        // The middle point is the plain midpoint, at the shooter's own depth.
        paths2[1] = (paths2[0] + paths2[2]) * 0.5f;
        paths2[1].z = shooter.transform.position.z;

        var tw = new TweenParms().Prop("position", new PlugVector3Path(paths2, PathType.Curved)).Ease(EaseType.Linear).OnComplete(() =>
        {
        });
        appearSq.Insert(0f, HOTween.To(shooter.transform, animTime, tw));
        appearSq.Insert(0f, HOTween.To(shooter.transform, animTime, "localScale", Vector3.one * Coordinate.sizeX));
        appearSq.Play();
        SetReadyEffect(shooter, true);

        if (nextShooter != null && nextShooter.gameObject.activeSelf)
        {
            SetReadyEffect(nextShooter, false);
        }
        if (thirdShooter != null && thirdShooter.gameObject.activeSelf)
        {
            SetReadyEffect(thirdShooter, false);
        }
        if (fourthShooter != null && fourthShooter.gameObject.activeSelf)
        {
            SetReadyEffect(fourthShooter, false);
        }

        if (onItemReset != null)
        {
            onItemReset();
        }
    }

	/// <summary>
	/// Handles aiming and release while in Stay. Input only counts when a ray from the pointer hits
	/// something tagged _PlayTouchArea; outside it the guide is hidden. A loaded item bubble is
	/// aimed in preference to the ready bubble. Holding the button updates the aim and guide;
	/// release fires only if the guide is visible.
	/// </summary>
	private void MouseTouch()
    {
        if (shooterState != ShooterState.Stay)
        {
            return;
        }

        var ray = viewCamera.ScreenPointToRay(Input.mousePosition);
        var hits = Physics.RaycastAll(ray);

        bool isTouchArea = false;
        for (int i = 0; i < hits.Length; i++)
        {
            if (hits[i].collider.gameObject.CompareTag("_PlayTouchArea"))
            {
                isTouchArea = true;
                break;
            }
        }

        if (!isTouchArea)
        {
            if (directions[0].activeSelf)
            {
                DirectionActive(false);
                GuideAreaActive(false);
            }
            return;
        }

        BubbleHandler _shooter;
        if (itemShooter != null)
        {
            _shooter = itemShooter;
        }
        else
        {
            _shooter = shooter;
        }

        if (Input.GetMouseButtonUp(0))
        {
            if (!directions[0].activeSelf)
            {
                return;
            }

            // Quick-release rule: if the aim changed less than 0.15 s before release, the previous
            // aim is used instead, unless the two differ by more than 30 degrees, in which case
            // the shot is cancelled. For example, held at 80 degrees and flicked to 95 just before
            // release, the shot goes at 80.
            if (prev2ShooterDirection != Vector3.zero && touchTime < 0.15f)
            {
                if (GetAngle(shooterDirection, prev2ShooterDirection) > 30f)
                {
                    if (directions[0].activeSelf)
                    {
                        DirectionActive(false);
                        GuideAreaActive(false);
                    }

                    return;
                }

                shooterDirection = prev2ShooterDirection;
            }

            // Only normal bubbles are traced again here; other types keep the path from the last
            // aim update.
            if (_shooter.bubbleInfo.t == (int)BubbleType.Normal)//일반 공만 체크
            {
                if (isSpinner)
                {
                    SetDestPositionForSpinner(_shooter);
                }
                else
                {
                    SetDestPosition(_shooter);
                }
            }
            DirectionActive(false);
            GuideAreaActive(false);
            // Update calls Shoot on the next frame.
            shooterState = ShooterState.Move;
        }
        else if (Input.GetMouseButton(0))
        {
            Vector3 touchPos = viewCamera.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y));
            Vector3 startPos = _shooter.gameObject.transform.position;
            SetShooterDirection(touchPos, startPos);
            if (isSpinner)
            {
                SpinnerDirectionMove(_shooter);
            }
            else
            {
                DirectionMove(_shooter);
            }
        }
    }

    /// <summary>
    /// Aims as if the player touched a point offset from the camera, reusing the same direction and
    /// guide steps as a drag.
    /// </summary>
    public void TutorialGuide(Vector3 pos)
    {
        Vector3 touchPos = viewCamera.transform.position + pos;
        Vector3 startPos = shooter.gameObject.transform.position;
        SetShooterDirection(touchPos, startPos);
        if (isSpinner)
        {
            SpinnerDirectionMove(shooter);
        }
        else
        {
            DirectionMove(shooter);
        }
    }

    /// <summary>
    /// Release starts the shine animation and a new press stops it.
    /// </summary>
    private void SetShine()
    {
        if (Input.GetMouseButtonUp(0))
        {
            changeShine.StartAnimation();
        }
        else if (Input.GetMouseButtonDown(0))
        {
            changeShine.StopAnimation();
        }
    }

    /// <summary>
    /// Chooses the bubble to fire and its flight time. When UseItem takes an item, itemShooter
    /// flies; otherwise the ready bubble flies and bomb or rocket boosters are reported. Flight
    /// time is the path length in steps over 60, or 90 on spinner levels: 45 steps take 0.75 s, or
    /// 0.5 s.
    /// </summary>
    private void Shoot()
    {
        commonShootCount++;

        changeShine.StopAnimation();

        if (UseItem())
        {
            btnCancel.SetActive(false);
            moveShooter = itemShooter;
            onUseItem(((BubbleType)(moveShooter.bubbleInfo.t)).ToString(), false);

            // Firing the tutorial item on its tutorial level restarts the shot counter.
            if (currentLevel.levelNumber == Director.unlockRainbowItem - 1 && IsRainbowBubble(moveShooter.bubbleInfo.t))
            {
                commonShootCount = 0;
            }
            else if (currentLevel.levelNumber == Director.unlockLightningItem - 1 && IsLightningBubble(moveShooter.bubbleInfo.t))
            {
                commonShootCount = 0;
            }
        }
        else
        {
            moveShooter = shooter;
            if (IsChargingBubble(moveShooter.bubbleInfo.t))
            {
                if (onUseItem != null)
                {
                    onUseItem(((BubbleType)(moveShooter.bubbleInfo.t)).ToString(), true);
                }
            }
        }
        float time;
        if (isSpinner)
        {
            time = movePaths.Count / 90f;
        }
        else
        {
            time = movePaths.Count / 60f;
        }

        shooterState = ShooterState.None;
        StartCoroutine(CoShoot(time));
    }

    /// <summary>
    /// Moves the fired bubble. A rocket never travels: its animator is detached, played along the
    /// aim and pooled when finished, and the shot parks at once. Other bubbles step along
    /// movePaths, with step i held until i times the interval has passed, so total time stays near
    /// the planned time; bounce sounds play at the recorded indexes. After more than 20 reflections
    /// the bubble is pooled and moveShooter nulled, which Match treats as a shot with no landing.
    /// </summary>
    private System.Collections.IEnumerator CoShoot(float time)
    {
        if (moveShooter.bubbleInfo.t == (int)BubbleType.Rocket)
        {
            if (onBombReset != null)
            {
                onBombReset(false);
            }
            BMSoundHelper.Play("bubble_rocket");

            moveShooter.bubbleInfo.x = -1;
            moveShooter.bubbleInfo.y = -1;

            Vector3 shootingPos = moveShooter.transform.position;
            shootingPos.z = shootingPos.z - 5f;

            Animator animator = moveShooter.GetAnimator();
            animator.transform.parent = transform;
            animator.transform.position = shootingPos;
            animator.Play("play");

            StartCoroutine(CoWaitAnimation(animator));

            // The shot parks while the rocket animation is still playing.
            shooterState = ShooterState.Park;
            // Mathf.Rad2Deg converts radians to degrees; the -90 turns the sprite, which points up, to
            // face along the aim.
            float angle = Mathf.Rad2Deg * Mathf.Atan2(shooterDirection.y, shooterDirection.x) - 90f;
            animator.transform.localRotation = Quaternion.Euler(0, 0, angle);

            // Firing a held rocket booster ends the hold and restarts the combo count from -1.
            if (hasRocketBubble)
            {
                hasRocketBubble = false;
                scoreInfo.boosterPopCombo = -1;
            }
        }
        else
        {
            // Firing a bomb clears the held-bomb flag, so drops can charge the gauge again.
            if (IsBombBubble(moveShooter.bubbleInfo.t))
            {
                hasBombBubble = false;
            }

            BMSoundHelper.Play("bubble_shoot");

            float intervalTime = time / movePaths.Count;
            float addedTime = 0.0f;

            moveShooter.StartTail();
            for (int i = 0; i < movePaths.Count; i++)
            {
                moveShooter.transform.position = movePaths[i];

                if (bounceSound.Contains(i))
                {
                    BMSoundHelper.Play("bubble_bounce");

                }

                while (addedTime < intervalTime * i)
                {
                    yield return null;
                    addedTime += Time.deltaTime;
                }
            }

            if (reflectCount > 20)
            {
                BMPool.Abandon(moveShooter.gameObject);
                moveShooter = null;
            }
            else
            {
                // On spinner levels the centre bubble shakes and the board turns according to
                // where the shot last hit a wall.
                if (isSpinner)
                {
                    grid.Get(Coordinate.spinnerPoint).AnimationShake();
                    Rotate(parkingStateInfo.hitWallPos, parkingStateInfo.direction);
                }

                BMSoundHelper.Play("bubble_join");

                moveShooter.StopTail();
                // grid.Set places the bubble in its destination cell, and later matching reads it
                // from there.
                grid.Set(parkingStateInfo.destPoint, moveShooter);
            }

            shooterState = ShooterState.Park;
        }
    }

    

    /// <summary>
    /// Clears the per-shot tallies so each shot's combo scores are counted alone.
    /// </summary>
    private void InitComboScore()
    {
        scoreInfo.popScore = 0;
        scoreInfo.dropScore = 0;
        scoreInfo.popComboPositions.Clear();
        scoreInfo.dropComboPositions.Clear();
        scoreInfo.matchBubbles.Clear();
        prevMatchBubbleCount = 0;
        testTime = 0.0f;
    }

    /// <summary>
    /// Updates the rocket combo and then advances the queue. A normal shot that pops something adds
    /// one to boosterPopCombo, up to 7; a shot that pops nothing resets it to -1 and empties the
    /// gauge unless a rocket is held. The gauge shows combo plus one out of 7: starting from -1,
    /// the seventh popping shot reaches 6, the gauge reads 7 and hasRocketBubble is set. Only the
    /// flag, callback and arrow change here.
    /// </summary>
    private void CheckBooster()
    {
        if (scoreInfo.popScore > 0)
        {
            if (isUnlockRocket && !hasRocketBubble && moveShooter.bubbleInfo.t == (int)BubbleType.Normal)
            {
                if (scoreInfo.boosterPopCombo < boosterComboCount)
                {
                    scoreInfo.boosterPopCombo++;
                }
            }
        }
        else if (!hasRocketBubble)
        {
            scoreInfo.boosterPopCombo = -1;
            rocketComboProgress.InitGauge();
        }

        if (isUnlockRocket && !hasRocketBubble && moveShooter.bubbleInfo.t == (int)BubbleType.Normal)
        {
            // Combo zero, the first popping shot in a run, shows the rocket tutorial.
            if (scoreInfo.boosterPopCombo + 1 == 1)
            {
                Scene.SendMessage<PlaySceneHandler>("ShowTutorial", PlaySceneHandler.TutorialType.Rocket_Combo);
            }

            rocketComboProgress.SetGauge(boosterComboCount, scoreInfo.boosterPopCombo + 1);
            if (scoreInfo.boosterPopCombo + 1 >= boosterComboCount)
            {
                hasRocketBubble = true;
                if (State == GAMESTATE.PLAY)
                {
                    if (onBoosterRocket != null)
                    {
                        onBoosterRocket();
                    }
                }
                rocketComboProgress.SetArrow(DataContainer<Data.Root>.Data.userdata.record.isFirstRocketBooster);
            }
        }

        // Refilling the queue is the last step of every landed shot that reaches CheckBooster.
        GenerateShooter(false, true);
    }

    /// <summary>
    /// Keeps scoreInfo.popCombo from 0 up to boosterComboCount across consecutive popping shots, or
    /// -1 after a miss. The combo score shows from the second popping shot in a run, where popCombo
    /// is 1.
    /// </summary>
    public void SetPopCombo()
    {
        if (scoreInfo.popScore > 0)
        {
            if (scoreInfo.popCombo < boosterComboCount)
            {
                scoreInfo.popCombo++;
            }
        }
        else
        {
            scoreInfo.popCombo = -1;
        }

        if (scoreInfo.popScore > 0 && scoreInfo.popCombo > 0)
        {
            StartCoroutine(CoPopComboAnimation(0f));
        }
    }

    /// <summary>
    /// The drop combo rises to at most 2 while shots both pop and drop; a shot that pops nothing
    /// resets it to -1, and a pop with no drop leaves it unchanged. Its score shows whenever
    /// something dropped and the combo is at least 0.
    /// </summary>
    public void SetDropCombo()
    {
        if (scoreInfo.popScore > 0 && scoreInfo.dropScore > 0)
        {
            if (scoreInfo.dropCombo < 2)
            {
                scoreInfo.dropCombo++;
            }
        }
        else
        {
            if (scoreInfo.popScore <= 0)
            {
                scoreInfo.dropCombo = -1;
            }
        }

        if (scoreInfo.dropScore > 0 && scoreInfo.dropCombo >= 0)
        {
            StartCoroutine(CoDropComboAnimation(0f));
        }
    }

    /// <summary>
    /// Resolves the landed shot. With no moveShooter (a discarded shot) it only runs the turn-based
    /// transformations, returns to Stay and refills the queue. Otherwise it gathers the bubbles to
    /// pop, runs CoMatch on them in effect-time order, handles unlinked bubbles and the
    /// transforming types, and finishes with CheckBooster, which advances the queue.
    /// </summary>
    public void Match()
    {
        if(moveShooter == null)
        {
            int _moveCount = remainCount;
            if (_moveCount != remainCount)
            {
                StartCoroutine(CoAnimateRemainCount(remainCount - _moveCount));
            }

            SetRemainGhost();

            //벌을 변신시킨다.
            ChangeMorphBubble((_returnPopTime) =>
            {
            });

            //귀신을 변신시킨다.
            ChangeGhostBubble((_returnPopTime) =>
            {
            });

            //개구리를 변신시킨다.
            ChangeFrogBubble((_returnPopTime) =>
            {
            });

            shooterState = ShooterState.Stay;
            GenerateShooter(false, true);
            return;
        }

        // CoMatch has no yield inside its loop, so StartCoroutine runs the whole loop before
        // returning; any Plus or Minus change it makes is visible in the comparison with this
        // snapshot.
        int copyMoveCount = remainCount;

        // A normal match needs three connected bubbles of the shot's colour, the shot included.
        bool isNormalMatch = IsMatchable(moveShooter);
        List<BubbleHandler> effBubbles = new List<BubbleHandler>();
        List<BubbleHandler> bigMatchCount = new List<BubbleHandler>();
        List<List<BubbleHandler>> matchGenerations = new List<List<BubbleHandler>>();
        matchGenerations.Add(new List<BubbleHandler>());
        List<BubbleHandler> neighborBubbles;
        BubbleHandler neighborBubble;
        int popCount;

        // Colourless types such as bombs and lightning spread their effect even without a colour
        // match.
        if (isNormalMatch || IsMatchableWithoutColor(moveShooter.bubbleInfo.t))
        {
            matchGenerations = GetMatchArea(moveShooter, moveShooter.bubbleInfo.c, 0.0f, true, effBubbles);

            for (int i = 0, max = matchGenerations.Count; i < max; ++i)
            {
                for (int i2 = 0, max2 = matchGenerations[i].Count; i2 < max2; ++i2)
                {
                    if (!scoreInfo.matchBubbles.Contains(matchGenerations[i][i2]))
                    {
                        scoreInfo.matchBubbles.Add(matchGenerations[i][i2]);
                        scoreInfo.popScore += matchGenerations[i][i2].GetPopScore();
                        scoreInfo.popComboPositions.Add(matchGenerations[i][i2].transform.position);
                    }
                }
            }
        }

        // Each neighbour of the landing cell not shielded by an indestructible cover is checked:
        // leaves covers there are broken, colourless-matchable neighbours join the pop list with
        // the shot as their hitter, and water balloons get effectTime -0.1 so they sort first.
        neighborBubbles = grid.GetNeighborBubbles(moveShooter);
        for (int i = 0; i < neighborBubbles.Count; ++i)
        {
            neighborBubble = grid.GetCover(neighborBubbles[i].bubbleInfo.x, neighborBubbles[i].bubbleInfo.y);
            if (neighborBubble == null || IsDestroyType(neighborBubble.bubbleInfo.t))
            {
                if (neighborBubble != null && neighborBubble.bubbleInfo.t == (int)BubbleType.Leaves)
                {
                    grid.DestroyCover(neighborBubbles[i].bubbleInfo.x, neighborBubbles[i].bubbleInfo.y);
                    StartCoroutine(neighborBubble.CoAnimationLeaves(0, new Point(neighborBubbles[i].bubbleInfo.x, neighborBubbles[i].bubbleInfo.y), 1, true,
                        (handler, _score) =>
                        {
                            Debugger.Assert(handler != null, "CoAnimationLeaves handler == null");
                            if (handler != null)
                            {
                                BMPool.Abandon(handler.gameObject);
                            }
                        }));
                }

                if (IsMatchableWithoutColor(neighborBubbles[i].bubbleInfo.t))
                {
                    if (neighborBubbles[i].bubbleInfo.t == (int)BubbleType.WaterBalloon)
                    {
                        neighborBubbles[i].effectTime = -0.1f;
                    }

                    effBubbles.Add(neighborBubbles[i]);
                    neighborBubbles[i].hitBubble = moveShooter;

                    if (!scoreInfo.matchBubbles.Contains(neighborBubbles[i]))
                    {
                        scoreInfo.matchBubbles.Add(neighborBubbles[i]);
                    }
                }

                //가시가 돌면서 주위 공을 변신시킨다
                if (!isNormalMatch && IsAroundMatchBubble(neighborBubbles[i].bubbleInfo.t) && moveShooter != null && moveShooter.state == BubbleState.Stay)
                {
                    moveShooter.state = BubbleState.Spike;
                    StartCoroutine(CoWoodBubble());
                }
            }
        }

        // popCount counts the neighbour effects plus every generation of the match area.
        popCount = effBubbles.Count;
        for (int i = 0, max = matchGenerations.Count; i < max; ++i)
        {
            for (int i2 = 0, max2 = matchGenerations[i].Count; i2 < max2; ++i2)
            {
                effBubbles.Add(matchGenerations[i][i2]);
                matchGenerations[i][i2].hitBubble = moveShooter;
            }

            popCount += matchGenerations[i].Count;
        }

        if (popCount > 0)
        {
            // SortingByEffectTime empties the list it is given, so only its returned list is used.
            effBubbles = SortingByEffectTime(effBubbles);
            // bigMatchCount collects every bubble CoMatch processes; its count becomes
            // matchPump.matchCount, which Drop adds to the drop count for the praise banner.
            StartCoroutine(CoMatch(effBubbles, 0, 0.0f, bigMatchCount));
        }

        if (copyMoveCount != remainCount)
        {
            StartCoroutine(CoAnimateRemainCount(remainCount - copyMoveCount));
        }

        SetRemainGhost();
        // Unlinked bubbles are found after CoMatch has removed the popped ones from the grid.
        SetUnlinkBubbles();
        matchPump.matchCount = bigMatchCount.Count;

        //벌을 변신시킨다.
        ChangeMorphBubble((_returnPopTime) =>
        {
        });

        //귀신을 변신시킨다.
        ChangeGhostBubble((_returnPopTime) =>
        {
        });

        //개구리를 변신시킨다.
        ChangeFrogBubble((_returnPopTime) =>
        {
        });

        ChangePlusMinusBubble((_returnPopTime) =>
            {
            });

        ChangeSpikeBubble((_returnPopTime) =>
            {
            });

        CheckBooster();
    }

    private IEnumerator CoInactiveGoodjob()
    {
        yield return new WaitForSeconds(3f);

        goodjob1.SetActive(false);
        goodjob2.SetActive(false);
    }

    /// <summary>
    /// Adds this shot's unlinked bubbles to matchPump's drop table and hands both back. A bubble
    /// under a wing cover goes on the fly lists instead of dropping. A bubble under any other cover
    /// drops with the cover attached, and a creator on the cell is attached to the bubble's entry,
    /// or dropped on its own when the bubble has none. All three layers are removed from the grid
    /// at once, so later link checks see the cells as empty.
    /// </summary>
    private void SetUnlinkBubbles()
    {
        List<BubbleHandler> unlinkBubbles = GetUnlinkBubbles();
        Dictionary<BubbleHandler, List<BubbleHandler>> dropBubbles = matchPump.GetUnlinkBubbles();
        List<BubbleHandler> wingBubbles = new List<BubbleHandler>();
        List<BubbleHandler> wingCovers = new List<BubbleHandler>();


        for (int i = 0; i < unlinkBubbles.Count; i++)
        {
            var cover = grid.GetCover(unlinkBubbles[i].bubbleInfo.x, unlinkBubbles[i].bubbleInfo.y);
			var creator = grid.GetCreator(unlinkBubbles[i].bubbleInfo.x, unlinkBubbles[i].bubbleInfo.y);

            if (cover != null)
            {
                if (cover.bubbleInfo.t == (int)BubbleType.Wing)
                {
                    wingBubbles.Add(unlinkBubbles[i]);
                    wingCovers.Add(cover);
                }
                else
                {
                    dropBubbles.Add(unlinkBubbles[i], new List<BubbleHandler>());
                    dropBubbles[unlinkBubbles[i]].Add(cover);
                }
            }
            else
            {
                dropBubbles.Add(unlinkBubbles[i], new List<BubbleHandler>());
            }

			if (creator != null)
			{
				// A winged bubble flies back without a drop entry, so its creator falls on its own.
				if (dropBubbles.ContainsKey(unlinkBubbles[i]))
				{
					dropBubbles[unlinkBubbles[i]].Add(creator);
				}
				else
				{
					dropBubbles.Add(creator, new List<BubbleHandler>());
				}
			}

            grid.Destroy(unlinkBubbles[i].bubbleInfo.x, unlinkBubbles[i].bubbleInfo.y);
            grid.DestroyCover(unlinkBubbles[i].bubbleInfo.x, unlinkBubbles[i].bubbleInfo.y);
			grid.DestroyCreator(unlinkBubbles[i].bubbleInfo.x, unlinkBubbles[i].bubbleInfo.y);
        }

        matchPump.SetUnlinkBubbles(dropBubbles, wingBubbles, wingCovers);
    }

    /// <summary>
    /// Shows a plus or minus marker above the ready slot after a move-count change from Plus or
    /// Minus bubbles, notifies listeners, and rechecks queue colours. The count is floored at zero
    /// before anything is shown.
    /// </summary>
    private IEnumerator CoAnimateRemainCount(int changeCount)
    {
        if (remainCount < 0)
        {
            remainCount = 0;
        }

        //마지막 매치된게 var blast로 사라지자 마자 wing이 일어나서 animation이 안나오는걸 방지하기 위해서 0.3초 딜레이를 준다.
        yield return new WaitForSeconds(0.3f);
        RemainPlusMinusHandler handler = BMPool.GetItem<RemainPlusMinusHandler>("RemainPlusMinus");
        handler.transform.SetParent(currentPosition.transform);
        handler.transform.localPosition = Vector3.zero + Vector3.back * 50f + Vector3.up * 1;

        handler.SetData(changeCount);

        if (onRemainCount != null)
        {
            onRemainCount(remainCount);
        }
        if (onMoveLeft != null)
        {
            onMoveLeft(remainCount);
        }

        CheckRemainShooter();
    }

    /// <summary>
    /// Selection sort by effectTime, smallest first, that empties the input list; with equal times
    /// the earlier entry wins. For example, times [0.2, 0, 0.1] come out as [0, 0.1, 0.2].
    /// </summary>
    private List<BubbleHandler> SortingByEffectTime(List<BubbleHandler> _nextMatchBubbles)
    {
        List<BubbleHandler> bubbles = new List<BubbleHandler>();

        while (_nextMatchBubbles.Count > 0)
        {
            BubbleHandler handler = _nextMatchBubbles[0];
            for (int i = 1, max = _nextMatchBubbles.Count; i < max; ++i)
            {
                if (handler.effectTime > _nextMatchBubbles[i].effectTime)
                {
                    handler = _nextMatchBubbles[i];
                }
            }

            bubbles.Add(handler);
            _nextMatchBubbles.Remove(handler);
        }

        return bubbles;
    }

    /// <summary>
    /// Handles the cover on a matched cell and returns whether the bubble under it goes on to be
    /// popped. Honey is destroyed and shields the bubble, which returns to Stay. A destroyable
    /// cover is removed when the hitter is special or IsDeleteCover allows it, and the bubble
    /// proceeds either way. Any other cover shields the bubble. A cell with no cover proceeds.
    /// </summary>
    private bool MatchCover(BubbleHandler bubble, int x, int y)
	{
        var cover = grid.GetCover(x, y);
        if (cover != null)
        {
            if (cover.bubbleInfo.t == (int)BubbleType.Honey)
            {
                grid.DestroyCover(x, y);
                bubble.state = BubbleState.Stay;
                if (scoreInfo.matchBubbles.Contains(bubble))
                {
                    scoreInfo.matchBubbles.Remove(bubble);
                }

                StartCoroutine(cover.CoAnimationHoney(bubble.effectTime, new Point(x, y), 1, true, (handler, _score) => 
                {
                    scoreInfo.score += _score;

                    scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                    scoreProgress.SetProgress(scoreInfo);

                    Debugger.Assert(handler != null, "HoneyBubble handler == null");
                    if (handler != null)
                    {
                        BMPool.Abandon(handler.gameObject);
                    }
                }));

                return false;
            }
            
            if (IsDestroyType(cover.bubbleInfo.t))
            {
                // Special hitters always break destroyable covers; otherwise IsDeleteCover
                // decides.
                if (IsSpecialBubble(bubble.hitBubble.bubbleInfo.t) || IsDeleteCover(cover, bubble))
                {
                    grid.DestroyCover(x, y);

                    StartCoroutine(cover.CoAnimationCoverMatch(bubble.effectTime, new Point(x, y), true, (handler, _score) =>
                    {
                        if (scoreInfo.matchBubbles.Contains(handler))
                        {
                            scoreInfo.matchBubbles.Remove(handler);
                        }

                        scoreInfo.score += _score;

                        scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                        scoreProgress.SetProgress(scoreInfo);

                        if (handler != null)
                        {
                            BMPool.Abandon(handler.gameObject);
                        }
                    }));
                }

                return true;
            }
            else
            {
                // A shielded bubble is taken out of the pending list because it gets no animation
                // that would remove it.
                if (scoreInfo.matchBubbles.Contains(bubble))
                {
                    scoreInfo.matchBubbles.Remove(bubble);
                }

                return false;
            }
        }

        return true;
	}

	/// <summary>
	/// A creator on a matched cell is always destroyed and animated, whatever happened to the
	/// cover.
	/// </summary>
	private void MatchCreator(BubbleHandler bubble, int x, int y)
	{
		// 벌레주머니 매치
		var creator = grid.GetCreator(x, y);
		if (creator != null)
		{
			grid.DestroyCreator(x, y);

            BMSoundHelper.Play("bubble_insect");

			StartCoroutine(creator.CoAnimationEtc(bubble.effectTime, true, (handler, _score) =>
			{
                if (scoreInfo.matchBubbles.Contains(handler))
                {
                    scoreInfo.matchBubbles.Remove(handler);
                }

                scoreInfo.score += _score;

                scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                scoreProgress.SetProgress(scoreInfo);

                if (handler != null)
                {
                    BMPool.Abandon(handler.gameObject);
                }
			
		    }));
		}
	}

    /// <summary>
    /// Processes matched bubbles as a work queue, earliest effect time first, with matchBubbles
    /// recording what has been handled. A special bubble adds its own area to the queue, with
    /// itself as hitter, and the queue is re-sorted, which makes chain reactions. Other types
    /// change moves, take a hit, transform or pop by type. Each pop's callback adds its score and
    /// usually pools the object.
    /// </summary>
    private IEnumerator CoMatch(List<BubbleHandler> nextMatchBubbles, int soundIndex, float offsetTime, List<BubbleHandler> matchBubbles)
    {
        bool isCopyAnimation = true;
        soundIndex++;
        while (nextMatchBubbles.Count > 0)
        {
            BubbleHandler bubble = nextMatchBubbles[0];
            nextMatchBubbles.Remove(bubble);

            // A bubble reached by more than one effect is handled once.
            if (matchBubbles.Contains(bubble))
            {
                continue;
            }
            matchBubbles.Add(bubble);

            int bx = bubble.bubbleInfo.x;
            int by = bubble.bubbleInfo.y;
            bool matchedCover = MatchCover(bubble, bx, by);
            MatchCreator(bubble, bx, by);

            if (matchedCover)
            {
                // A proceeding bubble also breaks leaves on neighbouring cells, 0.1 s ahead of its
                // own effect.
                List<BubbleHandler> neighborBubbles = grid.GetNeighborBubbles(bubble);
                for (int i = 0; i < neighborBubbles.Count; ++i)
                {
                    BubbleHandler neighborCover = grid.GetCover(neighborBubbles[i].bubbleInfo.x, neighborBubbles[i].bubbleInfo.y);
                    if (neighborCover != null && neighborCover.bubbleInfo.t == (int)BubbleType.Leaves)
                    {
                        grid.DestroyCover(neighborBubbles[i].bubbleInfo.x, neighborBubbles[i].bubbleInfo.y);
                        StartCoroutine(neighborCover.CoAnimationLeaves(bubble.effectTime - 0.1f, new Point(neighborBubbles[i].bubbleInfo.x, neighborBubbles[i].bubbleInfo.y), 1, true,
                            (handler, _score) =>
                            {
                                Debugger.Assert(handler != null, "CoAnimationLeaves handler == null");
                                if (handler != null)
                                {
                                    BMPool.Abandon(handler.gameObject);
                                }
                            }));
                    }
                }

                //특수 구슬이면.
                if (IsSpecialBubble(bubble.bubbleInfo.t))
                {
                    // A rocket is not kept in the grid, so only other specials are removed from it
                    // here.
                    if (bubble.bubbleInfo.t != (int)BubbleType.Rocket)
                    {
                        grid.Destroy(bx, by);
                    }

                    StartCoroutine(bubble.CoAnimationSpecialMatch(bubble.effectTime, new Point(bx, by), true, (handler, _score) =>
                    {
                        if (scoreInfo.matchBubbles.Contains(handler))
                        {
                            scoreInfo.matchBubbles.Remove(handler);
                        }

                        scoreInfo.score += _score;

                        scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                        scoreProgress.SetProgress(scoreInfo);

                        if (handler != null)
                        {
                            BMPool.Abandon(handler.gameObject);
                        }
                    }));

                    List<List<BubbleHandler>> specialGenerations;
                    if (bubble.bubbleInfo.t == (int)BubbleType.WaterBalloon)
                    {
                        // A water balloon's chained area starts 0.1 s after it.
                        specialGenerations = GetMatchArea(bubble, -1, bubble.effectTime + 0.1f, true, nextMatchBubbles);
                    }
                    else
                    {
                        specialGenerations = GetMatchArea(bubble, -1, bubble.effectTime, true, nextMatchBubbles);
                    }

                    for (int i = 0, max = specialGenerations.Count; i < max; ++i)
                    {
                        for (int i2 = 0, max2 = specialGenerations[i].Count; i2 < max2; ++i2)
                        {
                            if (bubble != specialGenerations[i][i2] && !nextMatchBubbles.Contains(specialGenerations[i][i2]) && !matchBubbles.Contains(specialGenerations[i][i2]))
                            {
                                nextMatchBubbles.Add(specialGenerations[i][i2]);
                                specialGenerations[i][i2].hitBubble = bubble;

                                if (!scoreInfo.matchBubbles.Contains(specialGenerations[i][i2]))
                                {
                                    scoreInfo.matchBubbles.Add(specialGenerations[i][i2]);
                                    scoreInfo.popScore += specialGenerations[i][i2].GetPopScore();
                                    scoreInfo.popComboPositions.Add(specialGenerations[i][i2].transform.position);
                                }
                            }
                        }
                    }

                    // Re-sorting puts the newly added chain bubbles in effect-time order with the
                    // rest.
                    nextMatchBubbles = SortingByEffectTime(nextMatchBubbles);
                }
                else
                {
                    // These types change the moves left: Minus takes 2 moves and Plus gives
                    // 2, MinusTurn takes 1 and PlusTurn gives 1.
                    if (bubble.bubbleInfo.t == (int)BubbleType.Minus)
                    {
                        remainCount -= 2;
                    }
                    else if (bubble.bubbleInfo.t == (int)BubbleType.Plus)
                    {
                        remainCount += 2;
                    }
                    else if (bubble.bubbleInfo.t == (int)BubbleType.MinusTurn)
                    {
                        remainCount--;
                    }
                    else if (bubble.bubbleInfo.t == (int)BubbleType.PlusTurn)
                    {
                        remainCount++;
                    }

                    // A type that cannot be destroyed is dropped from the tallies and from
                    // matchBubbles, so a later effect can process it again.
                    if (!IsDestroyType(bubble.bubbleInfo.t))
                    {
                        if (scoreInfo.matchBubbles.Contains(bubble))
                        {
                            scoreInfo.matchBubbles.Remove(bubble);
                        }
                        matchBubbles.Remove(bubble);
                    }
                    else
                    {
                        // Every bubble starts on the generic pop path; the branches below clear
                        // the flag when they animate or keep the bubble themselves.
                        isCopyAnimation = true;

                        if (bubble.bubbleInfo.t == (int)BubbleType.Rainbow)
                        {
                            BMSoundHelper.Play("27_item rainbow paint");

                        }
                        else if (bubble.bubbleInfo.t == (int)BubbleType.Magician)
                        {
                            // The magician repaints each neighbouring normal bubble in Stay with
                            // colours still on the board, then pops on the generic path.
                            List<Point> nearByPoints = Coordinate.GetNeighborPoints(new Point(bx, by));
                            List<int> remainColors = grid.GetRemainColor(10);

                            for (int i = 0; i < nearByPoints.Count; i++)
                            {
                                BubbleHandler nearByBubble = grid.Get(nearByPoints[i]);
                                if (nearByBubble == null || nearByBubble.bubbleInfo.t != (int)BubbleType.Normal || nearByBubble.state != BubbleState.Stay)
                                {
                                    continue;
                                }

                                StartCoroutine(nearByBubble.CoChangePaintBubble(bubble.effectTime, remainColors));
                            }
                        }
                        else if (bubble.bubbleInfo.t == (int)BubbleType.BeachBall)
                        {
                            isCopyAnimation = false;

                            StartCoroutine(bubble.CoAnimationBeachBall(bubble.effectTime, new Point(bx, by), 1, true, (handler, _score) =>
                            {
                                if (scoreInfo.matchBubbles.Contains(handler))
                                {
                                    scoreInfo.matchBubbles.Remove(handler);
                                }
                                scoreInfo.score += _score;

                                scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                                scoreProgress.SetProgress(scoreInfo);

                                Debugger.Assert(handler != null, "CoAnimationBeachBall handler == null");
                                if (handler != null)
                                {
                                    BMPool.Abandon(handler.gameObject);
                                }
                            }));
                            grid.Destroy(bx, by);

                        }
                        else if (bubble.bubbleInfo.t == (int)BubbleType.Pinata)
                        {
                            isCopyAnimation = false;

                            // The colour value counts the hits left: each hit above zero takes one
                            // and scores, and the hit at zero destroys the bubble. A value of 2
                            // therefore needs three hits. The stone branch below uses the same
                            // rule.
                            if (bubble.bubbleInfo.c > 0)
                            {
                                bubble.bubbleInfo.c--;

                                if (scoreInfo.matchBubbles.Contains(bubble))
                                {
                                    scoreInfo.matchBubbles.Remove(bubble);
                                }
                                scoreInfo.score += bubble.GetPopScore();

                                scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                                scoreProgress.SetProgress(scoreInfo);

                                BubbleScoreHandler bubbleScoreHandler = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", center.transform);
                                bubbleScoreHandler.transform.position = bubble.transform.position + Vector3.back * 55f;
                                bubbleScoreHandler.SetData(bubble.GetPopScore() + "");

                                bubble.SetData(bubble.bubbleInfo, BubbleState.Pinata);
                            }
                            else
                            {
                                StartCoroutine(bubble.CoAnimationPinata(bubble.effectTime, new Point(bx, by), 1, true, (handler, _score) =>
                                {
                                    if (scoreInfo.matchBubbles.Contains(handler))
                                    {
                                        scoreInfo.matchBubbles.Remove(handler);
                                    }
                                    scoreInfo.score += _score;

                                    scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                                    scoreProgress.SetProgress(scoreInfo);

                                    Debugger.Assert(handler != null, "CoStoneBubble handler == null");
                                    if (handler != null)
                                    {
                                        BMPool.Abandon(handler.gameObject);
                                    }
                                }));

                                grid.Destroy(bx, by);
                            }
                        }
                        else if (bubble.bubbleInfo.t == (int)BubbleType.Stone)
                        {
                            isCopyAnimation = false;

                            if (bubble.bubbleInfo.c > 0)
                            {
                                bubble.bubbleInfo.c--;
                                if (scoreInfo.matchBubbles.Contains(bubble))
                                {
                                    scoreInfo.matchBubbles.Remove(bubble);
                                }
                                scoreInfo.score += bubble.GetPopScore();

                                scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                                scoreProgress.SetProgress(scoreInfo);

                                BubbleScoreHandler bubbleScoreHandler = BMPool.GetItem<BubbleScoreHandler>("BubbleScore", center.transform);
                                bubbleScoreHandler.transform.position = bubble.transform.position + Vector3.back * 55f;
                                bubbleScoreHandler.SetData(bubble.GetPopScore() + "");

                                bubble.SetData(bubble.bubbleInfo, BubbleState.Wood);
                            }
                            else
                            {
                                StartCoroutine(bubble.CoAnimationWood(bubble.effectTime, new Point(bx, by), 1, true, (handler, _score) =>
                                {
                                    if (scoreInfo.matchBubbles.Contains(handler))
                                    {
                                        scoreInfo.matchBubbles.Remove(handler);
                                    }
                                    scoreInfo.score += _score;

                                    scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                                    scoreProgress.SetProgress(scoreInfo);

                                    Debugger.Assert(handler != null, "CoStoneBubble handler == null");
                                    if (handler != null)
                                    {
                                        BMPool.Abandon(handler.gameObject);
                                    }
                                }));

                                grid.Destroy(bx, by);
                            }
                        }
                        else if (bubble.bubbleInfo.t == (int)BubbleType.CloudBubble)
                        {
                            isCopyAnimation = false;

                            grid.Destroy(bx, by);

                            StartCoroutine(bubble.CoAnimationCloud(bubble.effectTime, new Point(bx, by), 1, true, (handler, _score) =>
                            {
                                if (scoreInfo.matchBubbles.Contains(handler))
                                {
                                    scoreInfo.matchBubbles.Remove(handler);
                                }
                                scoreInfo.score += _score;

                                scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                                scoreProgress.SetProgress(scoreInfo);

                                Debugger.Assert(handler != null, "CloudBubble handler == null");
                                if (handler != null)
                                {
                                    BMPool.Abandon(handler.gameObject);
                                }
                            }));
                        }
                        else if (bubble.bubbleInfo.t == (int)BubbleType.Copy)
                        {
                            // A copy bubble is taken out of the pending tallies and, if in Match
                            // or Stay, becomes a normal bubble of the colour the flood gave it
                            // instead of popping.
                            if (scoreInfo.matchBubbles.Contains(bubble))
                            {
                                scoreInfo.matchBubbles.Remove(bubble);
                            }
                            if (bubble.state == BubbleState.Match || bubble.state == BubbleState.Stay)
                            {
                                isCopyAnimation = false;

                                if (matchBubbles.Contains(bubble))
                                {
                                    matchBubbles.Remove(bubble);
                                }

                                SetCopyBubble(bubble);
                            }
                        }
                        else if (!IsSpecialBubble(bubble.hitBubble.bubbleInfo.t) && bubble.bubbleInfo.t == (int)BubbleType.Normal && bubble.bubbleInfo.c > 9)
                        {
                            if (!IsRainbowBubble(bubble.hitBubble.bubbleInfo.t) || bubble.state != BubbleState.Match)
                            {
                                bubble.state = BubbleState.Stay;
                                isCopyAnimation = false;

                                if (bubble.matchedColor == -1)
                                {
                                    bubble.matchedColor = bubble.hitBubble.bubbleInfo.c;
                                }
                                StartCoroutine(bubble.CoAnimationMatch((BubbleType)bubble.hitBubble.bubbleInfo.t, bubble.effectTime, soundIndex, true, bubble.matchedColor, (handler, _score) =>
                                {
                                    if (scoreInfo.matchBubbles.Contains(handler))
                                    {
                                        scoreInfo.matchBubbles.Remove(handler);
                                    }
                                    scoreInfo.score += _score;

                                    scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                                    scoreProgress.SetProgress(scoreInfo);
                                }));
                            }
                        }
                        else if (bubble.bubbleInfo.t == (int)BubbleType.Waterballoon)
                        {
                            // This variant repaints normal bubbles in Stay within two rings,
                            // passing all of them the same random index into the remaining
                            // colours.
                            List<Point> nearByPoints = Coordinate.GetNeighbor2Points(new Point(bx, by), 2);
                            List<int> remainColors = grid.GetRemainColor(10);
                            int randomIndex = Random.Range(0, remainColors.Count);
                            for (int i = 0; i < nearByPoints.Count; i++)
                            {
                                BubbleHandler nearByBubble = grid.Get(nearByPoints[i]);
                                if (nearByBubble == null || nearByBubble.bubbleInfo.t != (int)BubbleType.Normal || nearByBubble.state != BubbleState.Stay)
                                {
                                    continue;
                                }

                                StartCoroutine(nearByBubble.CoChangeWaterballoonBubble(bubble.effectTime, randomIndex));
                            }
                        }
                        if (isCopyAnimation)
                        {
                            grid.Destroy(bx, by);

                            // Rubber ducks also count toward the mission when they pop.
                            if (bubble.bubbleInfo.t == (int)BubbleType.RubberDuck)
                            {
                                missionCtrl.SetMission(bubble);
                            }

                            // The generic pop animates with the hitter's type and colour, and the
                            // callback adds the score and pools the bubble.
                            StartCoroutine(bubble.CoAnimationMatch((BubbleType)bubble.hitBubble.bubbleInfo.t, bubble.effectTime, soundIndex, true, bubble.hitBubble.bubbleInfo.c, (handler, _score) =>
                            {
                                if (scoreInfo.matchBubbles.Contains(handler))
                                {
                                    scoreInfo.matchBubbles.Remove(handler);
                                }
                                scoreInfo.score += _score;

                                scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                                scoreProgress.SetProgress(scoreInfo);

                                Debugger.Assert(handler != null, "CoMatch handler == null");
                                if (handler != null)
                                {
                                    BMPool.Abandon(handler.gameObject);
                                }
                            }));
                        }
                    }
                }
            }
        }

        // The single yield comes after the loop, so callers see all grid and move changes as soon
        // as StartCoroutine returns.
        yield return null;
    }

    /// <summary>
    /// Flies a copy of a dropped bubble to the bomb gauge over 0.3 s, shrinking it, then updates
    /// the gauge. Once dropCount reaches boosterDropCount and no bomb is held, the bomb becomes
    /// available: the flag is set, the booster callback fires during play, the arrow is shown and
    /// onItemReset is raised.
    /// </summary>
    private IEnumerator CoChargeBooster(BubbleHandler handler)
    {
        BubbleHandler createBubble = BMPool.GetItem<BubbleHandler>("Bubble", transform);
        createBubble.SetData(handler.bubbleInfo, BubbleState.Stay);
        createBubble.transform.position = handler.transform.position + new Vector3(0f, 0f, -55f);
        createBubble.StartShooterComboTail();

        createBubble.state = BubbleState.Drop;
        Vector3 pos = bombComboProgress.transform.position + new Vector3(0f, 0f, -20f);
        HOTween.To(createBubble.transform, 0.3f, "position", pos);
        HOTween.To(createBubble.transform, 0.3f, "localScale", new Vector3(0.5f, 0.5f, 0.5f));
        yield return new WaitForSeconds(0.3f);

        bombComboProgress.SetGauge(boosterDropCount, scoreInfo.dropCount);
        if (!hasBombBubble && scoreInfo.dropCount >= boosterDropCount)
        {
            hasBombBubble = true;
            if (State == GAMESTATE.PLAY)
            {
                if (onBoosterBomb != null)
                {
                    onBoosterBomb();
                }
            }
            bombComboProgress.SetArrow(DataContainer<Data.Root>.Data.userdata.record.isFirstBombBooster);
            if (onItemReset != null)
            {
                onItemReset();
            }
        }

        createBubble.StopTail();
        if (createBubble != null)
        {
            BMPool.Abandon(createBubble.gameObject);
        }
    }

    /// <summary>
    /// A normal bubble with a value above 9 holds two colours, one per digit, and matches either:
    /// 24 matches 2 or 4. Other types must equal the colour exactly.
    /// </summary>
    public bool IsMatchTarget(BubbleHandler targetBubble, int matchColor)
    {
        Bubble info = targetBubble.bubbleInfo;
        bool isMatch = false;

        if (info.t == (int)BubbleType.Normal)
        {
            if (info.c > 9)
            {
                if (info.c / 10 == matchColor || info.c % 10 == matchColor)
                {
                    isMatch = true;
                }
            }
            else if (info.c == matchColor)
            {
                isMatch = true;
            }

        }
        else if (info.c == matchColor)
        {
            isMatch = true;
        }

        return isMatch;
    }

    /// <summary>
    /// Grows a set outward from the shot across neighbours that are colour types, destroyable, not
    /// under an indestructible cover and of the shot's colour, and returns true as soon as the set
    /// holds three, the shot included. For example, a red shot touching a red that touches another
    /// red returns true.
    /// </summary>
    public bool IsMatchable(BubbleHandler bubble)
    {
        List<BubbleHandler> matchBubbles = new List<BubbleHandler>();
        List<Point> points;
        BubbleHandler neighborBubble;
        BubbleHandler cover;

        matchBubbles.Add(bubble);
        for (int i = 0; i < matchBubbles.Count; ++i)
        {
            points = Coordinate.GetNeighborPoints(new Point(matchBubbles[i].bubbleInfo.x, matchBubbles[i].bubbleInfo.y));
            for (int j = 0; j < points.Count; ++j)
            {
                neighborBubble = grid.Get(points[j]);
                if (neighborBubble != null && !matchBubbles.Contains(neighborBubble))
                {
                    cover = grid.GetCover(points[j]);
                    if (cover == null || IsDestroyType(cover.bubbleInfo.t))
                    {
                        if (IsColorType(neighborBubble.bubbleInfo.t) && IsDestroyType(neighborBubble.bubbleInfo.t) && IsMatchTarget(neighborBubble, bubble.bubbleInfo.c))
                        {
                            matchBubbles.Add(neighborBubble);

                            if (matchBubbles.Count >= 3)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
        }

        return false;
    }

    /// <summary>
    /// Breadth-first flood by rings from the start bubble. The first pass adds the direct matches
    /// to generation 0 with the start, effect time 0; each later ring gets its own list and 0.1 s
    /// more. With isContainCopyBubble, copy bubbles met on the way take the start's colour and join
    /// the ring but are not expanded further. For example, shot A with neighbours B and C and D
    /// beyond gives [[A,B,C],[D]] with times 0, 0, 0 and 0.1.
    /// </summary>
    public List<List<BubbleHandler>> GetStepMatchBubble(BubbleHandler bubble, int matchColor, bool isContainCopyBubble)
    {
        List<BubbleHandler> secondMatchBubbles = new List<BubbleHandler>();
        List<BubbleHandler> tempMatchBubbles = new List<BubbleHandler>();
        List<BubbleHandler> nextStepBubbles = new List<BubbleHandler>();
        List<List<BubbleHandler>> generation = new List<List<BubbleHandler>>();
        List<BubbleHandler> neighborBubbles;
        BubbleHandler ncover;

        int count = 0;
        secondMatchBubbles.Add(bubble);
        tempMatchBubbles.Add(bubble);
        generation.Add(new List<BubbleHandler>());
        generation[count].Add(bubble);
        bubble.effectTime = 0;

        //컬러 구슬만 매치 할 수 있다.
        if (!IsColorType(bubble.bubbleInfo.t))
        {
            return generation;
        }

        while (tempMatchBubbles.Count > 0)
        {
            nextStepBubbles.Clear();
            for (int i = 0; i < tempMatchBubbles.Count; ++i)
            {
                neighborBubbles = grid.GetNeighborBubbles(tempMatchBubbles[i]);
                for (int j = 0; j < neighborBubbles.Count; ++j)
                {
                    if (!secondMatchBubbles.Contains(neighborBubbles[j]))
                    {
                        ncover = grid.GetCover(neighborBubbles[j].bubbleInfo.x, neighborBubbles[j].bubbleInfo.y);
                        if (ncover == null || IsDestroyType(ncover.bubbleInfo.t))
                        {
                            if (IsColorType(neighborBubbles[j].bubbleInfo.t) && IsDestroyType(neighborBubbles[j].bubbleInfo.t) && IsMatchTarget(neighborBubbles[j], matchColor))
                            {
                                if (generation.Count <= count)
                                {
                                    generation.Add(new List<BubbleHandler>());
                                }

                                nextStepBubbles.Add(neighborBubbles[j]);
                                secondMatchBubbles.Add(neighborBubbles[j]);
                                generation[count].Add(neighborBubbles[j]);
                                neighborBubbles[j].effectTime = count * 0.1f;
                            }
                            else if (isContainCopyBubble)
                            {
                                if (neighborBubbles[j].bubbleInfo.t == (int)BubbleType.Copy)
                                {
                                    if (generation.Count <= count)
                                    {
                                        generation.Add(new List<BubbleHandler>());
                                    }

                                    //복사 구슬을 bubble로 만든다.
                                    neighborBubbles[j].bubbleInfo.c = bubble.bubbleInfo.c;

                                    secondMatchBubbles.Add(neighborBubbles[j]);
                                    generation[count].Add(neighborBubbles[j]);
                                    neighborBubbles[j].effectTime = count * 0.1f;
                                }
                            }
                        }
                    }
                }
            }

            // The next ring starts from this ring's new matches; the loop ends when a ring finds
            // none.
            tempMatchBubbles.Clear();
            for (int i = 0; i < nextStepBubbles.Count; ++i)
            {
                tempMatchBubbles.Add(nextStepBubbles[i]);
            }

            count++;
        }

        return generation;
    }

    /// <summary>
    /// Flat flood by colour from the bubble, with no cover or destroyable checks.
    /// </summary>
    public List<BubbleHandler> GetMatchBubble(BubbleHandler bubble, int matchColor)
    {
        List<BubbleHandler> matchBubbles = new List<BubbleHandler>();
        List<Point> points;
        BubbleHandler neighborBubble;
        matchBubbles.Add(bubble);
        for (int i = 0; i < matchBubbles.Count; ++i)
        {
            points = Coordinate.GetNeighborPoints(new Point(matchBubbles[i].bubbleInfo.x, matchBubbles[i].bubbleInfo.y));
            for (int j = 0; j < points.Count; ++j)
            {
                neighborBubble = grid.Get(points[j]);
                if (neighborBubble != null && !matchBubbles.Contains(neighborBubble) && IsColorType(neighborBubble.bubbleInfo.t) && IsMatchTarget(neighborBubble, matchColor))
                {
                    matchBubbles.Add(neighborBubble);
                }
            }
        }
        return matchBubbles;
    }

    /// <summary>
    /// Returns the bubbles a shot or chained bubble affects, grouped by generation, and sets their
    /// states and effect times. Bomb takes two rings plus its own cell; rocket the bubbles along
    /// the aim line; lightning the whole row; rainbow floods each touching colour bubble by its own
    /// colours; water balloon takes one ring; other types use the colour flood.
    /// </summary>
    private List<List<BubbleHandler>> GetMatchArea(BubbleHandler bubble, int matchColor, float offsetTime, bool isContainCopyBubble, List<BubbleHandler> nextMatchBubbles)
    {
        List<BubbleHandler> bombs = new List<BubbleHandler>();
        List<List<BubbleHandler>> matchGenerations = new List<List<BubbleHandler>>();
        List<Point> matchPoints = new List<Point>();
        switch (bubble.bubbleInfo.t)
        {
            case (int)BubbleType.Bomb:
                matchGenerations.Add(new List<BubbleHandler>());
                bubble.state = BubbleState.Bomb;
                bubble.effectTime = offsetTime;
                bombs.Add(bubble);
                matchGenerations[0].Add(bubble);

                List<Point> neighborPoints = Coordinate.GetNeighbor2Points(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y), 2);
                neighborPoints.Add(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y));
                for (int i = 0; i < neighborPoints.Count; ++i)
                {
                    BubbleHandler neighborBubble = grid.Get(neighborPoints[i]);
                    if (neighborBubble != null)
                    {
                        bombs.Add(neighborBubble);
                        matchGenerations[0].Add(neighborBubble);

                        neighborBubble.state = BubbleState.BombMatch;
                        neighborBubble.effectTime = offsetTime;
                    }
                }
                break;
            case (int)BubbleType.Rocket:
                matchGenerations.Add(new List<BubbleHandler>());
                bubble.state = BubbleState.Rocket;
                bubble.effectTime = offsetTime;
                bombs.Add(bubble);
                matchGenerations[0].Add(bubble);

                List<Point> rocketArea = GetRocketArea();
                for (int i = 0, max = rocketArea.Count; i < max; ++i)
                {
                    BubbleHandler rocketTarget = grid.Get(rocketArea[i]);
                    if (rocketTarget != null)
                    {
                        bombs.Add(rocketTarget);
                        matchGenerations[0].Add(rocketTarget);

                        rocketTarget.state = BubbleState.RocketMatch;
                        rocketTarget.effectTime = offsetTime;
                    }
                }
                break;
            case (int)BubbleType.Lightning:
                matchGenerations.Add(new List<BubbleHandler>());
                bubble.state = BubbleState.Lightning;
                bubble.effectTime = offsetTime;
                bombs.Add(bubble);
                matchGenerations[0].Add(bubble);

                for (int i = 0; i < Coordinate.gridWidth; i++)
                {
                    matchPoints.Add(new Point(i, bubble.bubbleInfo.y));
                }

                for (int i = 0; i < matchPoints.Count; ++i)
                {
                    BubbleHandler vbubble = grid.Get(matchPoints[i]);
                    if (vbubble != null)
                    {
                        matchGenerations[0].Add(vbubble);
                        bombs.Add(vbubble);
                        vbubble.state = BubbleState.LightningMatch;
                        vbubble.effectTime = offsetTime;
                    }
                }
                break;
            case (int)BubbleType.Rainbow:
                List<Point> neighborPointslist = Coordinate.GetNeighborPoints(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y));
                matchGenerations.Add(new List<BubbleHandler>());
                bubble.state = BubbleState.Rainbow;
                bubble.effectTime = offsetTime;
                bombs.Add(bubble);
                matchGenerations[0].Add(bubble);

                for (int i = 0; i < neighborPointslist.Count; ++i)
                {
                    var neighborBubble = grid.Get(neighborPointslist[i]);
                    if (neighborBubble == null)
                    {
                        continue;
                    }

                    if (neighborBubble.bubbleInfo.t == (int)BubbleType.Copy)
                    {
                        matchGenerations[0].Add(neighborBubble);
                        neighborBubble.state = BubbleState.RainbowMatch;
                    }
                    else if (IsColorType(neighborBubble.bubbleInfo.t))
                    {
                        // Each colour neighbour adds its own generations, so several neighbours of
                        // one colour can add overlapping lists; CoMatch skips repeats.
                        matchGenerations.AddRange(GetColorTypeStepMatchBubbles(true, neighborBubble, offsetTime));
                    }
                }
                break;
            case (int)BubbleType.WaterBalloon:
                matchGenerations.Add(new List<BubbleHandler>());
                bubble.state = BubbleState.WaterBomb;
                bubble.effectTime = offsetTime;
                bombs.Add(bubble);
                matchGenerations[0].Add(bubble);

                List<Point> thirdNeighborOne = Coordinate.GetNeighbor2Points(new Point(bubble.bubbleInfo.x, bubble.bubbleInfo.y), 1);
                for (int i = 0; i < thirdNeighborOne.Count; ++i)
                {
                    BubbleHandler neighborBubble = grid.Get(thirdNeighborOne[i]);
                    if (neighborBubble != null)
                    {
                        bombs.Add(neighborBubble);
                        matchGenerations[0].Add(neighborBubble);

                        neighborBubble.state = BubbleState.WaterBombMatch;
                        // Bubbles already queued keep their earlier effect time.
                        if (!nextMatchBubbles.Contains(neighborBubble))
                        {
                            neighborBubble.effectTime = offsetTime;
                        }
                    }
                }
                break;
            default:
                matchGenerations = GetStepMatchBubble(bubble, matchColor, isContainCopyBubble);
                break;
        }
        return matchGenerations;
    }

    /// <summary>
    /// Floods from targetBubble once per colour it holds, two for a two-colour bubble, and merges
    /// the results by ring. A bubble first seen gets offsetTime plus 0.1 s per ring and, when
    /// isMatch, state Stay with that colour as matchedColor. A two-colour bubble reached again
    /// through its other colour switches to Match, which CoMatch treats as fully popped; reached
    /// through one colour it stays in Stay and keeps its place. ShowGuideArea calls this with
    /// isMatch false to read positions only.
    /// </summary>
    private List<List<BubbleHandler>> GetColorTypeStepMatchBubbles(bool isMatch, BubbleHandler targetBubble, float offsetTime)
    {
        List<BubbleHandler> bubbles = new List<BubbleHandler>();//모든 Bubble
        List<List<BubbleHandler>> result = new List<List<BubbleHandler>>();//우리가 찾아야 할 Bubble
        List<int> colors = new List<int>();

        if (targetBubble.bubbleInfo.t == (int)BubbleType.Normal && targetBubble.bubbleInfo.c > 9)
        {
            colors.Add(targetBubble.bubbleInfo.c / 10);
            colors.Add(targetBubble.bubbleInfo.c % 10);
        }
        else
        {
            colors.Add(targetBubble.bubbleInfo.c);
        }

        for (int i = 0, max = colors.Count; i < max; ++i)
        {
            List<BubbleHandler> childBubbles = new List<BubbleHandler>();
            List<List<BubbleHandler>> generation = GetStepMatchBubble(targetBubble, colors[i], isMatch);
            for (int j = 0; j < generation.Count; ++j)
            {
                if (result.Count >= j)
                {
                    result.Add(new List<BubbleHandler>());
                }
                for (int k = 0; k < generation[j].Count; ++k)
                {
                    if (!childBubbles.Contains(generation[j][k]))
                    {
                        childBubbles.Add(generation[j][k]);

                        if (!bubbles.Contains(generation[j][k]))
                        {
                            bubbles.Add(generation[j][k]);
                            result[j].Add(generation[j][k]);
                            generation[j][k].effectTime = offsetTime + (j * 0.1f);
                            if (isMatch)
                            {
                                if (generation[j][k].bubbleInfo.c > 9)
                                {
                                    if (generation[j][k].bubbleInfo.c / 10 == colors[i] || generation[j][k].bubbleInfo.c % 10 == colors[i])
                                    {
                                        generation[j][k].state = BubbleState.Stay;
                                        generation[j][k].matchedColor = colors[i];
                                    }
                                }
                                else
                                {
                                    generation[j][k].state = BubbleState.Stay;
                                    generation[j][k].matchedColor = colors[i];
                                }
                            }
                        }
                        else if (isMatch)
                        {
                            if (generation[j][k].bubbleInfo.c > 9)
                            {
                                if (generation[j][k].bubbleInfo.c / 10 == colors[i] || generation[j][k].bubbleInfo.c % 10 == colors[i])
                                {
                                    generation[j][k].state = BubbleState.Match;
                                    generation[j][k].matchedColor = colors[i];
                                }
                            }
                        }
                    }
                }
            }
        }

        return result;
    }
    
    private void SetRemainGhost()
    {
        grid.SetRemainGhost();
    }

    /// <summary>
    /// Nudges bubbles within three rings of the landing cell away from the impact point, closer
    /// ones harder, with covers moving with their bubbles. With distance equal to sizeX the offset
    /// is 1/0.8 = 1.25 direction units, times 0.1 in Bounce gives 0.125. The shot itself is pulled
    /// the other way. Spinner levels skip this, as the existing note says.
    /// </summary>
    private void BounceBubbles()
    {
        if (isSpinner)
        {
            return; //spinner 컬러링 모드에서는 밀려나지 않도록 한다.
        }

        List<Point> nearByPoints = Coordinate.GetNeighbor2Points(parkingStateInfo.destPoint, 3);
        for (int i = 0; i < nearByPoints.Count; i++)
        {
            BubbleHandler nearByBubble = grid.Get(nearByPoints[i]);
            var nearByBubbleCover = grid.GetCover(nearByPoints[i]);
            if (nearByBubble != null)
            {
                Vector3 dir = Vector3.Normalize(nearByBubble.transform.position - parkingStateInfo.destPosition);
                float length = Mathf.Abs(Vector3.Distance(nearByBubble.transform.position, parkingStateInfo.destPosition));

                dir = dir * (Coordinate.sizeX / length) / 0.8f;
                if (nearByBubble == moveShooter)
                {
                    dir = -dir;
                }

                if (length > 0f)
                {
                    Bounce(nearByBubble.gameObject, dir, 0.1f, length);
                    if (nearByBubbleCover != null)
                    {
                        Bounce(nearByBubbleCover.gameObject, dir, 0.1f, length);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Completes any tween still running on the object first, so the stored rest position is not a
    /// point mid-bounce. It moves out by offset times offsetFloat over 0.1 s with ease-out and back
    /// over 0.3 s; distance is not used.
    /// </summary>
    public void Bounce(GameObject go, Vector3 offset, float offsetFloat, float distance)
    {
        if (go == null)
        {
            return;
        }

        HOTween.Complete(go.transform);

        Vector3 orgPosition = go.transform.localPosition;

        Sequence bounceSq = new Sequence(new SequenceParms().Id(go.GetInstanceID().ToString()));
        bounceSq.Append(HOTween.To(go.transform, 0.1f, new TweenParms().Prop("localPosition", new Vector3(orgPosition.x + offset.x * offsetFloat, orgPosition.y + offset.y * offsetFloat, orgPosition.z)).Ease(EaseType.EaseOutQuad)));
        bounceSq.Append(HOTween.To(go.transform, 0.3f, "localPosition", orgPosition));
        bounceSq.Play();
    }

    /// <summary>
    /// Public entry that scrolls the board and reports through returnTime when done.
    /// </summary>
    public void BoardPosition(bool isStart, System.Action<float> returnTime)
    {
        StartCoroutine(CoBoardPosition(isStart, returnTime));
    }

    /// <summary>
    /// Scrolls the board to show its top rows, moving 15 units per second. A spinner board is
    /// centred on its spinner cell. Otherwise the board only scrolls once the highest row reaches
    /// 9: the target y is sizeY times (highY - 8.1) minus invisiableAreaY, so highY 12 with sizeY 1
    /// and no offset gives 3.9. At start the grid is dropped 15 rows and the shooter board rises 15
    /// rows over the same time, so both arrive together.
    /// </summary>
    private IEnumerator CoBoardPosition(bool isStart, System.Action<float> returnTime = null)
    {
        testTime = 0.0f;
        if (isStart)
        {
            shooterState = ShooterState.None;
        }

        isTryBoardPosition = false;

        int highY = grid.GetHighY();
        Vector3 gotoPostion = Vector3.zero;
        if (isSpinner)
        {
            gotoPostion = -Coordinate.PuzzleToWorld(Coordinate.spinnerPoint);
            grid.transform.localPosition = gotoPostion;
        }
        else if (highY >= 9)
        {
            gotoPostion = new Vector3(0, Coordinate.sizeY * (highY * 1f - 8.1f) - invisiableAreaY, 0);
        }

        grid.SetCopyShine(highY);

        if (isStart)
        {
            grid.transform.localPosition += Vector3.down * (Coordinate.sizeY * 15f);
        }

        float time = Vector3.Distance(grid.transform.localPosition, gotoPostion) / 15f;
        if (isStart)
        {
            Vector3 shooterBoardPostion = shooterBoard.transform.position + Vector3.up * (Coordinate.sizeY * 15f);
            HOTween.To(shooterBoard.transform, time, new TweenParms().Prop("position", shooterBoardPostion).OnComplete(() =>
            {
                // The spinner bubble is moved out of the rotating parent to a fixed spot two units
                // in front, so it stays still while the board turns.
                if (isSpinner)
                {
                    var spinner = grid.Get(Coordinate.spinnerPoint);
                    spinner.transform.parent = spinnerCenter.transform.parent;
                    spinner.transform.localPosition = spinnerCenter.transform.localPosition + Vector3.back * 2;
                }
            }));
        }
        HOTween.To(grid.transform, time, new TweenParms().Prop("localPosition", gotoPostion));

        // Waits longer than one second are cut short by half a second.
        if (time > 1.0f)
        {
            yield return new WaitForSeconds(time - 0.5f);
        }
        else
        {
            yield return new WaitForSeconds(time);
        }

        if (isStart)
        {
            if (onPuzzleReady != null)
            {
                onPuzzleReady();
            }
        }

        // Later calls no longer treat the board as starting.
        IsStart = false;

        if (returnTime != null)
        {
            returnTime(0);
        }

        // Finishes by restarting the shine and raising onItemReset, both also on mid-level
        // scrolls.
        changeShine.StartAnimation();
        if (onItemReset != null)
        {
            onItemReset();
        }
    }

    /// <summary>
    /// Pops the shot itself: removes it from the grid and plays its match animation, with a
    /// callback that only pools it and adds no score. Everything runs before the first and only
    /// yield break.
    /// </summary>
    private IEnumerator CoWoodBubble()
    {
        int x = moveShooter.bubbleInfo.x;
        int y = moveShooter.bubbleInfo.y;
        grid.Destroy(x, y);

        StartCoroutine(moveShooter.CoAnimationMatch((BubbleType)moveShooter.bubbleInfo.t, 0, 1, false, moveShooter.bubbleInfo.c, (handler, _score) =>
        {
            Debugger.Assert(handler != null, "CoWoodBubble handler == null");
            if (handler != null)
            {
                BMPool.Abandon(handler.gameObject);
            }
        }));

        yield break;
    }

    /// <summary>
    /// Marks neighbours of the landing cell that are CloudBubble with the Cloud state; the
    /// FindIndex check keeps each object once.
    /// </summary>
    public void SetCloudState()
    {
        List<BubbleHandler> cloudStateBubbles = new List<BubbleHandler>();
        List<Point> neighBorPoints = Coordinate.GetNeighborPoints(new Point(moveShooter.bubbleInfo.x, moveShooter.bubbleInfo.y));
        for (int i = 0; i < neighBorPoints.Count; i++)
        {
            BubbleHandler targetBubble = grid.Get(neighBorPoints[i]);
            if (targetBubble != null && cloudStateBubbles.FindIndex(item => item.gameObject == targetBubble.gameObject) < 0 && targetBubble.bubbleInfo.t == (int)BubbleType.CloudBubble)
            {
                cloudStateBubbles.Add(targetBubble);
            }
        }

        if (cloudStateBubbles.FindIndex(item => item.bubbleInfo.t == (int)BubbleType.CloudBubble) >= 0)
        {
            for (int i = 0; i < cloudStateBubbles.Count; i++)
            {
                cloudStateBubbles[i].state = BubbleState.Cloud;
            }
        }
    }

    /// <summary>
    /// Marks every cloud the grid reports as unlinked with the Cloud state.
    /// </summary>
    public void SetRemainCloudState()
    {
        List<BubbleHandler> remains = grid.GetUnLinkCloud();
        for (int i=0; i<remains.Count; i++)
        {
            remains[i].state = BubbleState.Cloud;
        }
        
    }

    /// <summary>
    /// Pops every bubble the grid returns as a cloud bubble. For a Rope entry, the cover is removed
    /// and the bubble under it pops too, counting toward the mission if it is a rubber duck.
    /// Reports 0.5 s when anything popped.
    /// </summary>
    public void CloudBubble(System.Action<float> returnTime)
    {
        List<BubbleHandler> cloudBubbles = grid.GetCloudBubbles();
        for (int i = 0; i < cloudBubbles.Count; i++)
        {
            cloudBubbles[i].effectTime = 0;
            int x = cloudBubbles[i].bubbleInfo.x;
            int y = cloudBubbles[i].bubbleInfo.y;

            if (cloudBubbles[i].bubbleInfo.t == (int)BubbleType.Rope)
            {
                grid.DestroyCover(x, y);
                var nextBubble = grid.Get(x, y);
                if (nextBubble != null)
                {
                    if (nextBubble.bubbleInfo.t == (int)BubbleType.RubberDuck)
                    {
                        missionCtrl.SetMission(nextBubble);
                    }

                    StartCoroutine(nextBubble.CoAnimationCloud(0, new Point(x, y), 1, true, (handler, _score) =>
                    {
                        if (scoreInfo.matchBubbles.Contains(handler))
                        {
                            scoreInfo.matchBubbles.Remove(handler);
                        }
                        scoreInfo.score += _score;

                        scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                        scoreProgress.SetProgress(scoreInfo);

                        Debugger.Assert(handler != null, "CoCloudBubble handler == null");
                        if (handler != null)
                        {
                            BMPool.Abandon(handler.gameObject);
                        }
                    }));
                }
            }

            grid.Destroy(x, y);
            StartCoroutine(cloudBubbles[i].CoAnimationCloud(0, new Point(x, y), 1, true, (handler, _score) =>
            {
                if (scoreInfo.matchBubbles.Contains(handler))
                {
                    scoreInfo.matchBubbles.Remove(handler);
                }
                scoreInfo.score += _score;

                scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                scoreProgress.SetProgress(scoreInfo);

                Debugger.Assert(handler != null, "CoCloudBubble handler == null");
                if (handler != null)
                {
                    BMPool.Abandon(handler.gameObject);
                }
            }));
        }

        if (returnTime != null && cloudBubbles.Count > 0)
        {
            returnTime.Invoke(0.5f);
        }
        else
        {
            returnTime(0);
        }
    }

    /// <summary>
    /// Applies one state to every bubble in every generation.
    /// </summary>
    private void SetState(List<List<BubbleHandler>> matchBubbles, BubbleState state)
    {
        for (int i = 0, max = matchBubbles.Count; i < max; ++i)
        {
            for (int j = 0, max2 = matchBubbles[i].Count; j < max2; ++j)
            {
                matchBubbles[i][j].state = state;
            }
        }
    }

    /// <summary>
    /// Polls each frame, starting from the next, until AnimatorIsPlaying is false, then returns the
    /// animator's object to the pool; CoShoot detaches the rocket animator before calling this.
    /// </summary>
    private IEnumerator CoWaitAnimation(Animator animator)
    {
        do
        {
            yield return null;
        }
        while (AnimatorIsPlaying(animator));

        BMPool.Abandon(animator.gameObject);
    }

    /// <summary>
    /// Compares the state's length with its normalizedTime on layer 0.
    /// </summary>
    bool AnimatorIsPlaying(Animator animator)
    {
        return animator.GetCurrentAnimatorStateInfo(0).length >
               animator.GetCurrentAnimatorStateInfo(0).normalizedTime;
    }

    /// <summary>
    /// Places a combo label under the middle of the given positions: halfway between the extreme x
    /// values and 1.5 below the lowest y. Positions (-1,2) and (3,0) give (1,-1.5,0).
    /// </summary>
    private Vector3 GetComboPosition(List<Vector3> positions)
    {
        float maxX = -999f;
        float minX = 999f;
        float minY = 999f;

        for (int i = 0; i < positions.Count; i++)
        {
            if (positions[i].x > maxX) maxX = positions[i].x;
            if (positions[i].x < minX) minX = positions[i].x;
            if (positions[i].y < minY) minY = positions[i].y;
        }

        return new Vector3((maxX + minX) / 2f, minY - 1.5f, 0f);
    }

    /// <summary>
    /// Shows and awards the pop combo after the given delay: popScore times the multiplier for the
    /// current popCombo, so 300 with a multiplier of 2 adds 600. The message pairs the amount with
    /// a random praise word.
    /// </summary>
    private IEnumerator CoPopComboAnimation(float returnTime)
    {
        yield return new WaitForSeconds(returnTime);

        Vector3 createPosition = GetComboPosition(scoreInfo.popComboPositions);

        BubbleComboScoreHandler handler = BMPool.GetItem<BubbleComboScoreHandler>("BubbleComboScore");
        handler.transform.SetParent(transform.parent);
        handler.transform.position = createPosition + Vector3.back * 55f;

        int popCombo = scoreInfo.popScore * scoreInfo.popComboMultiple[scoreInfo.popCombo];

        var comboMents = new string[] { "GOOD!", "GREAT!", "COOL!", "NICE!", "AWESOME!", "AMAZING!" };
        string comboMent = string.Format("{0}\n{1}", popCombo, comboMents[UnityEngine.Random.Range(0, comboMents.Length)]);

        handler.SetData(comboMent);

        scoreInfo.score += popCombo;
        scoreProgress.SetProgress(scoreInfo);
        scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
    }

    /// <summary>
    /// Finds the bubbles cut off from the board after this shot, using the landing row, and marks
    /// them Drop. If there are none the player gets control back at once by returning to Stay;
    /// otherwise the drop tutorial is requested.
    /// </summary>
    public List<BubbleHandler> GetUnlinkBubbles()
    {
        if (grid.GetRemainCount() <= 0)
        {
            return new List<BubbleHandler>();
        }

        //연결되지 않은 친구들을 Drop시킨다.
        List<BubbleHandler> unlinkBubbles = grid.GetUnLinkBubble(parkingStateInfo.destPoint.y);
        

        for (int i = 0; i < unlinkBubbles.Count; i++)
        {
            unlinkBubbles[i].state = BubbleState.Drop;
        }

        if (unlinkBubbles.Count > 0)
        {
            Scene.SendMessage<PlaySceneHandler>("ShowTutorial", PlaySceneHandler.TutorialType.Match_Drop);
        }
        else
        {
            shooterState = ShooterState.Stay;
        }

        return unlinkBubbles;
    }

    /// <summary>
    /// Drops everything the grid reports as unlinked, with no scoring. Each fall gets a random x
    /// within 3 of the start, clamped to the walls, a random extra 0 to 0.5 on the landing height,
    /// and a speed factor of fall height over 6.5, clamped to at most 1, with 0.7 when not
    /// positive, plus or minus 0.05. A 5-unit fall gives about 0.77. Covers are drawn one unit in
    /// front and creators three.
    /// </summary>
    public void DropUnlinkBubbles()
    {
        List<BubbleHandler> unlinkBubbles = grid.GetUnLinkBubble(20);
        if (unlinkBubbles.Count <=0)
        {
            return;
        }

        //미리 상태들을 바꿔두지 않으면 Drop되는 구간별로 상태들이 바뀐다. match 에 걸리는 애가 있을 수도 있다.
        for (int i = 0; i < unlinkBubbles.Count; i++)
        {
            unlinkBubbles[i].state = BubbleState.Drop;
        }

        BubbleHandler cover;
        BubbleHandler creator;
        for (int i = 0; i < unlinkBubbles.Count; i++)
        {
            int x = unlinkBubbles[i].bubbleInfo.x;
            int y = unlinkBubbles[i].bubbleInfo.y;

            cover = grid.GetCover(x, y);
			creator = grid.GetCreator(x, y);

            grid.Destroy(x, y);
            grid.DestroyCover(x, y);
			grid.DestroyCreator(x, y);

            Vector3 fromP = unlinkBubbles[i].transform.position;
            // Falls land at the drop height with a random x within three units of where they
            // started.
            Vector3 toP = new Vector3(Mathf.Clamp(Random.Range(fromP.x - 3f, fromP.x + 3f), minX, maxX), dropPosition.transform.position.y, dropPosition.transform.position.z);

            float startDelay = Random.Range(0, 0.5f);
            toP.y += startDelay;
            float magnitude = (fromP.y - toP.y) / 6.5f;
            magnitude = magnitude <= 0 ? 0.7f : magnitude > 1.0f ? 1.0f : magnitude;
            magnitude += Random.Range(-0.05f, 0.05f);

            StartCoroutine(unlinkBubbles[i].CoAnimationDrop(0, magnitude, fromP, toP, new Point(x, y), (handler, _score) =>
            {
                Debugger.Assert(handler != null, "CoDropBubble handler == null");
                if (handler != null)
                {
                    BMPool.Abandon(handler.gameObject);
                }
            }));

            fromP.z += -1f;
            toP.z += -1f;
            if (cover != null)
            {
                StartCoroutine(cover.CoAnimationDrop(0, magnitude, fromP, toP, new Point(x, y), (handler, _score) =>
                {
                    Debugger.Assert(handler != null, "CoDropBubble handler == null");
                    if (handler != null)
                    {
                        BMPool.Abandon(handler.gameObject);
                    }
                }));
            }

			fromP.z += -2f;
			toP.z += -2f;
			if (creator != null)
			{
				StartCoroutine(creator.CoAnimationDrop(0, magnitude, fromP, toP, new Point(x, y), (handler, _score) =>
				{
					Debugger.Assert(handler != null, "CoDropBubble handler == null");
					if (handler != null)
					{
						BMPool.Abandon(handler.gameObject);
					}
				}));
			}
		}
    }

    /// <summary>
    /// Sends winged bubbles to free edge cells on screen, falling back to any edge cell if none
    /// qualify, shows the praise banner for this shot's pops plus drops, and drops the rest.
    /// </summary>
    public void Drop(Dictionary<BubbleHandler, List<BubbleHandler>> dropBubbles, List<BubbleHandler> wingBubbles, List<BubbleHandler> wingCovers)
    {
        if (wingBubbles != null && wingBubbles.Count > 0)
        {
            List<Point> points = grid.GetEdgeBubblePointsInScreen(false);
            if (points.Count == 0)
            {
                points = grid.GetEdgeBubblePointsInScreen(ignoreDistance: true);
            }

            StartCoroutine(CoFly(points, wingBubbles, wingCovers));
        }

        int popNDropCount = matchPump.matchCount + dropBubbles.Count;
        AnimationGoodJob(popNDropCount);
        StartCoroutine(CoDropBubble(dropBubbles, (_returnDropTime) =>
        {
        }));
    }

    /// <summary>
    /// 30 or more pops and drops show the bigger banner and sound, 15 or more the smaller; either
    /// hides after 3 s.
    /// </summary>
    private void AnimationGoodJob(int popNDropCount)
    {
        if (popNDropCount >= 30)
        {
            goodjob2.SetActive(true);
            StartCoroutine(CoInactiveGoodjob());
            BMSoundHelper.Play("play_30bubbles");
        }
        else if (popNDropCount >= 15)
        {
            goodjob1.SetActive(true);
            StartCoroutine(CoInactiveGoodjob());
            BMSoundHelper.Play("play_15bubbles");
        }
    }

    /// <summary>
    /// Gives each winged bubble and its cover a random edge cell, taken from the pool so no two
    /// pick the same cell, and refills the pool when it runs out. The objects are re-seated in the
    /// grid at once. Their world positions captured before grid.Set and SetCover are written back
    /// afterwards, so the flight starts where they were. The curve's middle is three units in
    /// front, with x jittered by up to 3 and clamped.
    /// </summary>
    private IEnumerator CoFly(List<Point> points, List<BubbleHandler> wingBubbles, List<BubbleHandler> wingCovers)
    {
        Point wingPoint;
        Bubble bubble = new Bubble();

        for (int i = 0, max = wingBubbles.Count; i < max; ++i)
        {
            wingPoint = points[Random.Range(0, points.Count)];
            points.Remove(wingPoint);

            bubble.x = wingPoint.x;
            bubble.y = wingPoint.y;

            Vector3 bubbleStart = wingBubbles[i].transform.position;
            Vector3 coverStart = wingCovers[i].transform.position;

            grid.Set(new Point(bubble.x, bubble.y), wingBubbles[i]);
            grid.SetCover(new Point(bubble.x, bubble.y), wingCovers[i]);

            wingBubbles[i].transform.position = bubbleStart;
            wingCovers[i].transform.position = coverStart;

            wingBubbles[i].state = BubbleState.Fly;
            wingCovers[i].state = BubbleState.Fly;

            var puzzleToWorld = Coordinate.PuzzleToWorld(wingPoint.x, wingPoint.y);
            var paths = new Vector3[3];
            paths[0] = wingBubbles[i].transform.localPosition + Vector3.back * 3f;
            paths[2] = puzzleToWorld + Vector3.back * 3f;
            paths[1] = (paths[0] + paths[2]) * 0.5f + Vector3.back * 3f;
            paths[1].x = Mathf.Clamp(Random.Range(paths[1].x - 3f, paths[1].x + 3f), minX, maxX);

            StartCoroutine(wingBubbles[i].CoFly(paths));
            StartCoroutine(wingCovers[i].CoFly(paths));

            if (points.Count == 0)
            {
                points = grid.GetEdgeBubblePointsInScreen(false);
                if (points.Count == 0)
                {
                    points = grid.GetEdgeBubblePointsInScreen(ignoreDistance: true);
                }

                Debugger.Assert(points.Count > 0, "CoFly - EdgeBubblesCount is zero");
            }
        }

        yield return null;
    }

    //wing모드같은 경우 즉 Drop시키는 공이 이것밖에 없는 경우 즉 공이 다 얼어 붙어도 이벤트를 발생하려고 returnTime이 필요하다.
    //그래서 찌꺼기가 남지 않도록 체크한다.
    private IEnumerator CoDropBubble(Dictionary<BubbleHandler, List<BubbleHandler>> dropBubbles, System.Action<float> returnTime)
    {
        if (dropBubbles.Count <= 0 || moveShooter == null)
        {
            returnTime.Invoke(0.0f);
            yield break;
        }

        // Only drops caused by a normal shot can charge the bomb.
        bool isNormalBubble = moveShooter.bubbleInfo.t == (int)BubbleType.Normal;

        float startDelayPluse = 0f;
        float returnDropTime = 0f;

        List<BubbleHandler> keys = new List<BubbleHandler>(dropBubbles.Keys);
        for (int i = 0, max = keys.Count; i < max; ++i)
        {
            BubbleHandler targetBubble = keys[i];
            if (scoreInfo.matchBubbles.Contains(targetBubble))
            {
                scoreInfo.matchBubbles.Remove(targetBubble);
            }

            int x = targetBubble.bubbleInfo.x;
            int y = targetBubble.bubbleInfo.y;

            Vector3 fromP = targetBubble.transform.position; 
            Vector3 toP = new Vector3(Mathf.Clamp(Random.Range(fromP.x - 3f, fromP.x + 3f), minX, maxX), dropPosition.transform.position.y, dropPosition.transform.position.z);

            float startDelay = Random.Range(0, 0.5f);
            toP.y += startDelay;
            float magnitude = (fromP.y - toP.y) / 6.5f;
            magnitude = magnitude <= 0 ? 0.7f : magnitude > 1.0f ? 1.0f : magnitude;
            magnitude += Random.Range(-0.05f, 0.05f);

            if (returnDropTime < magnitude + 0.3F + startDelayPluse)
            {
                returnDropTime = magnitude + 0.3F + startDelayPluse;
            }

            scoreInfo.dropScore += targetBubble.GetDropScore();
            scoreInfo.dropComboPositions.Add(toP);

            if (dropBubbles[targetBubble] != null)
            {
                for (int j = 0, max2 = dropBubbles[targetBubble].Count; j < max2; ++j)
                {
                    BubbleHandler attachBubble = dropBubbles[targetBubble][j];

                    // Each landing scores only while the game is not over, and while playing with
                    // the bomb unlocked and not held, adds to dropCount and flies a copy to the
                    // gauge.
                    var crt = attachBubble.CoAnimationDrop(startDelayPluse, magnitude, fromP + Vector3.back, toP + Vector3.back, new Point(x, y), (handler, _score) =>
                    {
                        if (State != GAMESTATE.OVER)
                        {
                            scoreInfo.score += _score;

                            scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                            scoreProgress.SetProgress(scoreInfo);
                        }

                        Debugger.Assert(handler != null, "CoDropBubble handler == null");
                        if (state == GAMESTATE.PLAY && isUnlockBomb && !hasBombBubble && isNormalBubble && scoreInfo.dropCount <= boosterDropCount)
                        {
                            scoreInfo.dropCount++;

                            StartCoroutine(CoChargeBooster(handler));
                        }

                        if (handler != null)
                        {
                            BMPool.Abandon(handler.gameObject);
                        }
                    });

                    StartCoroutine(CoDropCoroutine(crt, attachBubble));
                }

                // Rubber ducks score their drop value and update the mission at once, without
                // a fall animation.
                if (targetBubble.bubbleInfo.t == (int)BubbleType.RubberDuck)
                {
                    // A rubber duck is scored and pooled at once instead of falling.
                    missionCtrl.SetMission(targetBubble);

                    if (State != GAMESTATE.OVER)
                    {
                        scoreInfo.score += targetBubble.dropScore;

                        scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                        scoreProgress.SetProgress(scoreInfo);
                    }

                    if (state == GAMESTATE.PLAY && isUnlockBomb && !hasBombBubble && isNormalBubble  && scoreInfo.dropCount <= boosterDropCount)
                    {
                        scoreInfo.dropCount++;

                        StartCoroutine(CoChargeBooster(targetBubble));
                    }

                    BMPool.Abandon(targetBubble.gameObject);
                }
                else
                {
                    var crt = targetBubble.CoAnimationDrop(startDelayPluse, magnitude, fromP, toP, new Point(x, y), (handler, _score) => 
                    {
                        if (State != GAMESTATE.OVER)
                        {
                            scoreInfo.score += _score;

                            scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                            scoreProgress.SetProgress(scoreInfo);
                        }

                        Debugger.Assert(handler != null, "CoDropBubble handler == null");
                        if (state == GAMESTATE.PLAY && isUnlockBomb && !hasBombBubble && isNormalBubble && scoreInfo.dropCount <= boosterDropCount)
                        {
                            scoreInfo.dropCount++;

                            StartCoroutine(CoChargeBooster(handler));
                        }

                        if (handler != null)
                        {
                            BMPool.Abandon(handler.gameObject);
                        }
                    });

                    StartCoroutine(CoDropCoroutine(crt, targetBubble));
                }

                // Entries are removed as they are animated, so the table ends empty apart from
                // keys with a null list.
                dropBubbles.Remove(targetBubble);

                startDelayPluse += 0.01f;
            }
        }

        returnTime.Invoke(returnDropTime);
        yield break;
    }

    //wing모드같은 경우 즉 Drop시키는 공이 이것밖에 없는 경우 즉 공이 다 얼어 붙어도 이벤트를 발생하려고 returnTime이 필요하다.
    //그래서 찌꺼기가 남지 않도록 체크한다.
    private IEnumerator CoDropBubble(List<BubbleHandler> dropBubbles, System.Action<float> returnTime)
    {
        if (dropBubbles.Count <= 0 || moveShooter == null)
        {
            returnTime.Invoke(0.0f);
            yield break;
        }

        bool isNormalBubble = moveShooter.bubbleInfo.t == (int)BubbleType.Normal;

        float startDelayPluse = 0f;
        float returnDropTime = 0f;
        while(dropBubbles.Count > 0)
        {
            BubbleHandler targetBubble = dropBubbles[0];
            if (scoreInfo.matchBubbles.Contains(targetBubble))
            {
                scoreInfo.matchBubbles.Remove(targetBubble);
            }

            int x = dropBubbles[0].bubbleInfo.x;
            int y = dropBubbles[0].bubbleInfo.y;

            Vector3 fromP = dropBubbles[0].transform.position;
            Vector3 toP = new Vector3(Mathf.Clamp(Random.Range(fromP.x - 3f, fromP.x + 3f), minX, maxX), dropPosition.transform.position.y, dropPosition.transform.position.z);

            float startDelay = Random.Range(0, 0.5f);
            toP.y += startDelay;
            float magnitude = (fromP.y - toP.y) / 6.5f;
            magnitude = magnitude <= 0 ? 0.7f : magnitude > 1.0f ? 1.0f : magnitude;
            magnitude += Random.Range(-0.05f, 0.05f);

            if (returnDropTime < magnitude + 0.3F + startDelayPluse)
            {
                returnDropTime = magnitude + 0.3F + startDelayPluse;
            }


            scoreInfo.dropScore += dropBubbles[0].GetDropScore();
            scoreInfo.dropComboPositions.Add(toP);

            System.Collections.IEnumerator crt;
            BubbleHandler dropCover = grid.GetCover(x, y);
            if(dropCover != null)
            {
                crt = dropCover.CoAnimationDrop(startDelayPluse, magnitude, fromP + Vector3.back, toP + Vector3.back, new Point(x, y), (handler, _score) =>
                {
                    if (State != GAMESTATE.OVER)
                    {
                        scoreInfo.score += _score;

                        scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                        scoreProgress.SetProgress(scoreInfo);
                    }

                    Debugger.Assert(handler != null, "CoDropBubble handler == null");
                    if (state == GAMESTATE.PLAY && isUnlockBomb && !hasBombBubble && isNormalBubble && scoreInfo.dropCount <= boosterDropCount)
                    {
                        scoreInfo.dropCount++;

                        StartCoroutine(CoChargeBooster(handler));
                    }

                    if (handler != null)
                    {
                        BMPool.Abandon(handler.gameObject);
                    }
                });

                StartCoroutine(CoDropCoroutine(crt, dropCover));
            }

			BubbleHandler dropCreator = grid.GetCreator(x, y);
			if (dropCreator != null)
			{
				grid.DestroyCreator(x, y);

				crt = dropCreator.CoAnimationDrop(startDelayPluse, magnitude, fromP + Vector3.back, toP + Vector3.back, new Point(x, y), (handler, _score) =>
				{
					if (State != GAMESTATE.OVER)
					{
						scoreInfo.score += _score;

						scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
						scoreProgress.SetProgress(scoreInfo);
					}

					Debugger.Assert(handler != null, "CoDropBubble handler == null");
					if (state == GAMESTATE.PLAY && isUnlockBomb && !hasBombBubble && isNormalBubble && scoreInfo.dropCount <= boosterDropCount)
					{
						scoreInfo.dropCount++;

						StartCoroutine(CoChargeBooster(handler));
					}

					if (handler != null)
					{
						BMPool.Abandon(handler.gameObject);
					}
				});

				StartCoroutine(CoDropCoroutine(crt, dropCreator));
			}

			crt = dropBubbles[0].CoAnimationDrop(startDelayPluse, magnitude, fromP, toP, new Point(x, y), (handler, _score) => 
            {
                if (State != GAMESTATE.OVER)
                {
                    scoreInfo.score += _score;

                    scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                    scoreProgress.SetProgress(scoreInfo);
                }

                Debugger.Assert(handler != null, "CoDropBubble handler == null");
                if (state == GAMESTATE.PLAY && isUnlockBomb && !hasBombBubble && isNormalBubble && scoreInfo.dropCount <= boosterDropCount)
                {
                    scoreInfo.dropCount++;

                    StartCoroutine(CoChargeBooster(handler));
                }

                if (handler != null)
                {
                    BMPool.Abandon(handler.gameObject);
                }
            });

            StartCoroutine(CoDropCoroutine(crt, dropBubbles[0]));

            dropBubbles.Remove(dropBubbles[0]);
            startDelayPluse += 0.01f;
        }

        returnTime(returnDropTime);
        yield break;
    }

    /// <summary>
    /// Records the drop coroutine with its bubble while it runs as a nested coroutine and removes
    /// the record when it finishes, so only unfinished drops are left for Skip and InitInfo to
    /// stop.
    /// </summary>
    private IEnumerator CoDropCoroutine(IEnumerator dropCoroutine, BubbleHandler dropBubble)
    {
        dropCoroutines.Add(dropCoroutine, dropBubble);

        yield return StartCoroutine(dropCoroutine);

        if (dropCoroutines.ContainsKey(dropCoroutine))
        {
            dropCoroutines.Remove(dropCoroutine);
        }
    }

    /// <summary>
    /// Same bookkeeping for clear-bonus bubbles.
    /// </summary>
    private IEnumerator CoClearCoroutine(IEnumerator clearCoroutine, BubbleHandler clearBubble)
    {
        clearCoroutines.Add(clearCoroutine, clearBubble);

        yield return StartCoroutine(clearCoroutine);

        if (clearCoroutines.ContainsKey(clearCoroutine))
        {
            clearCoroutines.Remove(clearCoroutine);
        }
    }

    /// <summary>
    /// Shows and awards the drop combo: dropScore times the multiplier for dropCombo, which runs
    /// from 0 to 2 when shown.
    /// </summary>
    private IEnumerator CoDropComboAnimation(float returnTime)
    {
        yield return new WaitForSeconds(returnTime);

        Vector3 createPosition = GetComboPosition(scoreInfo.dropComboPositions);

        BubbleComboScoreHandler handler = BMPool.GetItem<BubbleComboScoreHandler>("BubbleComboScore");
        handler.transform.SetParent(transform.parent);
        handler.transform.position = createPosition + Vector3.back * 55f;

        int dropCombo = scoreInfo.dropScore * scoreInfo.dropComboMultiple[scoreInfo.dropCombo];

        var comboMents = new string[] { "GOOD!", "GREAT!", "COOL!", "NICE!", "AWESOME!", "AMAZING!" };
        string comboMent = string.Format("{0}\n{1}", dropCombo, comboMents[UnityEngine.Random.Range(0, comboMents.Length)]);

        handler.SetData(comboMent);

        scoreInfo.score += dropCombo;
        scoreProgress.SetProgress(scoreInfo);
        scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
    }

    /// <summary>
    /// Cuts the clear bonus short and settles its score. Unfinished drops are stopped, their tweens
    /// killed and their drop scores credited. Each unfinished clear bubble earns 500 and each
    /// unused move another 500. For example, three drops of 10, two clear bubbles and four moves
    /// add 30 + 1000 + 2000. Moves are then zeroed, listeners told and the game ended.
    /// </summary>
    public void Skip()
    {
        StopCoroutine("CoClearAnimation");

        int additionalPoint = 0;
		List<IEnumerator> dropCoList = new List<IEnumerator>(dropCoroutines.Keys);
		for (int i = 0, max = dropCoList.Count; i < max; ++i)
		{
			if (dropCoroutines[dropCoList[i]] != null)
			{
				StopCoroutine(dropCoList[i]);
                additionalPoint += dropCoroutines[dropCoList[i]].dropScore;

                HOTween.Kill(dropCoroutines[dropCoList[i]].transform);
                BMPool.Abandon(dropCoroutines[dropCoList[i]].gameObject);
			}

			dropCoroutines.Remove(dropCoList[i]);
		}

        int rewardPoint = 0;
        dropCoList = new List<IEnumerator>(clearCoroutines.Keys);
        for (int i = 0, max = dropCoList.Count; i < max; ++i)
        {
            if (clearCoroutines[dropCoList[i]] != null)
            {
                HOTween.Kill(clearCoroutines[dropCoList[i]].transform);
                StopCoroutine(dropCoList[i]);
                rewardPoint += 500;

                BMPool.Abandon(clearCoroutines[dropCoList[i]].gameObject);
            }
        }
        clearCoroutines.Clear();

        scoreInfo.score += additionalPoint;
        scoreInfo.score += rewardPoint;
		scoreInfo.score += (remainCount * 500);

        scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
        scoreProgress.SetProgress(scoreInfo);

        remainCount = 0;
        if (onClearRemainCount != null)
        {
            onClearRemainCount(remainCount);
        }

        EndGame();
    }

    /// <summary>
    /// Plays the clear bonus: every remaining board bubble drops, and after the longest fall plus
    /// 0.1 s each remaining move becomes a clear bubble, 0.1 s apart. Queue bubbles are used first,
    /// in slot order, then new normal bubbles of level colours at the next slot. Their scores count
    /// only in FINAL state, and the last bubble's callback ends the game; with no moves left the
    /// game ends straight after the drop.
    /// </summary>
    private IEnumerator CoClearAnimation()
    {
        clearCoroutines.Clear();
        List<BubbleHandler> allBubbles = grid.GetAllDropBubbles();
		float returnDropTime = 0;
        if(onClearAnimation != null)
        {
            onClearAnimation();
        }

		yield return StartCoroutine(CoDropBubble(allBubbles, (_returnDropTime) =>
		{
			returnDropTime = _returnDropTime;
		}));
		yield return new WaitForSeconds(0.1f);
		yield return new WaitForSeconds(returnDropTime);

        int soundIndex = 0;
        int clearIndex = 1;

        if (remainCount == 0)
        {
            EndGame();
            yield break;
        }

        while (remainCount > 0)
        {
            BubbleHandler clearBubble;
            if (shooter != null)
            {
                clearBubble = shooter;
                shooter = null;
                // Each reused queue bubble is reparented to this object before it leaves.
                clearBubble.transform.parent = transform;
            }
            else if (nextShooter != null)
            {
                clearBubble = nextShooter;
                nextShooter = null;
                clearBubble.transform.parent = transform;

            }
            else if (thirdShooter != null)
            {
                clearBubble = thirdShooter;
                thirdShooter = null;
                clearBubble.transform.parent = transform;
            }
            else if (fourthShooter != null)
            {
                clearBubble = fourthShooter;
                fourthShooter = null;
                clearBubble.transform.parent = transform;
            }
            else
            {
                Data.Bubble info = new Data.Bubble();
                info.x = 0;
                info.y = 0;
                info.c = currentLevel.boardCondition.color[UnityEngine.Random.Range(0, currentLevel.boardCondition.color.Length)];
                info.t = (int)BubbleType.Normal;
                clearBubble = BMPool.GetItem<BubbleHandler>("Bubble", transform);
                clearBubble.SetData(info, BubbleState.Stay);
                clearBubble.transform.position = nextPosition.transform.position;
            }

            clearBubble.gameObject.name = "clearbubble";
			clearBubble.objname = "clearbubble";
            clearBubble.transform.localScale = Vector3.one * Coordinate.sizeX;
            clearBubbles.Add(clearBubble);

            if (onClearRemainCount != null)
            {
                onClearRemainCount(remainCount - 1);
            }

            if (remainCount == 1)
            {
                IEnumerator crt = clearBubble.CoClearAnimation(soundIndex, clearIndex, (handler, _score) => 
                {
                    if (State == GAMESTATE.FINAL)
                    {
                        scoreInfo.score += _score;

                        scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                        scoreProgress.SetProgress(scoreInfo);
                    }

                    Debugger.Assert(handler != null, "CoClearAnimation handler == null");
                    if (handler != null)
                    {
                        BMPool.Abandon(handler.gameObject);
                    }

                    EndGame();
                });
            
                StartCoroutine(CoClearCoroutine(crt, clearBubble));
            }
            else
            {
                IEnumerator crt = clearBubble.CoClearAnimation(soundIndex, clearIndex, (handler, _score) => 
                {
                    if (State == GAMESTATE.FINAL)
                    {
                        scoreInfo.score += _score;

                        scoreText.text = string.Format("{0:#,##0}", scoreInfo.score);
                        scoreProgress.SetProgress(scoreInfo);
                    }

                    Debugger.Assert(handler != null, "CoClearAnimation handler == null");
                    if (handler != null)
                    {
                        BMPool.Abandon(handler.gameObject);
                    }
                });
            
                StartCoroutine(CoClearCoroutine(crt, clearBubble));
            }

            // The sound index stops rising at 4, while clearIndex keeps counting from 1.
            soundIndex = Mathf.Min(4, soundIndex + 1);
            clearIndex++;
            remainCount--;
            yield return new WaitForSeconds(0.1f);
        }
    }

    public bool IsRainbowBubble(int type)
    {
        return type == (int)BubbleType.Rainbow;
    }

    public bool IsLightningBubble(int type)
    {
        return type == (int)BubbleType.Lightning;
    }

    public bool IsBombBubble(int type)
    {
        return type == (int)BubbleType.Bomb;
    }

    public bool IsRocketBubble(int type)
    {
        return type == (int)BubbleType.Rocket;
    }

    /// <summary>
    /// Lightning and rainbow are the wallet items whose ready glow uses the bubble's etc object.
    /// </summary>
    public bool IsItemBubble(int type)
    {
        bool isItemBubble = false;
        if (type == (int)BubbleType.Lightning || type == (int)BubbleType.Rainbow)
        {
            isItemBubble = true;
        }

        return isItemBubble;
    }

    /// <summary>
    /// Bomb and rocket are the gauge-charged types whose firing is reported with onUseItem(true).
    /// </summary>
    public bool IsChargingBubble(int type)
    {
        bool isChargingBubble = false;
        if (type == (int)BubbleType.Bomb || type == (int)BubbleType.Rocket)
        {
            isChargingBubble = true;
        }

        return isChargingBubble;
    }

    /// <summary>
    /// Types that react to a shot, or to being touched by one, without needing a colour match;
    /// Match uses this for both the shot and its neighbours.
    /// </summary>
    public bool IsMatchableWithoutColor(int type)
    {
        bool isMatchable = false;
        switch (type)
        {
            case (int)BubbleType.Lightning:
            case (int)BubbleType.Pinata:
            case (int)BubbleType.Bomb:
            case (int)BubbleType.Rainbow:
            case (int)BubbleType.CloudBubble:
            case (int)BubbleType.Stone:
            case (int)BubbleType.Rocket:
            case (int)BubbleType.BeachBall:
            case (int)BubbleType.WaterBalloon:
            case (int)BubbleType.PlusOne:
            case (int)BubbleType.MinusOne:
            case (int)BubbleType.Waterballoon:
                isMatchable = true;
                break;
        }

        return isMatchable;
    }

    /// <summary>
    /// Types whose area is added to CoMatch's queue, and which always break destroyable covers.
    /// </summary>
    public bool IsSpecialBubble(int type)
    {
        bool isSpecial = false;
        switch (type)
        {
            case (int)BubbleType.Lightning:
            case (int)BubbleType.Bomb:
            case (int)BubbleType.Rocket:
            case (int)BubbleType.WaterBalloon:
                isSpecial = true;
                break;
        }
        return isSpecial;
    }

    /// <summary>
    /// Types that a match can remove; a cover of one of these types does not shield the bubble
    /// under it from matching.
    /// </summary>
    public bool IsDestroyType(int type)
    {
        bool isDestroyType = false;
        switch (type)
        {
            case (int)BubbleType.Normal:
            case (int)BubbleType.Copy:
            case (int)BubbleType.MorphingBubble:
            case (int)BubbleType.Lightning:
            case (int)BubbleType.Bomb:
            case (int)BubbleType.Rainbow:
            case (int)BubbleType.CloudBubble:
            case (int)BubbleType.Stone:
            case (int)BubbleType.Star:
            case (int)BubbleType.Rocket:
            case (int)BubbleType.Honey:
            case (int)BubbleType.BeachBall:
            case (int)BubbleType.Pinata:
            case (int)BubbleType.Cloud:
			case (int)BubbleType.GrassCover:
            case (int)BubbleType.Leaves:
			case (int)BubbleType.WaterBall:
            case (int)BubbleType.WaterBalloon:
			case (int)BubbleType.Wing:
			case (int)BubbleType.PlusOne:
			case (int)BubbleType.MinusOne:
			case (int)BubbleType.Insect_Bag:
			case (int)BubbleType.Insect_Bush:
			case (int)BubbleType.Waterballoon:
			case (int)BubbleType.Wall:
			case (int)BubbleType.PlusTwo:
			case (int)BubbleType.MinusTwo:
			case (int)BubbleType.Magician:
			case (int)BubbleType.RubberDuck:
			case (int)BubbleType.Carrot:
                isDestroyType = true;
                break;
        }

        return isDestroyType;
    }

    /// <summary>
    /// Types that can take part in the colour flood.
    /// </summary>
    public bool IsColorType(int type)
    {
        bool isColorType = false;
        switch (type)
        {
            case (int)BubbleType.Normal:
            case (int)BubbleType.MorphingBubble:
            case (int)BubbleType.Star:
            case (int)BubbleType.Honey:
			case (int)BubbleType.WaterBall:
			case (int)BubbleType.HoneyComb:
			case (int)BubbleType.Wing:
			case (int)BubbleType.Insect_Bag:
			case (int)BubbleType.Insect_Bush:
            case (int)BubbleType.Wall:
			case (int)BubbleType.PlusTwo:
			case (int)BubbleType.MinusTwo:
			case (int)BubbleType.Magician:
			case (int)BubbleType.RubberDuck:
                isColorType = true;
                break;
        }
        return isColorType;
    }

    /// <summary>
    /// Touching one of these types without a colour match makes the shot pop itself in Match; the
    /// rainbow guide also highlights them.
    /// </summary>
    public bool IsAroundMatchBubble(int type)
    {
        bool isTarget = false;
        switch (type)
        {
            case (int)BubbleType.Wood:
            case (int)BubbleType.Stone:
            case (int)BubbleType.BeachBall:
			case (int)BubbleType.Pinata:
			case (int)BubbleType.PlusPlus:
                isTarget = true;
                break;
        }
        return isTarget;
    }

    public bool IsCoverType(int t)
    {
        bool isCover = false;
		switch (t)
		{
			case (int)BubbleType.Honey:
			case (int)BubbleType.Cloud:
			case (int)BubbleType.GrassCover:
			case (int)BubbleType.Mud:
			case (int)BubbleType.Leaves:
			case (int)BubbleType.Wing:
				isCover = true;
				break;
		}

        return isCover;
    }

	private bool IsCreatorType(int t)
	{
		bool isCreator = false;
		switch (t)
		{
			case (int)BubbleType.Insect_Bag:
			case (int)BubbleType.Insect_Bush:
				isCreator = true;
				break;
		}

		return isCreator;
	}

	/// <summary>
	/// Wing and grass covers survive when the bubble under them is a copy bubble or a two-colour
	/// normal; any other pairing deletes the cover. It is only consulted when the hitter is not
	/// special.
	/// </summary>
	private bool IsDeleteCover(BubbleHandler cover, BubbleHandler bubble)
    {
        if (cover.bubbleInfo.t == (int)BubbleType.Wing && bubble.bubbleInfo.t == (int)BubbleType.Copy)
        {
            return false;
        }
        if (cover.bubbleInfo.t == (int)BubbleType.Wing && bubble.bubbleInfo.c > 9)
        {
            return false;
        }
        if (cover.bubbleInfo.t == (int)BubbleType.GrassCover && bubble.bubbleInfo.c > 9)
        {
            return false;
        }
        if (cover.bubbleInfo.t == (int)BubbleType.GrassCover && bubble.bubbleInfo.t == (int)BubbleType.Copy)
        {
            return false;
        }

        return true;
    }

    /// <summary>
    /// Gathers the shot, if special, and any special bubbles in the ring around the landing cell.
    /// </summary>
    private List<BubbleHandler> GetSpecialBubbles()
    {
        List<BubbleHandler> specialBubbles = new List<BubbleHandler>();

        if (moveShooter != null && IsSpecialBubble(moveShooter.bubbleInfo.t))
        {
            specialBubbles.Add(moveShooter);
        }

        var nearByPoints = Coordinate.GetNeighborPoints(parkingStateInfo.destPoint);
        for (int i = 0; i < nearByPoints.Count; i++)
        {
            BubbleHandler nearByBubble = grid.Get(nearByPoints[i]);
            if (nearByBubble != null && IsSpecialBubble(nearByBubble.bubbleInfo.t))
            {
                specialBubbles.Add(nearByBubble);
            }
        }

        return specialBubbles;
    }

    /// <summary>
    /// Turns a copy bubble into a normal bubble of the colour the flood gave it, in the Copy state.
    /// </summary>
    private void SetCopyBubble(BubbleHandler copyBubble)
    {
        Bubble copyBubbleInfo = copyBubble.bubbleInfo;
        copyBubbleInfo.t = (int)BubbleType.Normal;

        copyBubble.SetData(copyBubbleInfo, BubbleState.Copy);
    }

	/// <summary>
	/// Gives each morphing bubble the grid reports a random level colour, then reports a 0.3 s wait
	/// to the callback.
	/// </summary>
	public void ChangeMorphBubble(System.Action<float> returnTime)
	{
		List<BubbleHandler> changeMorphBubbles = grid.GetBubbles((int)BubbleType.MorphingBubble, true);
		if (changeMorphBubbles.Count <= 0)
        {
            returnTime(0f);
        }

		for (int i = 0; i < changeMorphBubbles.Count; ++i)
        {
            StartCoroutine(changeMorphBubbles[i].CoChangeMorphBubble(0, currentLevel.boardCondition.color[Random.Range(0, currentLevel.boardCondition.color.Length)]));
        }

        if (returnTime != null)
        {
            returnTime(0.3f);
        }
	}

    /// <summary>
    /// Starts the spike change on each bubble the grid reports, with the same 0.3 s report.
    /// </summary>
    public void ChangeSpikeBubble(System.Action<float> returnTime)
    {
        List<BubbleHandler> changeSpikeBubbles = grid.GetChangeSpikeBubbles();
        if (changeSpikeBubbles.Count <= 0)
        {
            returnTime(0f);
        }

        for (int i = 0; i < changeSpikeBubbles.Count; ++i)
        {
            StartCoroutine(changeSpikeBubbles[i].CoChangeSpikeBubble(0));
        }

        if (returnTime != null)
        {
            returnTime(0.3f);
        }
    }

    /// <summary>
    /// Starts the ghost change on each ghost bubble the grid reports.
    /// </summary>
    public void ChangeGhostBubble(System.Action<float> returnTime)
	{
		List<BubbleHandler> ghostBubbles = grid.GetGhostBubbles();
		if (ghostBubbles.Count <= 0)
        {
            returnTime(0f);
        }

		for (int i = 0; i < ghostBubbles.Count; ++i)
        {
            StartCoroutine(ghostBubbles[i].CoChangeGhostBubble(0));
        }

        if (returnTime != null)
        {
            returnTime(0.3f);
        }
	}

    /// <summary>
    /// Starts the frog change on each frog bubble the grid reports.
    /// </summary>
    public void ChangeFrogBubble(System.Action<float> returnTime)
    {
        List<BubbleHandler> frogBubbles = grid.GetFrogBubbles();
        if (frogBubbles.Count <= 0)
        {
            returnTime(0f);
        }

        for (int i = 0; i < frogBubbles.Count; ++i)
        {
            StartCoroutine(frogBubbles[i].CoChangeFrogBubble(0));
        }

        if (returnTime != null)
        {
            returnTime(0.3f);
        }
    }

    /// <summary>
    /// Starts the change animation on every PlusOne and MinusOne bubble.
    /// </summary>
    public void ChangePlusMinusBubble(System.Action<float> returnTime)
    {
        List<BubbleHandler> plusOneBubbles = grid.GetBubbles((int)BubbleType.PlusOne, false);
        List<BubbleHandler> minusOneBubbles = grid.GetBubbles((int)BubbleType.MinusOne, false);
        if (plusOneBubbles.Count + minusOneBubbles.Count <= 0)
        {
            returnTime(0f);
        }

        for (int i = 0; i < plusOneBubbles.Count; ++i)
        {
            StartCoroutine(plusOneBubbles[i].CoChangePlusMinusBubble(0));
        }
        for (int i = 0; i < minusOneBubbles.Count; ++i)
        {
            StartCoroutine(minusOneBubbles[i].CoChangePlusMinusBubble(0));
        }

        if (returnTime != null)
        {
            returnTime(0.3f);
        }
    }

	/// <summary>
	/// 벌레 주머니 등을 옮김
	/// </summary>
	public void CreateBubble(BubbleType fromType, BubbleType toType, System.Action<float> returnTime)
	{
		// 벌레주머니 찾기
		List<BubbleHandler> creators = grid.GetCreators((int)fromType);
		if (creators.Count <= 0)
		{
			returnTime(0f);
		}

		// 제일 윗줄에서 10줄 아래까지 찾도록
		int maxY = grid.GetHighY() - 10;

		List<BubbleHandler> neighBorBubbles = null;
		BubbleHandler sandCover = null;
        Data.Bubble sandCoverInfo = new Data.Bubble();
		for (int i = 0, max = creators.Count; i < max; ++i)
		{
			if (creators[i].bubbleInfo.y >= maxY)
			{
				// 해당 위치에 덮개가 없다면 새로 생성
				sandCover = grid.GetCover(creators[i].bubbleInfo.x, creators[i].bubbleInfo.y);

				// The creator's own cell gets a cover of toType if it has none, created on the
				// cover layer.
				if (sandCover == null)
				{
                    sandCoverInfo.x = creators[i].bubbleInfo.x;
                    sandCoverInfo.y = creators[i].bubbleInfo.y;
                    sandCoverInfo.c = 0;
                    sandCoverInfo.t = (int)toType;
					grid.Create(sandCoverInfo, currentLevel.boardCondition.color, false, -1);

					sandCover = grid.GetCover(creators[i].bubbleInfo.x, creators[i].bubbleInfo.y);
					sandCover.AnimationCreateCover(toType);
				}

				// 벌레 주머니 주변
				neighBorBubbles = grid.GetNeighborBubbles(creators[i]);
				if (neighBorBubbles.Count == 0) continue;

				List<BubbleHandler> missCovers = new List<BubbleHandler>();
				bool find = false;

				// Tries random neighbours: cells holding a creator are discarded, the first
				// uncovered destroyable cell wins, and the rest are kept as fallbacks.
				while(neighBorBubbles.Count > 0)
				{
					int random = Random.Range(0, neighBorBubbles.Count);
					sandCover = grid.GetCover(neighBorBubbles[random].bubbleInfo.x, neighBorBubbles[random].bubbleInfo.y);

					if (grid.GetCreator(neighBorBubbles[random].bubbleInfo.x, neighBorBubbles[random].bubbleInfo.y) != null)
					{
						// 해당 BubbleHandler에 벌레주머니가 있으면 랜덤 리스트에서 제거
						neighBorBubbles.RemoveAt(random);
						continue;
					}

					if (sandCover == null && IsDestroyType(neighBorBubbles[random].bubbleInfo.t))
					{
						MoveCreator(creators[i], neighBorBubbles[random], fromType);
						find = true;
						break;
					}

					// 성이 있는 구슬은 제외한다. (마지막에 선택하도록 하기 위해서)
					missCovers.Add(neighBorBubbles[random]);
					neighBorBubbles.RemoveAt(random);
				}

				// With no clear cell, a random fallback neighbour takes the creator.
				if (!find && missCovers.Count > 0)
				{
					int random = Random.Range(0, missCovers.Count);
					MoveCreator(creators[i], missCovers[random], fromType);
				}
			}
		}

		if(returnTime != null)
		{
			returnTime(0.3f);
		}
	}

	/// <summary>
	/// Moves a creator: the old one leaves the grid and the pool takes it back, and a new creator
	/// of the same type is created on the target cell. It appears at the old creator's position ten
	/// units in front and slides over 0.3 s to two units in front of its cell.
	/// </summary>
	private void MoveCreator(BubbleHandler fromBubble, BubbleHandler toBubble, BubbleType fromType)
	{
		grid.DestroyCreator(fromBubble.bubbleInfo.x, fromBubble.bubbleInfo.y);
		BMPool.Abandon(fromBubble.gameObject);

        Data.Bubble sandCoverInfo = new Data.Bubble();
        sandCoverInfo.x = toBubble.bubbleInfo.x;
        sandCoverInfo.y = toBubble.bubbleInfo.y;
        sandCoverInfo.c = 0;
        sandCoverInfo.t = (int)fromType;
        grid.Create(sandCoverInfo, currentLevel.boardCondition.color, false, -2);

        BubbleHandler cover = grid.GetCreator(toBubble.bubbleInfo.x, toBubble.bubbleInfo.y);
		cover.transform.position = fromBubble.transform.position + Vector3.back * 10;
		StartCoroutine(cover.CoAnimationMoveCreator(0.3f));

		// 이동
		Vector3 endPos = Coordinate.PuzzleToWorld(toBubble.bubbleInfo.x, toBubble.bubbleInfo.y);
		endPos.z -= 2;

        TweenParms tw = new TweenParms().Prop("localPosition", endPos).OnComplete(() =>
        {

        });

        HOTween.To(cover.transform, 0.3f, tw);

    }

    /// <summary>
    /// Shows or hides every guide-area marker currently held.
    /// </summary>
    private void GuideAreaActive(bool isActive)
    {
        for (int i = 0; i < guideAreas.Count; i++)
        {
            guideAreas[i].gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// Shows or hides the aim guide. Showing it hides the scene UI, except on spinner levels, turns
    /// a rocket to face the aim and picks the dot sprite by shot type. Rainbow dots cycle colours
    /// by the distance from the last dot: with directionCount 8, dot 0 uses index 2 and dot 1 index
    /// 1. Dots from directionCount on are always hidden, and hiding shows the UI again.
    /// </summary>
    public void DirectionActive(bool isActive, BubbleHandler _shooter = null)
    {
        if (isActive)
        {
            if (!isSpinner)
            {
                Scene.CurrentScene().SendMessage("HideUI");
            }
            if (_shooter.bubbleInfo.t == (int)BubbleType.Rocket)
            {
                float angle = Mathf.Rad2Deg * Mathf.Atan2(shooterDirection.y, shooterDirection.x) - 90f;
                _shooter.transform.localRotation = Quaternion.Euler(0, 0, angle);
            }
        }
        else
        {
            Scene.CurrentScene().SendMessage("ShowUI");
        }

        for (int i = 0; i < directionCount; i++)
        {
            if (isActive)
            {
                if (_shooter.bubbleInfo.t == (int)BubbleType.Lightning)
                {
                    directions[i].GetComponent<tk2dSprite>().spriteName = "obj_guideline_lightning";
                }
                else if (_shooter.bubbleInfo.t == (int)BubbleType.Bomb)
                {
                    directions[i].GetComponent<tk2dSprite>().spriteName = "obj_guideline_bomb";
                }
                else if (_shooter.bubbleInfo.t == (int)BubbleType.Rocket)
                {
                    directions[i].GetComponent<tk2dSprite>().spriteName = "obj_guideball_rocket";
                }
                else if (_shooter.bubbleInfo.t == (int)BubbleType.Rainbow)
                {
                    directions[i].GetComponent<tk2dSprite>().spriteName = normalSpriteNames[Mathf.Abs(i - directionCount) % normalSpriteNames.Length];
                }
                else
                {
                    directions[i].GetComponent<tk2dSprite>().spriteName = _shooter.bubbleInfo.t == (int)BubbleType.Normal ? normalSpriteNames[_shooter.bubbleInfo.c] : "obj_guideline";
                }
            }

            directions[i].gameObject.SetActive(isActive);
        }

        for (int i = directionCount; i < directions.Count; i++)
        {
            directions[i].gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Converts the touch into an aim between 10 and 170 degrees. Angles within 10 degrees of
    /// horizontal on the right snap to 10, past 170 on either side snap to 170, and any other
    /// downward touch leaves the aim unchanged. A touch 1 right and 0.05 up (about 3 degrees) aims
    /// at 10 degrees; a touch 5 degrees below the horizon on the right also aims at 10.
    /// </summary>
    private void SetShooterDirection(Vector3 touchPos, Vector3 startPos)
    {
        float angle = Mathf.Rad2Deg * Mathf.Atan2(touchPos.y - startPos.y, touchPos.x - startPos.x);
        if (Mathf.Abs(angle) < 10)
        {
            angle = 10;
        }
        if (Mathf.Abs(angle) > 170)
        {
            angle = 170;
        }
		if (angle < 0)
		{
			return;
		}

        shooterDirection = new Vector3(Mathf.Cos(Mathf.Deg2Rad * angle), Mathf.Sin(Mathf.Deg2Rad * angle), 0f);
    }

    /// <summary>
    /// Traces the flight for a normal board in steps of half a row. Each step's world point goes
    /// into movePaths and the cell under it, clamped to the board width, into path, so both lists
    /// stay index-aligned. A wall crossing snaps the point to the wall, mirrors x and records a
    /// bounce. Tracing stops on a collision, near the grid's top or after more than 20 bounces. The
    /// destination is the last traced cell that is valid and empty or honeycomb; flight points for
    /// cells after it are trimmed.
    /// </summary>
    private void SetDestPosition(BubbleHandler _shooter)
    {
        reflectCount = 0;
        movePaths.Clear();
        bounceSound.Clear();

        Vector3 startPos = _shooter.transform.position;
        Vector3 moveVector = shooterDirection;

        List<Point> path = new List<Point>();
        while (true)
        {
            Vector3 endPos = startPos + moveVector * (Coordinate.sizeY / 2);
            bool isLast = false;
            // Reaching half a row below the grid's origin ends the trace.
            if (grid.gameObject.transform.position.y - Coordinate.sizeY / 2 <= startPos.y)
            {
                isLast = true;
            }
            else
            {
                Vector3 intersecX1 = Coordinate.GetIntersectPoint(startPos, endPos, new Vector3(minX, -10f), new Vector3(minX, 200f, 0f));
                Vector3 intersecX2 = Coordinate.GetIntersectPoint(startPos, endPos, new Vector3(maxX, -10f), new Vector3(maxX, 200f, 0f));

                // GetIntersectPoint returns Vector3.zero when there is no crossing; the
                // check against startPos keeps a point that already sits on the wall from
                // reflecting twice.
                if (startPos != intersecX1 && intersecX1 != Vector3.zero)
                {
                    if (IsCollidingBubble(startPos, endPos))
                    {
                        isLast = true;
                    }

                    endPos = intersecX1;
                    moveVector = Vector3.Reflect(moveVector, new Vector3(1f, 0f, 0f).normalized);
                    reflectCount++;

                    bounceSound.Add(movePaths.Count);
                }
                else if (startPos != intersecX2 && intersecX2 != Vector3.zero)
                {
                    if (IsCollidingBubble(startPos, endPos))
                    {
                        isLast = true;
                    }

                    endPos = intersecX2;
                    moveVector = Vector3.Reflect(moveVector, new Vector3(1f, 0f, 0f).normalized);
                    bounceSound.Add(movePaths.Count);
                    reflectCount++;
                }

                if (IsCollidingBubble(startPos, endPos))
                {
                    isLast = true;
                }
            }

            if (isLast || reflectCount > 20)
            {
                for (int i = path.Count - 1; i >= 0; --i)
                {
                    if (grid.IsValidPoint(path[i].x, path[i].y) && (grid.Get(path[i]) == null || grid.Get(path[i]).bubbleInfo.t == (int)BubbleType.HoneyComb))
                    {
                        parkingStateInfo.destPoint = path[i];
                        break;
                    }
                    else
                    {
                        movePaths.RemoveAt(i);
                    }
                }

                // The impact point sits half a row past the destination cell's centre along the
                // final direction; BounceBubbles pushes from it.
                parkingStateInfo.destPosition = grid.transform.position + Coordinate.PuzzleToWorld(parkingStateInfo.destPoint) + moveVector * (Coordinate.sizeY / 2);
                return;
            }

            startPos = endPos;
            movePaths.Add(startPos);
            var slot = Coordinate.WorldToPuzzle(grid.transform.InverseTransformPoint(startPos));
            if (slot.x < 0)
            {
                slot.x = 0;
            }

            // Even rows allow x up to gridWidth - 1 and odd rows one less: with width 11, 0 to 10
            // and 0 to 9.
            if (slot.y % 2 == 0 && slot.x > Coordinate.gridWidth - 1)
            {
                slot.x = Coordinate.gridWidth - 1;
            }
            if (slot.y % 2 != 0 && slot.x > Coordinate.gridWidth - 2)
            {
                slot.x = Coordinate.gridWidth - 2;
            }
            path.Add(slot);
        }
    }

    /// <summary>
    /// Lays out guide dots two-thirds of a unit apart along the aim, reflecting at the walls, until
    /// a collision, the grid top or the dot pool runs out. Rockets never bounce, stopping at the
    /// first wall or past a reach set by the grid's distance from its parent. Tracing, guide area
    /// and dot display are only refreshed when the aim has changed since the last call, which also
    /// resets touchTime and shifts the stored directions.
    /// </summary>
    private void DirectionMove(BubbleHandler _shooter)
    {
        Vector3 delta = Vector3.Normalize(shooterDirection);
        delta *= (2f / 3f);
        Vector3 startPos = _shooter.gameObject.transform.position + Vector3.back;

        bool isNextDestroy = false;
        float gridDistance = (grid.gameObject.transform.position.y - grid.transform.parent.position.y) / Coordinate.sizeY;
        int i = 0;
        for (; i < directions.Count; i++)
        {
            Vector3 endPos = startPos + delta;
            bool isLast = false;
            if (grid.gameObject.transform.position.y + Coordinate.sizeY < endPos.y)
            {
                isNextDestroy = true;
            }
            else
            {
                Vector3 intersecX1 = Coordinate.GetIntersectPoint(startPos, endPos, new Vector3(minX, -100f, 0f), new Vector3(minX, 200f, 0f));
                Vector3 intersecX2 = Coordinate.GetIntersectPoint(startPos, endPos, new Vector3(maxX, -100f, 0f), new Vector3(maxX, 200f, 0f));

                // A wall hit spends one dot on the contact point; the i++ here and i-- below
                // cancel, so the loop's own increment moves on to the next dot.
                if (startPos != intersecX1 && intersecX1 != Vector3.zero)
                {
                    if (IsCollidingBubble(startPos, endPos) || _shooter.bubbleInfo.t == (int)BubbleType.Rocket)
                    {
                        break;
                    }

                    startPos = intersecX1;
                    delta = Vector3.Reflect(delta, new Vector3(1f, 0f, 0f).normalized);
                    isLast = true;

                    directions[i].transform.position = intersecX1;
                    i++;
                }
                else if (startPos != intersecX2 && intersecX2 != Vector3.zero)
                {
                    if (IsCollidingBubble(startPos, endPos) || _shooter.bubbleInfo.t == (int)BubbleType.Rocket)
                    {
                        break;
                    }

                    startPos = intersecX2;
                    delta = Vector3.Reflect(delta, new Vector3(1f, 0f, 0f).normalized);
                    isLast = true;

                    directions[i].transform.position = intersecX2;
                    i++;
                }
            }

            if (IsRocketBubble(_shooter.bubbleInfo.t))
            {
                if (gridDistance > 2.5f && grid.gameObject.transform.position.y - Coordinate.sizeY * (gridDistance - 2f) < endPos.y)
                {
                    break;
                }
                if (grid.gameObject.transform.position.y + Coordinate.sizeY < endPos.y)
                {
                    break;
                }
            }
            else if (IsCollidingBubble(startPos, endPos) || isNextDestroy)
            {
                break;
            }

            if (isLast)
            {
                i--;
            }
            else
            {
                directions[i].transform.position = endPos;
                startPos = endPos;
            }
        }

        if (shooterDirection == prevShooterDirection)
        {
            return;
        }
        
        touchTime = 0;
        prev2ShooterDirection = prevShooterDirection;
        prevShooterDirection = shooterDirection;

        // The count stops one short of the dots placed.
        directionCount = Mathf.Max(i - 1, 0);

        SetDestPosition(_shooter);
        ShowGuideArea(parkingStateInfo.destPoint, _shooter);
        GuideAreaActive(true);
        DirectionActive(true, _shooter);
    }

    /// <summary>
    /// Traces the flight inside the spinner's box. Side walls mirror x and the top mirrors y, each
    /// time moving the start one step off the wall, and the last wall hit, its position and the
    /// final direction are kept for Rotate. A bottom hit sets the count to 20 and the increment
    /// takes it past the limit, so the trace stops without a new destination and CoShoot discards
    /// the shot.
    /// </summary>
    private void SetDestPositionForSpinner(BubbleHandler _shooter)
    {
        reflectCount = 0;
        movePaths.Clear();
        bounceSound.Clear();

        Vector3 startPos = _shooter.transform.position;
        Vector3 moveVector = Vector3.Normalize(shooterDirection);
        moveVector *= Coordinate.sizeX * 2 / 3;
        List<Point> path = new List<Point>();

        parkingStateInfo.wall = ParkingStateInfo.WALL.BOTTOM;
        parkingStateInfo.hitWallPos = startPos;

        while (true)
        {
            Vector3 endPos = startPos + moveVector * (Coordinate.sizeY / 2);
            bool isLast = false;

            if (endPos.x <= minX || endPos.x >= maxX)
            {
                if (endPos.x <= minX)
                {
                    float xLength = endPos.x - startPos.x;
                    float yLength = endPos.y - startPos.y;
                    // Wall point by interpolation: from (0,0) towards (-6,3) with minX -5, the
                    // slope is -0.5 and the crossing is at (-5, 2.5).
                    float newY = (yLength / xLength) * (minX - startPos.x) + startPos.y;
                    endPos = new Vector3(minX, newY, startPos.z);
                    parkingStateInfo.wall = ParkingStateInfo.WALL.LEFT;
                }
                else
                {
                    float xLength = endPos.x - startPos.x;
                    float yLength = endPos.y - startPos.y;
                    float newY = (yLength / xLength) * (maxX - startPos.x) + startPos.y;
                    endPos = new Vector3(maxX, newY, startPos.z);
                    parkingStateInfo.wall = ParkingStateInfo.WALL.RIGHT;
                }

                parkingStateInfo.hitWallPos = endPos;
                moveVector = Vector3.Reflect(moveVector, new Vector3(1f, 0f, 0f).normalized);
                reflectCount++;
                startPos = endPos + moveVector;

                bounceSound.Add(movePaths.Count);
                movePaths.Add(endPos);
            }
            else if (endPos.y <= minY || endPos.y >= maxY)
            {
                if (endPos.y <= minY)
                {
                    float xLength = (endPos.x - startPos.x);
                    float yLength = endPos.y - startPos.y;
                    float newX = ((minY - startPos.y) * xLength / yLength) + startPos.x;

                    endPos = new Vector3(newX, minY, startPos.z);
                    parkingStateInfo.wall = ParkingStateInfo.WALL.BOTTOM;
                    reflectCount = 20;
                }
                else
                {
                    float xLength = (endPos.x - startPos.x);
                    float yLength = endPos.y - startPos.y;
                    float newX = ((maxY - startPos.y) * xLength / yLength) + startPos.x;

                    endPos = new Vector3(newX, maxY, startPos.z);
                    parkingStateInfo.wall = ParkingStateInfo.WALL.TOP;
                }

                parkingStateInfo.hitWallPos = endPos;
                moveVector = Vector3.Reflect(moveVector, new Vector3(0f, 1f, 0f).normalized);
                reflectCount++;
                startPos = endPos + moveVector;

                bounceSound.Add(movePaths.Count);
                movePaths.Add(endPos);
            }

            if (IsCollidingBubble(startPos, endPos))
            {
                isLast = true;
            }

            if (reflectCount > 20)
            {
                break;
            }

            if (isLast)
            {
                parkingStateInfo.direction = moveVector;
                for (int i = path.Count - 1; i >= 0; --i)
                {
                    if (grid.IsValidPoint(path[i].x, path[i].y) && (grid.Get(path[i]) == null || grid.Get(path[i]).bubbleInfo.t == (int)BubbleType.HoneyComb))
                    {
                        parkingStateInfo.destPoint = path[i];
                        break;
                    }
                    else
                    {
                        movePaths.RemoveAt(i);
                    }
                }

                parkingStateInfo.destPosition = grid.transform.position + Coordinate.PuzzleToWorld(parkingStateInfo.destPoint) + moveVector * (Coordinate.sizeY / 2);
                return;
            }

            startPos = endPos;
            movePaths.Add(startPos);
            var slot = Coordinate.WorldToPuzzle(grid.transform.InverseTransformPoint(startPos));
            if (slot.x < 0)
            {
                slot.x = 0;
            }

            if (slot.y % 2 == 0 && slot.x > Coordinate.gridWidth - 1)
            {
                slot.x = Coordinate.gridWidth - 1;
            }
            if (slot.y % 2 != 0 && slot.x > Coordinate.gridWidth - 2)
            {
                slot.x = Coordinate.gridWidth - 2;
            }
            path.Add(slot);
        }
    }

    /// <summary>
    /// Spinner version of the guide layout with the same box bounces. Normal shots stop showing the
    /// guide area after two reflections, and a bottom hit pushes the count past 20, which also
    /// hides it. Rockets stop at the first wall.
    /// </summary>
    private void SpinnerDirectionMove(BubbleHandler _shooter)
    {
        Vector3 delta = Vector3.Normalize(shooterDirection);
        delta *= (2f / 3f);
        Vector3 startPos = _shooter.gameObject.transform.position + Vector3.back;

        bool isShowGuideArea = true;
        int guideReflectCount = 0;
        float gridDistance = (grid.gameObject.transform.position.y - grid.transform.parent.position.y) / Coordinate.sizeY;
        bool isNormalShooter = _shooter.bubbleInfo.t == (int)BubbleType.Normal;

        int i = 0;
        for (int max = directions.Count; i < max; i++)
        {
            Vector3 endPos = startPos + delta;

            if (endPos.x <= minX || endPos.x >= maxX)
            {
                if (endPos.x <= minX)
                {
                    float xLength = endPos.x - startPos.x;
                    float yLength = endPos.y - startPos.y;
                    float newY = (yLength / xLength) * (minX - startPos.x) + startPos.y;
                    endPos = new Vector3(minX, newY, startPos.z);
                }
                else
                {
                    float xLength = endPos.x - startPos.x;
                    float yLength = endPos.y - startPos.y;
                    float newY = (yLength / xLength) * (maxX - startPos.x) + startPos.y;
                    endPos = new Vector3(maxX, newY, startPos.z);
                }

                delta = Vector3.Reflect(delta, new Vector3(1f, 0f, 0f).normalized);
                guideReflectCount++;

                directions[i++].transform.position = endPos;
                startPos = endPos + delta;

                if (IsRocketBubble(_shooter.bubbleInfo.t))
                {
                    break;
                }
            }
            else if (endPos.y <= minY || endPos.y >= maxY)
            {
                if (endPos.y <= minY)
                {
                    float xLength = (endPos.x - startPos.x);
                    float yLength = endPos.y - startPos.y;
                    float newX = ((minY - startPos.y) * xLength / yLength) + startPos.x;

                    endPos = new Vector3(newX, minY, startPos.z);
                    guideReflectCount = 20;
                }
                else
                {
                    float xLength = (endPos.x - startPos.x);
                    float yLength = endPos.y - startPos.y;
                    float newX = ((maxY - startPos.y) * xLength / yLength) + startPos.x;

                    endPos = new Vector3(newX, maxY, startPos.z);
                }

                delta = Vector3.Reflect(delta, new Vector3(0f, 1f, 0f).normalized);
                guideReflectCount++;

                directions[i++].transform.position = endPos;
                startPos = endPos + delta;
            }

            if (IsRocketBubble(_shooter.bubbleInfo.t))
            {
                if (guideReflectCount > 0)
                {
                    break;
                }
            }
            else if (IsCollidingBubble(startPos, endPos))
            {
                break;
            }
            else if (isNormalShooter && guideReflectCount >= 2)
            {
                isShowGuideArea = false;
                break;
            }
            else if (guideReflectCount > 20)
            {
                isShowGuideArea = false;
                break;
            }

            if (i < max)
            {
                directions[i].transform.position = (endPos);
            }

            startPos = endPos;
        }

        if (shooterDirection == prevShooterDirection)
        {
            return;
        }

        touchTime = 0;
        prev2ShooterDirection = prevShooterDirection;
        prevShooterDirection = shooterDirection;

        directionCount = Mathf.Max(i - 1, 0);
        SetDestPositionForSpinner(_shooter);
        DirectionActive(true, _shooter);
        if (isShowGuideArea)
        {
            ShowGuideArea(parkingStateInfo.destPoint, _shooter);
            GuideAreaActive(true);
        }
        else
        {
            GuideAreaActive(false);
        }
    }

    /// <summary>
    /// Angle in degrees between two unit vectors: 80 and 95 degree aims are 15 apart.
    /// </summary>
    private float GetAngle(Vector3 direction1, Vector3 direction2)
    {
        return Mathf.Acos(Vector3.Dot(direction1, direction2)) * Mathf.Rad2Deg;
    }

    /// <summary>
    /// Decides how far the spinner turns after a shot: the angle between the shot's final direction
    /// and the line from the hit point to the spinner centre, signed by which wall was hit. Angles
    /// of 2 degrees or less are doubled. Any rotation still running is stopped before the new one
    /// starts.
    /// </summary>
    private float Rotate(Vector3 hitWallPos, Vector3 normalize)
    {
        float angle = 0f;
        normalize.Normalize();
        hitWallPos = new Vector3(spinnerCenter.transform.position.x - hitWallPos.x, spinnerCenter.transform.position.y - hitWallPos.y);
        hitWallPos.Normalize();
        angle = Mathf.Acos(Vector3.Dot(normalize, hitWallPos)) * Mathf.Rad2Deg;

        Vector3 dot = normalize - hitWallPos;
        switch(parkingStateInfo.wall)
        {
            case ParkingStateInfo.WALL.BOTTOM:
                if(dot.x < 0)
                {
                    angle = angle * -1f;
                }
                break;
            case ParkingStateInfo.WALL.TOP:
                if (dot.x > 0)
                {
                    angle = angle * -1f;
                }
                break;
            case ParkingStateInfo.WALL.LEFT:
                if (dot.y > 0)
                {
                    angle = angle * -1f;
                }
                break;
            case ParkingStateInfo.WALL.RIGHT:
                if (dot.y < 0)
                {
                    angle = angle * -1f;
                }
                break;
        }

        if (Mathf.Abs(angle) <= 2f)
        {
            angle = angle * 2f;
        }

        if (rotateCoroutine != null)
        {
            StopCoroutine(rotateCoroutine);
        }

        rotateCoroutine = CoRotate(angle);
        StartCoroutine(rotateCoroutine);

        return angle;
    }

    /// <summary>
    /// Eases the spinner over two seconds. With speedUpTime 0, as CoRotate passes, the curve is 1 -
    /// (1 - t)^3, so after one second 87.5 percent of the turn is done. It snaps to the end within
    /// 0.005 degrees, skips NaN or infinite angles and returns true when finished.
    /// </summary>
    private bool UpdateRotation(float initialAngle, float totalRotation, float initialTime, float speedUpTime)
    {
        float t = Mathf.Clamp01((Time.time - initialTime) / 2f);

        // To accomplish equal start and end angles we will have to normalize our progress...
        float tweenLength = speedUpTime / 2f;
        float halfTime = 1f - tweenLength;
        float offset = (t - tweenLength) / halfTime;
        t = 1f - Mathf.Pow(1f - offset, 3f);
        t = t * halfTime + tweenLength;
        float newAngle = initialAngle + t * totalRotation;

        if (Mathf.Abs(newAngle - (initialAngle + totalRotation)) < 0.005f)
        {
            newAngle = initialAngle + totalRotation;
            t = 1f;
        }

        if (!float.IsNaN(newAngle) && !float.IsInfinity(newAngle))
        {
            spinnerCenter.transform.rotation = Quaternion.Euler(0, 0, newAngle);
        }

        return t >= 1f;
    }

    /// <summary>
    /// Scales the turn by 54 over the bubbles left, kept between 1 and 11: 54 or more bubbles turn
    /// at 1x, 18 at 3x, and 4 at the cap of 11. This local count hides the move-count field of the
    /// same name.
    /// </summary>
    private IEnumerator CoRotate(float rotation, System.Action callback = null)
    {
        int remainCount = grid.GetRemainBubbles().Count;

        float speed = Mathf.Max(1f, 54f / remainCount);
        speed = Mathf.Min(11f, speed);

        rotation = rotation * speed;

        float InitialAngle = spinnerCenter.transform.eulerAngles.z;
        float initialTime = Time.time;
        float centerTime = 0f;
        while (true)
        {
            if (UpdateRotation(InitialAngle, rotation, initialTime, centerTime))
            {
                break;
            }

            yield return null;
        }

        if (callback != null)
        {
            callback(); 
        }
    }

    /// <summary>
    /// Normal boards delegate to the grid. Spinner boards test a 0.1-radius circle at the segment's
    /// midpoint and count a hit for a collider whose object name contains "bubble" with a
    /// BubbleHandler in Stay that is not honeycomb.
    /// </summary>
    private bool IsCollidingBubble(Vector3 startPos, Vector3 endPos, float radius = 0.1f)
    {
        if(!isSpinner)
        {
            return grid.IsCollidingBubble(startPos, endPos);
        }

        BubbleHandler collisionBubble = null;
        var collidedBubbles = Physics2D.OverlapCircleAll((startPos + endPos) * 0.5f, radius);
        if (collidedBubbles.Length != 0)
        {
            for(int i = 0 ; i < collidedBubbles.Length; i ++)
            {
                if(collidedBubbles[i].gameObject != shooter && collidedBubbles[i].gameObject.name.Contains("bubble"))
                {
                    collisionBubble = collidedBubbles[i].gameObject.GetComponent<BubbleHandler>();
                    if (collisionBubble != null && collisionBubble.state == BubbleState.Stay && collisionBubble.bubbleInfo.t != (int)BubbleType.HoneyComb)
                    {
                        break;
                    }
                    else
                    {
                        collisionBubble = null;
                    }
                }
            }
        }

        if (collisionBubble != null)
        {
            return true;
        }

        return false;
    }


    /// <summary>
    /// Highlights the cells an item shot would affect at point: lightning the whole row, starting
    /// one column left of the grid; bomb two rings; rocket the aim line; rainbow touching copy and
    /// spike-turning bubbles plus the floods of touching colour bubbles. Normal shots get no cells,
    /// so every marker is pooled. Markers are trimmed from the front, reused by index or created,
    /// and shown filled or empty by whether the cell holds a bubble.
    /// </summary>
    private void ShowGuideArea(Point point, BubbleHandler _shooter)
    {
        Bubble info = _shooter.bubbleInfo;
        List<Point> guideAreaPoints = new List<Point>();
        if (info.t == (int)BubbleType.Lightning)
        {
            for (var x = -1; x < Coordinate.gridWidth; ++x)
            {
                guideAreaPoints.Add(new Point(x, point.y));
            }
        }
        else if (info.t == (int)BubbleType.Bomb)
        {
            guideAreaPoints = Coordinate.GetNeighbor2Points(point, 2);
        }
        else if (info.t == (int)BubbleType.Rocket)
        {
            guideAreaPoints = GetRocketArea();
        }
        else if (info.t == (int)BubbleType.Rainbow)
        {
            List<Point> neighborPoints = Coordinate.GetNeighborPoints(point);
            List<List<BubbleHandler>> hintGenerations = new List<List<BubbleHandler>>();

            for (int i = 0; i < neighborPoints.Count; ++i)
            {
                var neighborBubble = grid.Get(neighborPoints[i]);
                if (neighborBubble == null)
                {
                    continue;
                }

                if (neighborBubble.bubbleInfo.t == (int)BubbleType.Copy)
                {
                    guideAreaPoints.Add(neighborPoints[i]);
                }
                else if (IsAroundMatchBubble(neighborBubble.bubbleInfo.t))
                {
                    guideAreaPoints.Add(neighborPoints[i]);
                }
                else if (IsColorType(neighborBubble.bubbleInfo.t))
                {
                    hintGenerations.AddRange(GetColorTypeStepMatchBubbles(false, neighborBubble, 0));
                }
            }

            for (int i = 0, max = hintGenerations.Count; i < max; ++i)
            {
                for (int j = 0, max2 = hintGenerations[i].Count; j < max2; ++j)
                {
                    guideAreaPoints.Add(new Point(hintGenerations[i][j].bubbleInfo.x, hintGenerations[i][j].bubbleInfo.y));
                }
            }
        }

        for (int i = guideAreaPoints.Count, max = guideAreas.Count; i < max; i++)
        {
            BMPool.Abandon(guideAreas[0].gameObject);
            guideAreas.RemoveAt(0);
        }

        for (int i = 0; i < guideAreaPoints.Count; i++)
        {
            BubbleHandler nextBubble = grid.Get(guideAreaPoints[i]);

            var viewPosition = Coordinate.PuzzleToWorld(guideAreaPoints[i]);
            GuideArea guideArea;
            if (guideAreas.Count <= i)
            {
                guideArea = BMPool.GetItem<GuideArea>("GuideArea", grid.transform);
                guideAreas.Add(guideArea);
            }
            else
            {
                guideArea = guideAreas[i];
            }
            guideArea.transform.localPosition = viewPosition + Vector3.back * 3;
            if (nextBubble != null)
            {
                guideArea.ShowGuideArea();
            }
            else
            {
                guideArea.ShowGuideAreaEmpty();
            }
            guideArea.transform.localScale = Vector3.one * Coordinate.sizeX;
        }
    }

    /// <summary>
    /// Picks remaining bubbles whose centres lie within 0.7 units of the line from the ready slot
    /// along the aim.
    /// </summary>
    private List<Point> GetRocketArea()
    {
        List<Point> rocketArea = new List<Point>();
        List<BubbleHandler> remainBubbles = grid.GetRemainBubbles();
        Vector3 altPoint;
        Vector3 Ppoint = currentPosition.transform.position;
        Vector3 tpoint = currentPosition.transform.position + shooterDirection * 20f;
        for (int i = 0, max = remainBubbles.Count; i < max; i++)
        {
            altPoint = remainBubbles[i].transform.position;
            if (CalcDistance(Ppoint, tpoint, altPoint) <= 0.7f)
            {
                rocketArea.Add(new Point(remainBubbles[i].bubbleInfo.x, remainBubbles[i].bubbleInfo.y));
            }
        }
        return rocketArea;
    }

    /// <summary>
    /// Distance from c to the line through a and b by Heron's formula: twice the triangle's area
    /// over the base. For a (0,0), b (4,0), c (2,3) the sides are 4, 3.61 and 3.61, the area 6 and
    /// the result 3.
    /// </summary>
    public float CalcDistance(Vector3 a, Vector3 b, Vector3 c)
    {
        float calc_a = Vector3.Distance(a, b);
        float calc_b = Vector3.Distance(b, c);
        float calc_c = Vector3.Distance(c, a);
        float calc_s = (calc_a + calc_b + calc_c) / 2f;
        float calc_ss = Mathf.Sqrt(calc_s * (calc_s - calc_a) * (calc_s - calc_b) * (calc_s - calc_c));
        return 2f * calc_ss / calc_a;
    }

    public BubbleHandler GetGridPointGameObject(Point point)
    {
        return grid.Get(point);
    }

    /// <summary>
    /// A point of (-1,-1) stands for the ready shooter, matching the cell given to rockets.
    /// </summary>
    public List<GameObject> GetGridPointsGameObject(Point[] points)
    {
        var ret = new List<GameObject>();

        for (int i = 0, max = points.Length; i < max; ++i)
        {
            if (points[i].x == -1 && points[i].y == -1)
            {
                ret.Add(shooter.gameObject);
            }
            else
            {
                ret.Add(grid.Get(points[i]).gameObject);
            }
        }

        return ret;
    }

    //Play State
    public void GameStart()
    {
        State = GAMESTATE.PLAY;
    }

    //Clear, Fail
    private void EndGame()
    {
        if (onPuzzleClear != null)
            onPuzzleClear(scoreInfo);
    }

    //게임 시작시에
    public void InitAddMove(int addMoveCount)
    {
        remainCount += addMoveCount;
        if (onRemainCount != null)
        {
            onRemainCount(remainCount);
        }
        if (onMoveLeft != null)
        {
            onMoveLeft(remainCount);
        }
    }

    /// <summary>
    /// Adds moves only while aiming, restoring queue slots the count had hidden: crossing from 0 to
    /// at least 1 creates the ready bubble and from under 2 to at least 2 the next, both by the
    /// start path. For example, 0 moves plus 5 brings both back. Visibility is then refreshed and
    /// the state returned to Stay.
    /// </summary>
    public void AddMove(int addMoveCount)
    {
        if (shooterState != ShooterState.Stay)
        {
            return;
        }

        int beforeMoveCount = remainCount;
        remainCount += addMoveCount;
        if (onRemainCount != null)
        {
            onRemainCount(remainCount);
        }
        if (onMoveLeft != null)
        {
            onMoveLeft(remainCount);
        }

        if (beforeMoveCount == 0 && remainCount > 0)
        {
            List<int> remainColor = grid.GetRemainColor(calculateColorLineCount);
            CreateShooter(true, remainColor, true);
        }
        if (beforeMoveCount < 2 && remainCount > 1)
        {
            List<int> remainColor = grid.GetRemainColor(calculateColorLineCount);
            CreateNextShooter(true, remainColor);
        }

        if (remainCount <= 0)
        {
            shooter.gameObject.SetActive(false);
        }
        else
        {
            shooter.gameObject.SetActive(true);
        }
        if (remainCount <= 1)
        {
            nextShooter.gameObject.SetActive(false);
        }
        else
        {
            nextShooter.gameObject.SetActive(true);
        }

        shooterState = ShooterState.Stay;
    }

    /// <summary>
    /// Resumes after a fail; enabledPump is cleared so CoPump can start again, and the idle pump
    /// becomes current.
    /// </summary>
    public void ContinueGame()
    {
        enabledPump = false;

        Pump = idlePump;
        State = GAMESTATE.PLAY;
        StopCoroutine("CoPump");
        StartCoroutine("CoPump");
    }

    /// <summary>
    /// Rotates the queue in one 0.3 s sequence, only while playing, aiming, unlocked, with no item
    /// loaded and an active next bubble. Next becomes ready; with a third bubble, third goes to
    /// next, fourth to third and the old ready bubble to the back; with only a fourth, it goes to
    /// next through the third slot; otherwise the two swap. The completion callback snaps ready and
    /// next to their slots and releases the lock.
    /// </summary>
    public void BallChange()
    {
        if (itemShooter != null)
        {
            return;
        }
        if (State != GAMESTATE.PLAY)
        {
            return;
        }
        if (shooterState != ShooterState.Stay || ballChangeState != BallChangeState.None || nextShooter == null || !nextShooter.gameObject.activeSelf)
        {
            return;
        }

        BMSoundHelper.Play("bubble_switch");

        ballChangeState = BallChangeState.Change;
        BubbleHandler child = shooter;
        Vector3[] paths2;
        Sequence childMoveSq = new Sequence(new SequenceParms()
            .OnComplete(() =>
                {
                    shooter.transform.position = currentPosition.transform.position;     
                    nextShooter.transform.position = nextPosition.transform.position;

                    ballChangeState = BallChangeState.None;
                }));

        shooter = nextShooter;

        paths2 = new Vector3[3];
        paths2[0] = nextPosition.transform.position;
        paths2[2] = currentPosition.transform.position;
        paths2[2].z = shooter.transform.position.z;
        paths2[1] = (paths2[0] + paths2[2])*0.5f + new Vector3(0.2f,0.2f);
        childMoveSq.Insert(0f, HOTween.To(shooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(paths2, PathType.Curved))));
        childMoveSq.Insert(0f, HOTween.To(shooter.gameObject.transform, 0.3f, "localScale", Vector3.one * Coordinate.sizeX));

        if (thirdShooter != null && thirdShooter.gameObject.activeSelf)
        {
            nextShooter = thirdShooter;
            paths2 = new Vector3[3];
            paths2[0] = thirdPosition.transform.position;
            paths2[2] = nextPosition.transform.position;
            paths2[1] = (paths2[0] + paths2[2])*0.5f + new Vector3(0.05f,-0.05f);
            childMoveSq.Insert(0f, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(paths2, PathType.Curved))));
            childMoveSq.Insert(0f, HOTween.To(nextShooter.gameObject.transform, 0.3f, "localScale", Vector3.one * Coordinate.sizeX * nextScale));

            thirdShooter = fourthShooter;
            paths2 = new Vector3[3];
            paths2[0] = fourthPosition.transform.position;
            paths2[2] = thirdPosition.transform.position;
            paths2[1] = (paths2[0] + paths2[2])*0.5f + new Vector3(-0.05f,-0.05f);
            childMoveSq.Insert(0f, HOTween.To(thirdShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(paths2, PathType.Curved))));
            childMoveSq.Insert(0f, HOTween.To(thirdShooter.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX * thirdScale)));

            fourthShooter = child;
            paths2 = new Vector3[3];
            paths2[0] = currentPosition.transform.position;
            paths2[2] = fourthPosition.transform.position;
            paths2[1] = (paths2[0] + paths2[2])*0.5f + new Vector3(-0.2f,0.2f);
            childMoveSq.Insert(0f, HOTween.To(fourthShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(paths2, PathType.Curved))));
            childMoveSq.Insert(0f, HOTween.To(fourthShooter.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX * fourthScale)));
        }
        else if (fourthShooter != null && fourthShooter.gameObject.activeSelf)
        {
            nextShooter = fourthShooter;
            paths2 = new Vector3[3];
            paths2[0] = fourthPosition.transform.position;
            paths2[2] = nextPosition.transform.position;
            paths2[1] = thirdPosition.transform.position;
            childMoveSq.Insert(0f, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(paths2, PathType.Curved))));
            childMoveSq.Insert(0f, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX * nextScale)));

            fourthShooter = child;
            paths2 = new Vector3[3];
            paths2[0] = currentPosition.transform.position;
            paths2[2] = fourthPosition.transform.position;
            paths2[1] = (paths2[0] + paths2[2])*0.5f + new Vector3(-0.2f,0.2f);
            childMoveSq.Insert(0f, HOTween.To(fourthShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(paths2, PathType.Curved))));
            childMoveSq.Insert(0f, HOTween.To(fourthShooter.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX * fourthScale)));
        }
        else
        {
            nextShooter = child;
            paths2 = new Vector3[3];
            paths2[0] = currentPosition.transform.position;
            paths2[2] = nextPosition.transform.position;
            paths2[1] = (paths2[0] + paths2[2])*0.5f + new Vector3(-0.2f,-0.2f);
            childMoveSq.Insert(0f, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("position", new PlugVector3Path(paths2, PathType.Curved))));
            childMoveSq.Insert(0f, HOTween.To(nextShooter.gameObject.transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX * nextScale)));
        }
        
        childMoveSq.Play();

        SetReadyEffect(shooter, true);
        SetReadyEffect(nextShooter, false);
        if (thirdShooter != null && thirdShooter.gameObject.activeSelf)
        {
            SetReadyEffect(thirdShooter, false);
        }
        if (fourthShooter != null && fourthShooter.gameObject.activeSelf)
        {
            SetReadyEffect(fourthShooter, false);
        }

        if (onItemReset != null)
        {
            onItemReset();
        }
    }

    /// <summary>
    /// Turns the ready effect on or off: item and bomb bubbles use their etc object, rockets their
    /// animator object, other types nothing.
    /// </summary>
    private void SetReadyEffect(BubbleHandler bubble, bool isActive)
    {
        if (IsItemBubble(bubble.bubbleInfo.t))
        {
            bubble.etc.SetActive(isActive);
        }
        else if (IsBombBubble(bubble.bubbleInfo.t))
        {
            bubble.etc.SetActive(isActive);
        }
        else if (IsRocketBubble(bubble.bubbleInfo.t))
        {
            bubble.animator.gameObject.SetActive(isActive);
        }
    }

    /// <summary>
    /// Removes the item bubble and restores the queue from the data CreateItemShooter saved, each
    /// slot reappearing at its own scale. The ready bubble's appear animation releases the lock.
    /// </summary>
    public void ItemCancel()
    {
        if (ballChangeState != BallChangeState.None)
        {
            return;
        }

        ballChangeState = BallChangeState.Change;
        if (itemShooter != null)
        {
            BMPool.Abandon(itemShooter.gameObject);
            itemShooter = null;
        }

        if (shooter != null)
        {
            shooter.gameObject.SetActive(true);
            shooter.SetData(shooterBubble, BubbleState.Stay);
            StartCoroutine(shooter.CoAppearBubble(() =>
            {
                ballChangeState = BallChangeState.None;
            }, 1f));
        }
        if (nextShooter != null)
        {
            nextShooter.gameObject.SetActive(true);
            nextShooter.SetData(nextShooterBubble, BubbleState.Stay);
            StartCoroutine(nextShooter.CoAppearBubble(null, nextScale));
        }
        if (thirdShooter != null)
        {
            thirdShooter.gameObject.SetActive(true);
            thirdShooter.SetData(thirdShooterBubble, BubbleState.Stay);
            StartCoroutine(thirdShooter.CoAppearBubble(null, thirdScale));
        }
        if (fourthShooter != null)
        {
            fourthShooter.gameObject.SetActive(true);
            fourthShooter.SetData(fourthShooterBubble, BubbleState.Stay);
            StartCoroutine(fourthShooter.CoAppearBubble(null, fourthScale));
        }

        btnCancel.SetActive(false);
        itemForm.SetActive(true);

        SetReadyEffect(shooter, true);
        if (nextShooter != null && nextShooter.gameObject.activeSelf)
        {
            SetReadyEffect(nextShooter, false);
        }
        if (thirdShooter != null && thirdShooter.gameObject.activeSelf)
        {
            SetReadyEffect(thirdShooter, false);
        }
        if (fourthShooter != null && fourthShooter.gameObject.activeSelf)
        {
            SetReadyEffect(fourthShooter, false);
        }

        //remainCount이 1일때 firstShooter에 보석이 없을 수 있으니까 체크.
        CheckRemainShooter();
    }

    /// <summary>
    /// Takes the cost of the loaded item and returns true if there is one. Bomb and rocket use up a
    /// held booster by resetting its gauge, and otherwise take one from the Wallet. Lightning and
    /// rainbow always take from the Wallet except on level 18 and the rainbow tutorial level
    /// respectively. No loaded item returns false.
    /// </summary>
    private bool UseItem()
    {
        if (CurrentItemType() == (int)BubbleType.Bomb)
        {
            if (hasBombBubble)
            {
                scoreInfo.dropCount = 0;
                bombComboProgress.InitGauge();

                return true;
            }
            Wallet.Use("bomb", 1);
            Wallet.Save();

            return true;
        }
        else if (CurrentItemType() == (int)BubbleType.Lightning)
        {
            if (currentLevel.levelNumber != 18)
            {
                Wallet.Use("lightning", 1);
                Wallet.Save();
            }

            return true;
        }
        else if (CurrentItemType() == (int)BubbleType.Rainbow)
        {
            if (currentLevel.levelNumber != Director.unlockRainbowItem - 1)
            {
                Wallet.Use("rainbow", 1);
                Wallet.Save();
            }

            return true;
        }
        else if (CurrentItemType() == (int)BubbleType.Rocket)
        {
            if (hasRocketBubble)
            {
                rocketComboProgress.InitGauge();

                return true;
            }
            Wallet.Use("rocket", 1);
            Wallet.Save();

            return true;
        }

        return false;
    }

    /// <summary>
    /// Loads a bomb item only while aiming; the state is None during creation and returns to Stay.
    /// The rocket, lightning and rainbow versions below do the same.
    /// </summary>
    public void BallBomb(bool isActiveCancle = true)
    {
        if (shooterState != ShooterState.Stay)
        {
            return;
        }

        shooterState = ShooterState.None;
        Data.Bubble info = new Data.Bubble();
        info.t = (int)BubbleType.Bomb;
        CreateItemShooter(info, isActiveCancle);

        shooterState = ShooterState.Stay;
    }

    public void BallRocket(bool isActiveCancle = true)
    {
        if (shooterState != ShooterState.Stay)
        {
            return;
        }

        shooterState = ShooterState.None;
        Data.Bubble info = new Data.Bubble();
        info.t = (int)BubbleType.Rocket;
        CreateItemShooter(info, isActiveCancle);

        shooterState = ShooterState.Stay;
    }

    public void BallLightning(bool isActiveCancle = true)
    {
        if (shooterState != ShooterState.Stay)
        {
            return;
        }

        shooterState = ShooterState.None;
        Data.Bubble info = new Data.Bubble();
        info.t = (int)BubbleType.Lightning;
        CreateItemShooter(info, isActiveCancle);

        shooterState = ShooterState.Stay;
    }

    public void BallRainbow(bool isActiveCancle = true)
    {
        if (shooterState != ShooterState.Stay)
        {
            return;
        }

        shooterState = ShooterState.None;
        Data.Bubble info = new Data.Bubble();
        info.t = (int)BubbleType.Rainbow;
        CreateItemShooter(info, isActiveCancle);

        shooterState = ShooterState.Stay;
    }

    /// <summary>
    /// Zero means no item is loaded.
    /// </summary>
    public int CurrentItemType()
    {
        if (itemShooter == null)
        {
            return 0;
        }
        return itemShooter.bubbleInfo.t;
    }

    /// <summary>
    /// Hides the aim guide if it is showing.
    /// </summary>
    public void SetAimDisable()
    {
        if (directions[0].activeSelf)
        {
            DirectionActive(false);
            GuideAreaActive(false);
        }
    }

    /// <summary>
    /// Clears a cell with no score: bubble, cover and creator leave the grid at once and each plays
    /// a normal match animation in the units-digit colour before being pooled.
    /// </summary>
    public void DestroyByWall(int x, int y)
    {
        var bubble = grid.Get(x, y);
        var cover = grid.GetCover(x, y);
        var creator = grid.GetCreator(x, y);
        
        grid.Destroy(x, y);
        grid.DestroyCover(x, y);
        grid.DestroyCreator(x, y);

        if (bubble != null)
        {
            StartCoroutine(bubble.CoAnimationMatch(BubbleType.Normal, 0, 0, false, bubble.bubbleInfo.c % 10, (handler, _score) =>
            {
                if (handler != null)
                {
                    BMPool.Abandon(handler.gameObject);
                }
            }));
        }

        if (cover != null)
        {
            StartCoroutine(cover.CoAnimationMatch(BubbleType.Normal, 0, 0, false, bubble.bubbleInfo.c % 10, (handler, _score) =>
            {
                if (handler != null)
                {
                    BMPool.Abandon(handler.gameObject);
                }
            }));
        }

        if (creator != null)
        {
            StartCoroutine(creator.CoAnimationMatch(BubbleType.Normal, 0, 0, false, bubble.bubbleInfo.c % 10, (handler, _score) =>
            {
                if (handler != null)
                {
                    BMPool.Abandon(handler.gameObject);
                }
            }));
        }
    }

}
