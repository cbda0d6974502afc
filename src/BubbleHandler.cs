/*
 * Drives the look and the pop, drop and change effects of one bubble object from a Data.Bubble
 * record. SetData stores the record and calls DoDataExchange, which first tears down whatever an
 * earlier use left behind (child effects, animator, tail, sprite tints and transforms). It then
 * chooses one setup routine by comparing bubbleInfo.t with BubbleType values, and those routines
 * fill sprite names from the lookup tables or attach children fetched from BMPool; scores come
 * from BubbleScore last. Most CoAnimation* coroutines wait an offset, play an effect, show a
 * floating score and, after the frame ends, hand the bubble and its score to a callback. OnDisable
 * runs the same teardown so a later SetData starts clean, and Update keeps bubbles turned against
 * the spinner center while Coordinate.PC reports spinner mode.
 */
using System.Collections;
using System.Collections.Generic;
using PriveLio.Diagnostics;
using Holoville.HOTween;
using Holoville.HOTween.Plugins;
using Holoville.HOTween.Plugins.Core;
using UnityEngine;

public class BubbleHandler : BMRecycler
{
    /// <summary>
    /// Sprite names for kinds whose look is one fixed sprite. The fallback branch of DoDataExchange
    /// and many Set* and CoChange* methods index it with bubbleInfo.t cast to BubbleType.
    /// Dictionary's indexer throws KeyNotFoundException for a missing key, so any kind that reaches
    /// those paths must be listed here.
    /// </summary>
    private Dictionary<BubbleType, string> _bubbleName = new Dictionary<BubbleType, string>()
    {
        { BubbleType.Carrot, "bbl_carrot" },
        { BubbleType.Lego, "bbl_lego" },
        { BubbleType.Copy, "bbl_copy" },
        { BubbleType.Spike, "bbl_spike_pink" },
        { BubbleType.Morph, "bbl_morph" },
        { BubbleType.Lightning, "icon_lightning" },
        { BubbleType.Bomb, "booster_bomb" },
        { BubbleType.Rainbow, "icon_rainbow" },
        { BubbleType.Rocket, "icon_rocket" },
        { BubbleType.Honey, "bbl_honey" },
        { BubbleType.Cloud, "bbl_cloud" },
        { BubbleType.SpikeEnable, "bbl_sleepyspike" },
        { BubbleType.SpikeDisable, "bbl_sleepingspike" },
        { BubbleType.Plus, "bbl_plus" },
        { BubbleType.Minus, "bbl_minus" },
        { BubbleType.Paint, "bbl_paint" },
        { BubbleType.WaterBomb, "bbl_waterbomb" },
        { BubbleType.Waterballoon, "bbl_waterballoon" },
        { BubbleType.Beachball, "bbl_beachball" },
        { BubbleType.Rope, "bbl_rope" },
        { BubbleType.FrogOpen, "bbl_frog_open" },
        { BubbleType.FrogClose, "bbl_frog_close" },
        { BubbleType.Leaves, "bbl_leaves" },
        { BubbleType.Wing, "img_wing" },
        { BubbleType.PlusTurn, "bbl_plus_turn" },
        { BubbleType.MinusTurn, "bbl_minus_turn" },
        { BubbleType.Bee, "creator_bee" },
        { BubbleType.Ladybird, "creator_ladybird" }
    };

    private Dictionary<BubbleType, Vector3> _animatorPosition = new Dictionary<BubbleType, Vector3>()
    {
        { BubbleType.Lightning, new Vector3(-0.008f, -0.03f, -0.1f) },
        { BubbleType.Rocket, new Vector3(-0.003f, -0.036f, -0.1f) },
        { BubbleType.Rainbow, new Vector3(0.0f, 0.0f, -0.1f) },
        { BubbleType.Bomb, new Vector3(-0.003f, -0.036f, -0.1f) }
    };
    private Dictionary<BubbleType, Vector3> _animatorScale = new Dictionary<BubbleType, Vector3>()
    {
        { BubbleType.Lightning, new Vector3(1.0f, 1.0f, 1.0f) },
        { BubbleType.Rocket, new Vector3(1.0f, 1.0f, 1.0f) },
        { BubbleType.Rainbow, new Vector3(1.0f, 1.0f, 1.0f) },
        { BubbleType.Bomb, new Vector3(1.0f, 1.0f, 1.0f) }
    };

    /// <summary>
    /// Indexed directly by c for single-digit values, and by the units digit for two-digit values
    /// in SetNormal. Valid indexes are 0 to 5. The c == 99 case is handled before any indexing and
    /// builds the name bubble_6 instead.
    /// </summary>
    private string[] bubbleName = new string[6] 
    { 
        "bbl_red"
        , "bbl_green"
        , "bbl_blue"
        , "bbl_yellow"
        , "bbl_purple"
        , "bbl_orange" 
    };

    private string[] bubbleName2 = new string[6]
    {
        "bbl_red_2"
        , "bbl_green_2"
        , "bbl_blue_2"
        , "bbl_yellow_2"
        , "bbl_purple_2"
        , "bbl_orange_2" 
    };

    /// <summary>
    /// Overlay drawn on sprite2 for two-digit c values, indexed by the tens digit. Example: c = 20
    /// shows bbl_red (units 0) on sprite with bbl_fusion_blue (tens 2) on sprite2.
    /// </summary>
    private string[] bubbleFusionName = new string[6] 
    { 
        "bbl_fusion_red"
        , "bbl_fusion_green"
        , "bbl_fusion_blue"
        , "bbl_fusion_yellow"
        , "bbl_fusion_purple"
        , "bbl_fusion_orange" 
    };

    /// <summary>
    /// Indexed directly by c in SetGhost. Its order differs from bubbleName after index 2, so the
    /// same c can name a different hue here (index 3 is bbl_ghost_orange here but bbl_yellow in
    /// bubbleName).
    /// </summary>
    private string[] bubbleGhostName = new string[6] 
    { 
        "bbl_ghost_red"
        , "bbl_ghost_green"
        , "bbl_ghost_blue"
        , "bbl_ghost_orange"
        , "bbl_ghost_pink"
        , "bbl_ghost_sky"
    };

    /// <summary>
    /// Indexed by c in SetWood, listed from highest suffix down: c = 0 shows bbl_wood03 and c = 2
    /// shows bbl_wood01. Any c outside 0 to 2 throws IndexOutOfRangeException.
    /// </summary>
    private string[] bubbleWoodName = new string[3]
    {
        "bbl_wood03"
        , "bbl_wood02"
        , "bbl_wood01"
    };

    /// <summary>
    /// Indexed by c in SetPinata: c = 0 shows bbl_pinata2 and c = 1 shows bbl_pinata1.
    /// </summary>
    private string[] bubblePinataName = new string[2]
    {
        "bbl_pinata2"
        , "bbl_pinata1"
    };

    /// <summary>
    /// Indexed by c in SetRubberDuck for values 0 to 4. The c == 99 case skips this table and uses
    /// duck_yellow with reduced alpha.
    /// </summary>
    private string[] bubbleRubberDuckName = new string[5]
    {
        "duck_red",
        "duck_green",
        "duck_blue",
        "duck_yellow",
        "duck_purple"
    };

    /// <summary>
    /// Record this bubble renders. SetData stores the reference. CoAnimationMatch,
    /// CoChangePaintBubble, CoChangeMorphBubble, CoChangeWaterballoonBubble and the spike, ghost,
    /// frog and plus/minus changers write its c or t field in place.
    /// </summary>
    public Data.Bubble bubbleInfo;

    /// <summary>
    /// Forced to Stay by SetData and at the end of CoFly. CoAnimationMatch picks the burning effect
    /// when it is BombMatch. OnCollisionEnter2D ignores wall hits unless it is Stay.
    /// </summary>
    public BubbleState state;
    
    /// <summary>
    /// Destroyed and cleared by InitBombObj on every reset.
    /// </summary>
    [HideInInspector] public tk2dSpriteAnimator spriteAnimator;

	/// <summary>
	/// Animator on a child fetched from BMPool by the rocket, spinner, wing, bee, ladybird, frog
	/// and sleepy-spike setups. It stays null for every other kind. InitAnimatorObj destroys its
	/// GameObject on reset, and GetAnimator hands it off instead.
	/// </summary>
	public Animator animator;

	public tk2dSprite sprite;

    public tk2dSprite sprite2;

	/// <summary>
	/// Inner sprite reset to local z +0.2. SetMorph, SetPlus, SetMinus and SetPaint show the c
	/// value's bubble sprite on it, inside the kind's frame on sprite.
	/// </summary>
	public tk2dSprite bubbleIn;

	/// <summary>
	/// DoDataExchange turns it on with radius 0.5 only in spinner mode and turns it off otherwise,
	/// so OnCollisionEnter2D can only fire in spinner mode.
	/// </summary>
	public CircleCollider2D collider;

	/// <summary>
	/// Created once by SetCopyShine and destroyed by InitCopyShineObj on the next reset.
	/// </summary>
	public CopyShineHandler copyShine;

    public ParticleSystem smokeParticle;

    public ParticleSystem cloudDeathParticle;

    public GameObject etc;

	public bool isComboBubble;

    /// <summary>
    /// Filled from BubbleScore.dropScore in DoDataExchange. CoAnimationDrop overwrites it with the
    /// score it reports, and GetDropScore returns it.
    /// </summary>
    public int dropScore;

    /// <summary>
    /// Filled from BubbleScore.matchScore in DoDataExchange. Each pop coroutine shows it and
    /// reports it only when it is above 0.
    /// </summary>
    public int matchScore;

    /// <summary>
    /// Set in DoDataExchange. It is -1 when c is above 9 and equal to c otherwise; for example c =
    /// 3 gives 3 and c = 20 gives -1.
    /// </summary>
    public int matchedColor;

    /// <summary>
    /// Update skips the rotation when this is "shooter", and OnCollisionEnter2D acts only when it
    /// is "bubble".
    /// </summary>
    public string objname;

    public BubbleHandler hitBubble;

    public float effectTime;

    /// <summary>
    /// Created by StartTail or StartShooterComboTail only when null, and destroyed by StopTail.
    /// HasTail tests it against null.
    /// </summary>
    private TailParticleHandler tailParticle;

    /// <summary>
    /// Captured in SetData. AnimationCopy, AnimationWood, AnimationPinata, AnimationIron and the
    /// crash coroutines spawn their effects under it, so SetData must run before any of them.
    /// </summary>
    private Transform parent;

    /// <summary>
    /// Copied from Coordinate.PC.isSpinner in SetData and cleared in OnEnable. It gates Update's
    /// rotation, the collider setup, the Lego tilt and whether CoAnimationDrop waits its offset.
    /// </summary>
    private bool isSpinner;
    /// <summary>
    /// Set true in DoDataExchange for the Spinner kind. It is cleared there only in spinner mode.
    /// While true, Update and OnCollisionEnter2D both return early.
    /// </summary>
    private bool isCenterBubble;
    
    /// <summary>
    /// Last spinnerCenter rotation.z that Update applied. DoDataExchange sets it to -1000, which
    /// lies outside the -1 to 1 range of a unit quaternion component, so the first Update after
    /// setup always applies a rotation.
    /// </summary>
    private float prevAngle;

    void OnEnable()
    {
        // Spinner mode is read again only in SetData, so a re-enabled bubble stays out of spinner
        // behaviour until SetData runs.
        isSpinner = false;
    }

    /// <summary>
    /// Completes and kills the looping cloud sequence and completes tweens on the three sprites and
    /// the transform. It then runs the same teardown as DoDataExchange, so no child effect,
    /// animator or tail survives into the next SetData.
    /// </summary>
    void OnDisable()
    {
        // The id matches the one CoCloudAnimation gives its looping sequence: this component's
        // instance id plus "Cloud".
        HOTween.Complete(GetInstanceID().ToString() + "Cloud");
        HOTween.Kill(GetInstanceID().ToString() + "Cloud");
        
        HOTween.Complete(sprite);
        HOTween.Complete(sprite2);
        HOTween.Complete(bubbleIn);
        HOTween.Complete(this.transform);
        
        InitBubble();
        StopTail();
    }

    void Update()
    {
        // Coordinate.PC is read on every later check, so a null skips the whole frame.
        if (Coordinate.PC == null)
        {
            return;
        }
        

        if (isCenterBubble == true)
        {
            return;
        }
        
        if (isSpinner == false)
        {
            return;
        }

        // Lego bubbles keep the fixed tilt that SetLego gave them.
        if (bubbleInfo.t == (int)BubbleType.Lego )
        {
            return;
        }

        if ( objname != "shooter" )
        {
            // The rotation is written only when the center's rotation.z differs from the value
            // applied last frame.
            if ( prevAngle != Coordinate.PC.spinnerCenter.transform.rotation.z )
            {
                prevAngle = Coordinate.PC.spinnerCenter.transform.rotation.z;
                this.transform.rotation = Quaternion.Euler(0,0,(-prevAngle) );    
            }    
        }
    }

    /// <summary>
    /// Binds a record and rebuilds the visuals. It reads spinner mode, captures the parent, sets
    /// state to Stay whatever _state is, runs DoDataExchange, and then plays a one-shot effect for
    /// the Copy, Wood and Pinata states. Any other _state changes nothing beyond the rebuild.
    /// </summary>
    public void SetData(Data.Bubble _bubbleInfo, BubbleState _state)
    {
        Debugger.Assert(_bubbleInfo != null, "BubbleHandler _bubbleInfo != null");

        Debugger.Assert(this.gameObject != null, string.Format("bubble is null", "(SetData)"));

        // When Coordinate.PC is null, isSpinner keeps its current value, which is false after
        // OnEnable.
        if (Coordinate.PC != null)
        {
            isSpinner = Coordinate.PC.isSpinner;    
        }

        if (this.gameObject == null)
        {
            return;
        }

        // Must be captured before the Copy, Wood and Pinata effects below, which spawn under
        // parent.
        parent = this.transform.parent;
        bubbleInfo = _bubbleInfo;
        state = BubbleState.Stay;
        DoDataExchange();

        #region override
        // _state is not stored. Only these three values make a difference, each playing a break
        // effect on the freshly rebuilt bubble.
        if (_state == BubbleState.Copy)
        {
            AnimationCopy();
        }
        else if (_state == BubbleState.Wood)
        {
            AnimationWood();
        }
        else if (_state == BubbleState.Pinata)
        {
            AnimationPinata();
        }
        #endregion
    }

    
    /// <summary>
    /// Rebuilds the look from bubbleInfo in a fixed order: teardown, collider setup, one setup
    /// branch chosen by bubbleInfo.t, a depth stagger for some kinds, then the scores and
    /// matchedColor. SetData calls it, and it can also be called directly to reapply a changed
    /// record.
    /// </summary>
    public void DoDataExchange()
    {
        // Teardown comes first. InitBubble hides every sprite and destroys attached children, so
        // each setup routine below only switches on what it uses.
        InitBubble();
        StopTail();

        // The collider radius is set here because other code may change it. Outside spinner mode
        // the collider stays off, so no collision callbacks arrive.
        if (isSpinner == true)
        {
            isCenterBubble = false;
            
            collider.radius = 0.5f;
            collider.enabled = true;
        }
        else
        {
            collider.enabled = false;
        }
        
        prevAngle = -1000.0f;

        // Each BubbleType value matches at most one branch. Kinds without their own branch (for
        // example Carrot, Copy, Leaves, PlusTurn, MinusTurn and Waterballoon) reach the final
        // else, which looks up _bubbleName and shows a single sprite.
        if (bubbleInfo.t == (int)BubbleType.Normal)
        {
            SetNormal();
        }
        else if (bubbleInfo.t == (int)BubbleType.Fusion)
        {
            SetFusion();
        }
        else if (bubbleInfo.t == (int)BubbleType.Ghost || bubbleInfo.t == (int)BubbleType.GhostSpike)
        {
            SetGhost();
        }
        else if (bubbleInfo.t == (int)BubbleType.Morph)
        {
            SetMorph();
        }
        else if (bubbleInfo.t == (int)BubbleType.Plus)
        {
            SetPlus();
        }
        else if (bubbleInfo.t == (int)BubbleType.Minus)
        {
            SetMinus();
        }
        else if (bubbleInfo.t == (int)BubbleType.Paint)
        {
            SetPaint();
        }
        else if (bubbleInfo.t == (int)BubbleType.Bomb)
        {
            SetBomb();
        }
        else if (bubbleInfo.t == (int)BubbleType.Rocket)
        {
            SetRocket();
        }
        else if (bubbleInfo.t == (int)BubbleType.Lightning)
        {
            SetLightning();
        }
        else if (bubbleInfo.t == (int)BubbleType.Rainbow)
        {
            SetRainbow();
        }
        else if (bubbleInfo.t == (int)BubbleType.Wood)
        {
            SetWood();
        }
        else if (bubbleInfo.t == (int)BubbleType.Beachball)
        {
            SetBeachball();
        }
        else if (bubbleInfo.t == (int)BubbleType.Pinata)
        {
            SetPinata();
        }
        else if (bubbleInfo.t == (int)BubbleType.Cloud)
        {
            SetCloud();
        }
        else if (bubbleInfo.t == (int)BubbleType.Honey)
        {
            SetHoney();
        }
        else if (bubbleInfo.t == (int)BubbleType.Spike)
        {
            SetSpike();
        }
        else if (bubbleInfo.t == (int)BubbleType.SpikeEnable)
        {
            SetSleepySpike();
        }
        else if (bubbleInfo.t == (int)BubbleType.SpikeDisable)
        {
            SetSleepySpike();
        }
        else if (bubbleInfo.t == (int)BubbleType.WaterBomb)
        {
            SetWaterBomb();
        }
        else if (bubbleInfo.t == (int)BubbleType.Spinner)
        {
            // Marks this bubble as the spinner center before its animator is attached. Update and
            // OnCollisionEnter2D check this flag.
            isCenterBubble = true;
            SetSpinner();
        }
        else if (bubbleInfo.t == (int)BubbleType.Rope)
        {
            SetRope();
        }
        else if (bubbleInfo.t == (int)BubbleType.Wing)
        {
            SetWing();
        }
        else if (bubbleInfo.t == (int)BubbleType.Bee)
        {
            SetCreateBee();
        }
        else if (bubbleInfo.t == (int)BubbleType.Ladybird)
        {
            SetCreateLadybird();
        }
        else if (bubbleInfo.t == (int)BubbleType.RubberDuck)
        {
            SetRubberDuck();
        }
        else if (bubbleInfo.t == (int)BubbleType.Lego)
        {
            SetLego();
        }
        else if (bubbleInfo.t == (int)BubbleType.FrogOpen || bubbleInfo.t == (int)BubbleType.FrogClose)
        {
            SetFrog();
        }
        else
        {
            // A kind missing from _bubbleName throws KeyNotFoundException here.
            sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
            sprite.gameObject.SetActive(true);
        }

        // These kinds get a z stagger on sprite after their setup, which overrides the sprite's
        // local position. For Frog and Wing the sprite stays hidden, because their setup only
        // attaches an animator.
        if (bubbleInfo.t == (int)BubbleType.Leaves ||  bubbleInfo.t == (int)BubbleType.PlusTurn ||  bubbleInfo.t == (int)BubbleType.MinusTurn || bubbleInfo.t == (int)BubbleType.FrogOpen || bubbleInfo.t == (int)BubbleType.FrogClose || bubbleInfo.t == (int)BubbleType.Wing)
        {
            SetArrangePosition();
        }

        matchScore = BubbleScore.matchScore[(BubbleType)bubbleInfo.t];
        dropScore = BubbleScore.dropScore[(BubbleType)bubbleInfo.t];
        effectTime = 0;
        // Only c values from 0 to 9 are kept as matchedColor. Two-digit values such as 20, and 99,
        // all give -1.
        if(bubbleInfo.c > 9)
        {
            matchedColor = -1;
        }
        else
        {
            matchedColor = bubbleInfo.c;
        }
    }

    /// <summary>
    /// Does nothing when a shine already exists. A new one sits 5 units along -z from the bubble
    /// and is destroyed by the next InitCopyShineObj.
    /// </summary>
    public void SetCopyShine()
    {
        if (copyShine == null)
        {
            copyShine = BMPool.GetItem<CopyShineHandler>("CopyShine", this.transform);
            copyShine.transform.position = this.transform.position + Vector3.back * 5f;
        }
    }

	/// <summary>
	/// Called from both OnDisable and DoDataExchange. It resets this transform's rotation, hides
	/// the sprites and destroys every per-kind child held in bubbleIn, spriteAnimator, copyShine,
	/// etc and animator.
	/// </summary>
	void InitBubble()
	{
		this.transform.localRotation = Quaternion.Euler( 0, 0, 0);

		InitBubbleInObj();
		InitSpriteObj();
		InitBombObj();
		InitCopyShineObj();
        InitEtcObj();
		InitAnimatorObj();
    }

    void InitEtcObj()
    {
        if (etc != null)
        {
            // Destroy removes the GameObject itself rather than returning it to BMPool.
            Destroy(etc);
            etc = null;
        }
    }

    void InitAnimatorObj()
    {
        if (animator != null)
        {
            // Destroys the whole child GameObject that holds the Animator. GetAnimator clears the
            // field first, which keeps a handed-off animator alive.
            Destroy(animator.gameObject);
            animator = null;
        }
    }

    void InitBubbleInObj()
    {
        Debugger.Assert(this.gameObject != null, string.Format("{0} bubble is null", "(InitBubbleInObj)"));

        bubbleIn.gameObject.SetActive(false);
    }

    /// <summary>
    /// Restores opaque white tint and identity rotation and scale on all three sprites, then hides
    /// them. Depths are fixed: sprite at local z 0, sprite2 at -0.1 and bubbleIn at +0.2. Fades,
    /// ghost alpha, squashes and depth staggers from an earlier use are undone here.
    /// </summary>
    void InitSpriteObj()
    {
        Debugger.Assert(this.gameObject != null, string.Format("{0} bubble is null", "(InitSpriteObj)"));

        sprite.color = new Color(1f, 1f, 1f, 1f);
        sprite2.color = new Color(1f, 1f, 1f, 1f);
        bubbleIn.color = new Color(1f, 1f, 1f, 1f);

        sprite.transform.localRotation = Quaternion.Euler(0, 0, 0);
        sprite.transform.localScale = Vector3.one;
        sprite.transform.localPosition = Vector3.zero;

        sprite2.transform.localRotation = Quaternion.Euler(0, 0, 0);
        sprite2.transform.localScale = Vector3.one;
        sprite2.transform.localPosition = Vector3.back * 0.1f;

        bubbleIn.transform.localRotation = Quaternion.Euler(0, 0, 0);
        bubbleIn.transform.localScale = Vector3.one;
        bubbleIn.transform.localPosition = Vector3.forward * 0.2f;

        sprite.gameObject.SetActive(false);
        sprite2.gameObject.SetActive(false);
        bubbleIn.gameObject.SetActive(false);
    }

	void InitBombObj()
	{
		Debugger.Assert(this.gameObject != null, string.Format("{0} bubble is null", "(InitBombObj)"));

        if (spriteAnimator != null)
        {
            Destroy(spriteAnimator.gameObject);
            spriteAnimator = null;
        }
    }

    void InitCopyShineObj()
	{
		Debugger.Assert(this.gameObject != null, string.Format("{0} bubble is null", "(InitCopyShineObj)"));

		if (copyShine != null)
		{
			Destroy(copyShine.gameObject);
			copyShine = null;
		}
	}

    /// <summary>
    /// Handles c in three ranges: 99 shows bubble_6; 10 to 98 split into a units-digit base on
    /// sprite and a tens-digit overlay on sprite2; 0 to 9 index bubbleName directly. Example: c =
    /// 42 shows bbl_blue with bbl_fusion_purple on top. A value above 99 only raises the assertion.
    /// </summary>
    void SetNormal()
    {
        if(bubbleInfo.c > 99)
        {
            Debugger.Assert(false, "bubble color is not match - " + bubbleInfo.c);
        }
        else if (bubbleInfo.c == 99)
        {
            sprite.spriteName = string.Format("bubble_{0}", 6);
        }
        else if (bubbleInfo.c > 9)
        {
            sprite.spriteName = bubbleName[bubbleInfo.c % 10];
            sprite2.spriteName = bubbleFusionName[bubbleInfo.c / 10];
            sprite2.gameObject.SetActive(true);
        }
        else
        {
            sprite.spriteName = bubbleName[bubbleInfo.c];
        }

        sprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Only c == 99 is handled. It shows a fixed red base and orange overlay, both tinted to 0.55
    /// brightness. Any other c raises the assertion and leaves both sprites hidden.
    /// </summary>
    void SetFusion()
    {
        if (bubbleInfo.c == 99)
        {
            sprite.spriteName = "bbl_red";
            sprite.gameObject.SetActive(true);
            sprite.color = new Color(0.55f, 0.55f, 0.55f, 1);

            sprite2.spriteName = "bbl_fusion_orange";
            sprite2.gameObject.SetActive(true);
            sprite2.color = new Color(0.55f, 0.55f, 0.55f, 1);
        }
        else
        {
            Debugger.Assert(false, "SetFusion color is error- " + bubbleInfo.c);
        }
    }

    /// <summary>
    /// Requires an attached animator. The field is null for kinds whose setup attaches none, and
    /// after GetAnimator.
    /// </summary>
    public void PlayAnimator(string animatorName)
    {
        animator.Play(animatorName);
    }

    /// <summary>
    /// Gives the animator to the caller and clears the field, so later resets will not destroy it.
    /// From then on the caller is responsible for that GameObject.
    /// </summary>
    public Animator GetAnimator()
    {
        Animator anim = animator;
        animator = null;
        return anim;
    }

    /// <summary>
    /// Shows the lightning icon and adds the ReadyShock child one unit along -z. The child is kept
    /// in etc so that InitEtcObj removes it.
    /// </summary>
    void SetLightning()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);

        etc = BMPool.GetItem("ReadyShock", this.transform);
        etc.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back;
    }

    /// <summary>
    /// The rocket has no sprite of its own. Its whole look is the Rocket animator at local z -0.1,
    /// starting in idle.
    /// </summary>
    void SetRocket()
    {
        animator = BMPool.GetItem("Rocket", this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;
        animator.Play("idle");
    }

    /// <summary>
    /// The icon is moved to local z -0.1, and ReadyRainbow sits in etc one unit along -z.
    /// </summary>
    void SetRainbow()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.transform.localPosition = Vector3.back * 0.1f;
        sprite.gameObject.SetActive(true);
    
        etc = BMPool.GetItem("ReadyRainbow", this.transform);
        etc.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back;
    }

    /// <summary>
    /// Bomb shows no sprite of its own. The ReadyBomb child held in etc is its whole look.
    /// </summary>
    void SetBomb()
    {
        etc = BMPool.GetItem("ReadyBomb", this.transform);
        etc.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back;
    }

    /// <summary>
    /// c == 99 uses the plain ghost sprite. Otherwise c indexes bubbleGhostName. Ghost is drawn
    /// opaque and GhostSpike at alpha 120/255, about 0.47; CoChangeGhostBubble tweens between these
    /// same two alphas.
    /// </summary>
    void SetGhost()
    {
        if (bubbleInfo.c == 99)
        {
            sprite.spriteName = "ghost";
        }
        else
        {
            sprite.spriteName = bubbleGhostName[bubbleInfo.c];
        }

        if (bubbleInfo.t == (int)BubbleType.Ghost)
        {
            sprite.color = new Color(1f, 1f, 1f, 1f);
        }
        else
        {
            sprite.color = new Color(1, 1, 1, 120f / 255f);
        }

        sprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Shows the c value's bubble sprite inside on bubbleIn and the morph frame on sprite. SetPlus,
    /// SetMinus and SetPaint follow the same pattern with their own frame.
    /// </summary>
    void SetMorph()
    {
        bubbleIn.gameObject.SetActive(true);
        if (bubbleInfo.c == 99)
        {
            bubbleIn.spriteName = string.Format("bubble_{0}", 6);
        }
        else
        {
            bubbleIn.spriteName = bubbleName[bubbleInfo.c];
        }

        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
    }

    void SetPlus()
    {
        bubbleIn.gameObject.SetActive(true);
        if (bubbleInfo.c == 99)
        {
            bubbleIn.spriteName = string.Format("bubble_{0}", 6);
        }
        else
        {
            bubbleIn.spriteName = bubbleName[bubbleInfo.c];
        }

        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
    }

    void SetMinus()
    {
        bubbleIn.gameObject.SetActive(true);
        if (bubbleInfo.c == 99)
        {
            bubbleIn.spriteName = string.Format("bubble_{0}", 6);
        }
        else
        {
            bubbleIn.spriteName = bubbleName[bubbleInfo.c];
        }

        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
    }

    void SetPaint()
    {
        bubbleIn.gameObject.SetActive(true);
        if (bubbleInfo.c == 99)
        {
            bubbleIn.spriteName = string.Format("bubble_{0}", 6);
        }
        else
        {
            bubbleIn.spriteName = bubbleName[bubbleInfo.c];
        }

        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// c values 0, 1 and 2 pick bbl_wood03, bbl_wood02 and bbl_wood01. CoAnimationWood hides this
    /// sprite when it breaks.
    /// </summary>
    private void SetWood()
    {
        sprite.gameObject.SetActive(true);
        sprite.spriteName = bubbleWoodName[bubbleInfo.c];
    }

    private void SetBeachball()
    {
        sprite.gameObject.SetActive(true);
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
    }

    /// <summary>
    /// CoAnimationPinata hides this sprite and plays the crash effect.
    /// </summary>
    private void SetPinata()
    {
        sprite.gameObject.SetActive(true);
        sprite.spriteName = bubblePinataName[bubbleInfo.c];
    }

    /// <summary>
    /// Besides the sprite, this starts the looping sway coroutine. Its sequence id is the one
    /// OnDisable completes and kills.
    /// </summary>
    private void SetCloud()
    {
        sprite.gameObject.SetActive(true);
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.transform.localPosition = Vector3.back * 0.1f;

        StartCoroutine(CoCloudAnimation());
    }

    private void SetHoney()
    {
        sprite.gameObject.SetActive(true);
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
    }

    /// <summary>
    /// The spike is drawn only through the PinkSpike child in etc, so the Spike entry in
    /// _bubbleName is not read on this path.
    /// </summary>
    private void SetSpike()
    {
        etc = BMPool.GetItem("PinkSpike", this.transform);
        etc.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back;
    }

    /// <summary>
    /// Shows the water bomb sprite and keeps the WaterBombIdle child in etc, one unit along -z.
    /// </summary>
    private void SetWaterBomb()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);

        etc = BMPool.GetItem("WaterBombIdle", this.transform);
        etc.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back;
    }

    /// <summary>
    /// The spinner center is drawn by the LoverDuck animator at local z 0, unlike the -0.1 most
    /// other animators use. AnimationShake plays on this animator.
    /// </summary>
    private void SetSpinner()
    {
        animator = BMPool.GetItem("LoverDuck", this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.zero;
        animator.Play("idle");
    }

    /// <summary>
    /// Needs an attached animator with a shake state, which SetSpinner provides.
    /// </summary>
    public void AnimationShake()
    {
        animator.Play("shake");
    }

    /// <summary>
    /// The rope sprite sits at local z -0.1. CoAnimationCoverMatch hides it when the rope is
    /// cleared.
    /// </summary>
    private void SetRope()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);
        sprite.transform.localPosition = Vector3.back * 0.1f;
    }

    /// <summary>
    /// The wing look is the WingBubble animator. CoFly toggles its fly flag.
    /// </summary>
    private void SetWing()
    {
        animator = BMPool.GetItem("WingBubble", this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;
        animator.Play("idle");
    }

    /// <summary>
    /// Moves the bubble along path. It waits 0.4 s, tweens localPosition linearly for 0.6 s, then
    /// sets state to Stay. When the tween completes, the transform snaps to
    /// Coordinate.PuzzleToWorld(bubbleInfo.x, bubbleInfo.y). Wing bubbles also hold the fly flag
    /// during the move.
    /// </summary>
    public IEnumerator CoFly(Vector3[] path)
    {
        // Kills any running tween on this transform so the path tween is the only one moving it.
        HOTween.Kill(this.transform);

        if (bubbleInfo.t == (int)BubbleType.Wing)
        {
            animator.SetBool("fly", true);
        }

        Vector3 tgtPosition = Coordinate.PuzzleToWorld(bubbleInfo.x, bubbleInfo.y);

        if (bubbleInfo.t == (int)BubbleType.Wing)
        {
            // Wing bubbles land one unit lower on z, and the loop shifts every path point the same
            // way. This writes into the caller's array.
            tgtPosition.z -= 1;

            for (int i = 0; i < path.Length; ++i)
            {
                path[i].z -= 1;
            }
        }

        TweenParms tweenParms = new TweenParms().
            Prop("localPosition", new PlugVector3Path(path, PathType.Linear)).    // 좌표 옮기는 방식
            OnComplete(delegate() 
            { 
                this.transform.localPosition = tgtPosition; 
            }   );

        yield return new WaitForSeconds(0.4f);

        HOTween.To(this.transform, 0.6f, tweenParms);

        yield return new WaitForSeconds(0.6f);

        state = BubbleState.Stay;

        // The fly flag is cleared only while the object is still active.
        if (this.gameObject.activeSelf == true)
        {
            if (bubbleInfo.t == (int)BubbleType.Wing)
            {
                animator.SetBool("fly", false);
            }   
        }
    }

    /// <summary>
    /// Bee and ladybird creators use their own animators at local z -0.1. CoAnimationMoveCreator
    /// toggles their fly flag.
    /// </summary>
    private void SetCreateBee()
    {
        animator = BMPool.GetItem("Bee", this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;
        animator.Play("idle");
    }

    private void SetCreateLadybird()
    {
        animator = BMPool.GetItem("Ladybug", this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;
        animator.Play("idle");
    }

    /// <summary>
    /// FrogOpen and FrogClose share one animator and differ only in the idle state.
    /// CoChangeFrogBubble switches between them.
    /// </summary>
    private void SetFrog()
    {
        animator = BMPool.GetItem("Frog", this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;

        if (bubbleInfo.t == (int)BubbleType.FrogOpen)
        {
            animator.Play("idleOpen");
        }
        else
        {
            animator.Play("idleClose");
        }
    }

    /// <summary>
    /// SpikeEnable and SpikeDisable share the SleepySpike animator and differ only in the idle
    /// state. CoChangeSpikeBubble flips them.
    /// </summary>
    private void SetSleepySpike()
    {
        animator = BMPool.GetItem("SleepySpike", this.transform).GetComponent<Animator>();
        animator.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        animator.transform.localScale = Vector3.one;
        animator.transform.localPosition = Vector3.back * 0.1f;

        if (bubbleInfo.t == (int)BubbleType.SpikeEnable)
        {
            animator.Play("awakeIdle");
        }
        else
        {
            animator.Play("sleepIdle");
        }
    }

    /// <summary>
    /// c == 99 uses the yellow duck at alpha 120/255. Otherwise c indexes bubbleRubberDuckName. The
    /// duck's GameObject is kept in etc, so the next reset destroys it.
    /// </summary>
    private void SetRubberDuck()
    {
        BabyLoverDuckHandler duck = BMPool.GetItem<BabyLoverDuckHandler>("BabyLoverDuck", this.transform);
        if (bubbleInfo.c == 99)
        {
            duck.SetSprite("duck_yellow", new Color(1, 1, 1, 120f / 255f));
        }
        else
        {
            duck.SetSprite(bubbleRubberDuckName[bubbleInfo.c], Color.white);
        }

        etc = duck.gameObject;
        etc.transform.eulerAngles = new Vector3(0f, 0f, 0f);
        etc.transform.localScale = Vector3.one;
        etc.transform.localPosition = Vector3.back;
    }
    /// <summary>
    /// Only levels 39 and 49 of the current level data tilt Lego bubbles, and only at the listed
    /// x/y pairs. Cells in the first list turn to -60 degrees, cells in the second to +60, and all
    /// others to 0. Example: in level 39, a Lego bubble at x 5, y 10 gets -60.
    /// </summary>
    void SetLegoRotate()
    {
        if (DataContainer<Data.Root>.Data.currentLevel.levelNumber == 39)
        {
            if ( ( bubbleInfo.x == 5 && bubbleInfo.y == 10) || ( bubbleInfo.x == 5 && bubbleInfo.y == 11) ||( bubbleInfo.x == 6 && bubbleInfo.y == 12) ||( bubbleInfo.x == 6 && bubbleInfo.y == 13) || ( bubbleInfo.x == 7 && bubbleInfo.y == 14) )
            {
                this.transform.rotation = Quaternion.Euler(0,0,-60);
            }
            else if ( ( bubbleInfo.x == 13 && bubbleInfo.y == 10) || ( bubbleInfo.x == 12 && bubbleInfo.y == 11) ||( bubbleInfo.x == 12 && bubbleInfo.y == 12) ||( bubbleInfo.x == 11 && bubbleInfo.y == 13) || ( bubbleInfo.x == 11 && bubbleInfo.y == 14) )
            {
                this.transform.rotation = Quaternion.Euler(0,0,60);
            }
            else
            {
                this.transform.rotation = Quaternion.Euler(0,0,0);
            }
        }
        else if (  DataContainer<Data.Root>.Data.currentLevel.levelNumber == 49 )
        {
            if ( ( bubbleInfo.x == 7 && bubbleInfo.y == 11) || ( bubbleInfo.x == 6 && bubbleInfo.y == 12) )
            {
                this.transform.rotation = Quaternion.Euler(0,0,-60);
            }
            else if ( ( bubbleInfo.x == 10 && bubbleInfo.y == 11) || ( bubbleInfo.x == 12 && bubbleInfo.y == 12) )
            {
                this.transform.rotation = Quaternion.Euler(0,0,60);
            }
            else
            {
                this.transform.rotation = Quaternion.Euler(0,0,0);
            }
        }
        else
        {
            this.transform.rotation = Quaternion.Euler(0,0,0);
        }
    }

    /// <summary>
    /// Lego is skipped by Update, so the rotation set here stays in place. It is tilted only in
    /// spinner mode; otherwise it is level.
    /// </summary>
    private void SetLego()
    {
        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];
        sprite.gameObject.SetActive(true);

        if (isSpinner == true)
        {
            SetLegoRotate();
        }
        else
        {
            this.transform.rotation = Quaternion.Euler(0,0,0);
        }
        sprite.gameObject.SetActive(true);
    }

    /// <summary>
    /// Staggers sprite depth by the parity of x and y: even/even gives -0.03, even/odd -0.01,
    /// odd/even -0.02 and odd/odd 0. Example: x 4, y 7 gives -0.01. In C#, a negative odd value has
    /// remainder -1 and matches no branch, so z stays 0.
    /// </summary>
    void SetArrangePosition()
    {
        float zPos = 0;
        if (bubbleInfo.x % 2 == 0 && bubbleInfo.y % 2 == 0)
        {
            zPos = -0.03f;
        }
        else if (bubbleInfo.x % 2 == 0 && bubbleInfo.y % 2 == 1)
        {
            zPos = -0.01f;
        }
        else if (bubbleInfo.x % 2 == 1 && bubbleInfo.y % 2 == 0)
        {
            zPos = -0.02f;
        }
        else if (bubbleInfo.x % 2 == 1 && bubbleInfo.y % 2 == 1)
        {
            zPos = 0f;
        }
        sprite.transform.localPosition = new Vector3(0, 0, zPos);
    }

    /// <summary>
    /// Spawns CopyCracker under parent, 5 units along -z from the bubble, and plays the copy sound.
    /// SetData must already have set parent.
    /// </summary>
    public void AnimationCopy()
    {
		var copyCracker = BMPool.GetItem<CopyCrackerHandler>("CopyCracker", parent.transform);

        copyCracker.transform.position = this.transform.position + Vector3.back * 5f;

		copyCracker.Play();

		BMSoundHelper.Play("bubble_copy"); 
    }

    /// <summary>
    /// Pops this bubble. When c is two-digit and the hit is Normal or Rainbow, one half is peeled
    /// off and the bubble is rebuilt instead of removed. Otherwise an effect is chosen by kind,
    /// state and hitType. The score is then shown and, after the frame ends, reported through
    /// returnPoint.
    /// </summary>
    public IEnumerator CoAnimationMatch(BubbleType hitType, float offsetTime, int soundIndex, bool isScore, int matchColor, System.Action<BubbleHandler, int> returnPoint)
	{
        bool isFusionMatch = false;
        
        // Peel example: with c = 42 and matchColor 4, the tens digit matches and the units digit 2
        // is kept. With any other matchColor, the tens digit 4 is kept.
        if (bubbleInfo.c > 9)
        {
            if (hitType == BubbleType.Normal || hitType == BubbleType.Rainbow)
            {
                if (bubbleInfo.c / 10 == matchColor)
                {
                    bubbleInfo.c = bubbleInfo.c % 10;
                }
                else
                {
                    bubbleInfo.c = bubbleInfo.c / 10;
                }

                isFusionMatch = true;
            }
        }
        
        // Completes tweens registered under this GameObject's instance id, so a pending move
        // finishes before the pop effect.
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

		yield return new WaitForSeconds( offsetTime );

		// soundIndex is only a flag here: any positive value plays the same pop sound.
		if (soundIndex > 0)
		{
			BMSoundHelper.Play("bubble_pop1");
		}

		// The bubble is moved 5 units along -z for the effect. A peeled fusion bubble is moved
		// back by the same 5 after its rebuild.
		this.transform.position = this.transform.position + Vector3.back * 5f;

		// Paint bubbles play no match effect and go straight to scoring.
		if (bubbleInfo.t != (int)BubbleType.Paint)
		{
            if (bubbleInfo.t == (int)BubbleType.Minus || bubbleInfo.t == (int)BubbleType.Plus || bubbleInfo.t == (int)BubbleType.MinusTurn || bubbleInfo.t == (int)BubbleType.PlusTurn)
            {
                // plus minus animation.
                PlusMinusHandler plusMinus = BMPool.GetItem<PlusMinusHandler>("PlusMinus", parent.transform.parent);
                // The plus/minus effect is parented two levels up and placed 50 units along -z and
                // half a unit above the bubble.
                plusMinus.transform.position = this.transform.position + Vector3.back * 50f  + Vector3.up * 0.5f;
                plusMinus.SetData((BubbleType)bubbleInfo.t);
            }
            else
            {
                // match gabage bubble animation.
                if (state == BubbleState.BombMatch)
                {
                    BurningSmallHandler burningSmall = BMPool.GetItem<BurningSmallHandler>("BurningSmall", this.transform.parent);
                    burningSmall.transform.position = this.transform.position + Vector3.back * 20f;
                    burningSmall.transform.localScale = Vector3.one * 0.3f;
                    burningSmall.Play();
                }
                else if (bubbleInfo.t == (int)BubbleType.Copy)
                {
                    AnimationCopy();
                }
                else
                {
                    var matchAnimation = BMPool.GetItem<MatchAnimationHandler>("MatchAnimation", this.transform.parent);
                    matchAnimation.transform.position = this.transform.position + Vector3.back * 1f;

                    // For Lightning, Rocket and WaterBomb hits, the effect colour comes from the
                    // bubble's own units digit when Coordinate.PC.IsColorType accepts
                    // bubbleInfo.t; for example c = 42 plays 2. Other hits use the passed
                    // matchColor. Kinds IsColorType rejects always play 0.
                    switch (hitType)
                    {
                        case BubbleType.Rainbow:
                            matchAnimation.StartRainbowAnimation();
                            break;
                        case BubbleType.Lightning:
                        case BubbleType.Rocket:
                        case BubbleType.WaterBomb:
                            if (Coordinate.PC.IsColorType(bubbleInfo.t) == true)
                            {
                                matchColor = bubbleInfo.c % 10;
                                matchAnimation.StartAnimation(matchColor);
                            }
                            else
                            {
                                matchAnimation.StartAnimation(0);
                            }
                            break;
                        default:
                            if (Coordinate.PC.IsColorType(bubbleInfo.t) == true)
                            {
                                matchAnimation.StartAnimation(matchColor);    
                            }
                            else
                            {
                                matchAnimation.StartAnimation(0);  
                            }
                            break;
                    }
                }
            }
            
		}

        // The peeled bubble goes back through SetData with its single-digit c, which resets state
        // to Stay and recomputes matchScore. The score read below is therefore the rebuilt
        // bubble's.
        if (isFusionMatch == true)
        {
            SetData(bubbleInfo, BubbleState.Stay);
            this.transform.position = this.transform.position + Vector3.back * -5f;
        }
        
		// The popup is shown only when isScore is set and matchScore is positive. In every other
		// case the reported score is 0.
		int score = matchScore;

		if (isScore)
		{
            if (matchScore > 0)
            {
                // Unity overloads this comparison, so it is false once the object has been
                // destroyed.
                if (this != null)
                {
                    BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
                    scoreObj.transform.SetParent(Coordinate.PC.center.transform);
                    scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
                    scoreObj.SetData("" + score);     
                }
            }
            else
            {
                score = 0;
            }
		}
		else
		{
			score = 0;
		}

		// returnPoint runs only after the end of the current frame.
		yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
            returnPoint(this, score);
        }

	}

    /// <summary>
    /// Hides the sprite after offsetTime and plays the pop sound if soundIndex is positive. After
    /// 0.5 s it shows and reports the score. The isScore / matchScore &gt; 0 rule, the end-of-frame
    /// wait and the null-checked callback repeat in the other pop coroutines below.
    /// </summary>
    public IEnumerator CoAnimationCloud(float offsetTime, Point point, int soundIndex, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);

        if (soundIndex > 0)
        {
            BMSoundHelper.Play("bubble_pop1");
        }
        
        yield return new WaitForSeconds(0.5f);

        int score = matchScore;
        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
            scoreObj.transform.SetParent(Coordinate.PC.center.transform);
            scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
            scoreObj.SetData("" + score);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
            returnPoint(this, score);
        }
    }
    
    /// <summary>
    /// Like CoAnimationCloud, but it also plays LadybugBubbleCrash under parent, 5 units along -z,
    /// before the 0.5 s pause.
    /// </summary>
    public IEnumerator CoAnimationLeaves(float offsetTime, Point point, int soundIndex, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);

        var leaf = BMPool.GetItem<LadybugBubbleCrashHandler>("LadybugBubbleCrash", parent.transform);
        leaf.transform.position = this.transform.position + Vector3.back * 5f;
        leaf.Play();

        if (soundIndex > 0)
        {
            BMSoundHelper.Play("bubble_pop1");
        }
        
        yield return new WaitForSeconds(0.5f);

        int score = matchScore;
        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
            scoreObj.transform.SetParent(Coordinate.PC.center.transform);
            scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
            scoreObj.SetData("" + score);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
            returnPoint(this, score);
        }
    }

    /// <summary>
    /// Unlike the other pop coroutines, this one has no isScore flag, so a positive matchScore is
    /// always shown. It waits 0.5 s, hides bubbleIn and sprite2 (not sprite), plays LoverDuckCrash
    /// under parent and waits another 0.5 s before scoring.
    /// </summary>
    public IEnumerator CoAnimationClearSpinnerBubble( System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(0.5f);

        bubbleIn.gameObject.SetActive(false);
        sprite2.gameObject.SetActive(false);

        var crash = BMPool.GetItem<LoverDuckCrashHandler>("LoverDuckCrash", parent.transform);
        crash.transform.position = this.transform.position + Vector3.back * 5f;
        crash.transform.localRotation = Quaternion.Euler(0,0,0);
        crash.Play();
        
        yield return new WaitForSeconds(0.5f);

        int score = matchScore;
        if ( matchScore > 0)
        {
            BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
            scoreObj.transform.SetParent(Coordinate.PC.center.transform);
            scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
            scoreObj.SetData("" + score);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
            returnPoint(this, score);
        }
    }

    /// <summary>
    /// Plays WoodCrash under parent, 5 units along -z. SetData also calls it for the Wood state.
    /// </summary>
    public void AnimationWood()
    {
        WoodCrashHandler wood = BMPool.GetItem<WoodCrashHandler>("WoodCrash", parent.transform);
        wood.transform.position = this.transform.position + Vector3.back * 5f;
        wood.Play(true);  
    }

    /// <summary>
    /// Hides the wood sprite and plays the crash. Unlike the cloud and honey versions, it scores
    /// with no extra pause.
    /// </summary>
    public IEnumerator CoAnimationWood(float offsetTime, Point point, int soundIndex, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);

        AnimationWood();

        if (soundIndex > 0)
        {
            BMSoundHelper.Play("bubble_pop1");
        }

        int score = matchScore;

        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
            scoreObj.transform.SetParent(Coordinate.PC.center.transform);
            scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
            scoreObj.SetData("" + score);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
            returnPoint(this, score);
        }
    }

    /// <summary>
    /// The effect is fetched without a parent and then moved under parent. SetData also calls this
    /// for the Pinata state.
    /// </summary>
    public void AnimationPinata()
    {
        PinataBubbleCrashHandler pinata = BMPool.GetItem<PinataBubbleCrashHandler>("PinataBubbleCrash");
        pinata.transform.SetParent(parent.transform);
        pinata.transform.position = this.transform.position + Vector3.back * 5f;
        pinata.Play();
    }

    /// <summary>
    /// The pinata sound plays whatever soundIndex is.
    /// </summary>
    public IEnumerator CoAnimationPinata(float offsetTime, Point point, int soundIndex, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);

        AnimationPinata();

        BMSoundHelper.Play("bubble_pinata");

        int score = matchScore;

        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
            scoreObj.transform.SetParent(Coordinate.PC.center.transform);
            scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
            scoreObj.SetData("" + score);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
            returnPoint(this, score);
        }
    }

    /// <summary>
    /// Hides the sprite, plays BallCrash under parent and the ball sound whatever soundIndex is,
    /// then scores at once.
    /// </summary>
    public IEnumerator CoAnimationBeachBall(float offsetTime, Point point, int soundIndex, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);

        var ballCrash = BMPool.GetItem<BallCrashHandler>("BallCrash");
        ballCrash.transform.SetParent(parent.transform);
        ballCrash.transform.position = this.transform.position + Vector3.back * 5f;
        ballCrash.Play();

        BMSoundHelper.Play("bubble_ball");

        int score = matchScore;

        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
            scoreObj.transform.SetParent(Coordinate.PC.center.transform);
            scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
            scoreObj.SetData("" + score);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
            returnPoint(this, score);
        }
    }

    /// <summary>
    /// Plays IronCrash under parent, 5 units along -z.
    /// </summary>
    public void AnimationIron()
    {
        var iron = BMPool.GetItem<IronCrashHandler>("IronCrash", parent.transform);
        iron.transform.position = this.transform.position + Vector3.back * 5f;
        iron.Play();
    }

    /// <summary>
    /// Hides the sprite and plays the iron crash without a sound, then scores at once.
    /// </summary>
    public IEnumerator CoAnimationIron(float offsetTime, Point point, int soundIndex, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);

        AnimationIron();

        int score = matchScore;

        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
            scoreObj.transform.SetParent(Coordinate.PC.center.transform);
            scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
            scoreObj.SetData("" + score);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
            returnPoint(this, score);
        }
    }

    /// <summary>
    /// Like the cloud version, with a 0.5 s HoneyCrash effect. Its score popup is parented to
    /// parent's parent instead of Coordinate.PC.center.
    /// </summary>
    public IEnumerator CoAnimationHoney(float offsetTime, Point point, int soundIndex, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

        sprite.gameObject.SetActive(false);

        var crash = BMPool.GetItem<HoneyCrashHandler>("HoneyCrash", parent.transform);
        crash.transform.position = this.transform.position + Vector3.back * 5f;
        crash.Play();

        yield return new WaitForSeconds(0.5f);

        int score = matchScore;
        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
            scoreObj.transform.SetParent(parent.transform.parent);
            scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
            scoreObj.SetData("" + score);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
            returnPoint(this, score);
        }
    }

    /// <summary>
    /// Returns the match score from the last DoDataExchange, or the rebuilt value after a fusion
    /// peel.
    /// </summary>
    public int GetPopScore()
    {
        return matchScore;
    }

    /// <summary>
    /// Plays a full-size burst at world z -20 for Lightning, Bomb or WaterBomb, each with its own
    /// sound. Other kinds get no effect but still score. Only the lightning branch waits an extra
    /// 0.3 s before scoring.
    /// </summary>
    public IEnumerator CoAnimationSpecialMatch(float offsetTime, Point point, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        yield return new WaitForSeconds(offsetTime);

        if (bubbleInfo.t == (int)BubbleType.Lightning)
        {
            BMSoundHelper.Play("bubble_lightning");

            var lightningFull = BMPool.GetItem<LightningFullHandler>("LightningFull", this.transform.parent);
            Vector3 targetPos = this.transform.position;
            targetPos.z = -20f;
            lightningFull.transform.position = targetPos;
            // After the world-space placement, local x is forced to 0, so the lightning is centred
            // horizontally in the parent while keeping the bubble's height and the z of -20.
            lightningFull.transform.localPosition = new Vector3(0, lightningFull.transform.localPosition.y, lightningFull.transform.localPosition .z );
            lightningFull.Play();
            yield return new WaitForSeconds(0.3f);
        }
        else if (bubbleInfo.t == (int)BubbleType.Bomb)
        {
            BMSoundHelper.Play("bubble_bomb");

            var burningBig = BMPool.GetItem<BurningBigHandler>("BurningBig", this.transform.parent);
            Vector3 targetPos = this.transform.position;
            targetPos.z = -20f;
            burningBig.transform.position = targetPos;
            burningBig.Play();
        }
        else if (bubbleInfo.t == (int)BubbleType.WaterBomb)
        {
            BMSoundHelper.Play("bubble_waterbomb");

            var waterBombPang = BMPool.GetItem<WaterBombPangHandler>("WaterBombPang", this.transform.parent);
            Vector3 targetPos = this.transform.position;
            targetPos.z = -20f;
            waterBombPang.transform.position = targetPos;
            waterBombPang.Play();
        }

        // The bubble is moved 5 units along -z after the burst, and the score popup is placed from
        // this new position.
        this.transform.position = this.transform.position + Vector3.back * 5f;

        int score = matchScore;
        if (isScore && matchScore > 0)
        {
            BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
            scoreObj.transform.SetParent(Coordinate.PC.center.transform);
            scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
            scoreObj.SetData("" + score);
        }
        else
        {
            score = 0;
        }

        yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
            returnPoint(this, score);
        }
    }


    /// <summary>
    /// Only Rope hides its sprite; other kinds keep their look. A fixed 0.11 s pause follows before
    /// scoring.
    /// </summary>
    public IEnumerator CoAnimationCoverMatch(float offsetTime, Point point, bool isScore, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

		yield return new WaitForSeconds( offsetTime );

		if (bubbleInfo.t == (int)BubbleType.Rope)
		{
			sprite.gameObject.SetActive(false);
		}

		yield return new WaitForSeconds(0.11f);

		int score = matchScore;
		if (isScore && matchScore > 0)
		{
			BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
			scoreObj.transform.SetParent(Coordinate.PC.center.transform);
			scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
			scoreObj.SetData("" + score);
		}
		else
		{
			score = 0;
		}

		yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
            returnPoint(this, score);
        }
    }

	/// <summary>
	/// Score only: no effect, sprite change or sound, just the offset wait and the usual score
	/// rule.
	/// </summary>
	public IEnumerator CoAnimationEtc(float offsetTime, bool isScore, System.Action<BubbleHandler, int> returnPoint)
	{
		HOTween.Complete(this.gameObject.GetInstanceID().ToString());

		yield return new WaitForSeconds(offsetTime);

		int score = matchScore;
		if (isScore && matchScore > 0)
		{
			BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
			scoreObj.transform.SetParent(Coordinate.PC.center.transform);
			scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
			scoreObj.SetData("" + score);
		}
		else
		{
			score = 0;
		}

		yield return new WaitForEndOfFrame();

		if (returnPoint != null)
        {
            returnPoint(this, score);
        }
	}

    /// <summary>
    /// Drops the bubble. It kills tweens by id, waits offsetTime only outside spinner mode, starts
    /// DropAnimation at the bubble, then moves it along a linear three-point world path over
    /// animationTime. The midpoint lies halfway between the two x values and half a unit below
    /// position1's y, at position1's z. Example: (0,2,0) to (2,-3,0) passes (1,1.5,0).
    /// </summary>
    public IEnumerator CoAnimationDrop(float offsetTime, float animationTime, Vector3 position1, Vector3 position2, Point point, System.Action<BubbleHandler, int> returnPoint)
	{
		HOTween.Kill(this.gameObject.GetInstanceID().ToString());
        
        if (isSpinner == false)
        {
            yield return new WaitForSeconds( offsetTime );    
        }
        

		var dropAnimation = BMPool.GetItem<DropAnimationHandler>("DropAnimation", Coordinate.PC.center.transform);
        dropAnimation.transform.position = this.transform.position;
		dropAnimation.StartAnimation();

		Vector3[] path = new Vector3[3];
		path[0] = position1;
		path[1] = new Vector3((position1.x + position2.x) / 2, position1.y - 0.5f, position1.z);
		path[2] = position2; 

		TweenParms tweenParms = new TweenParms().
			Prop("position", new PlugVector3Path(path, PathType.Linear)).    // 좌표 옮기는 방식
			Ease(EaseType.EaseInSine).OnComplete(delegate() {
			});

        HOTween.To(this.transform, animationTime, tweenParms);

		yield return new WaitForSeconds( animationTime );

		BMSoundHelper.Play("bubble_fall");

		// Animator-based looks are destroyed outright, while the three sprites fade to transparent
		// over 0.3 s. The 0.41 s wait lets the fades finish.
		InitAnimatorObj();

		FadeOut(sprite, 0.3f);
		FadeOut(bubbleIn, 0.3f);
		FadeOut(sprite2, 0.3f);

		yield return new WaitForSeconds(0.41f);

        // The popup needs Coordinate.PC.State to differ from the enum's default value. Two-digit
        // Normal bubbles switch to the Fusion drop score. dropScore is overwritten with the
        // reported value, so GetDropScore reflects it afterwards.
        if (dropScore > 0 && Coordinate.PC.State != default(GAMESTATE))
        {
            BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
            scoreObj.transform.SetParent(Coordinate.PC.center.transform);
            scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
            if (bubbleInfo.t == (int)BubbleType.Normal && bubbleInfo.c > 9)
            {
                dropScore = BubbleScore.dropScore[BubbleType.Fusion];
            }
            scoreObj.SetData(""+dropScore);
        }
        else
        {
            dropScore = 0;
        }

        yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
            returnPoint(this, dropScore);
        }
	}

	/// <summary>
	/// Tweens to white with alpha 0, so any tint is replaced by white during the fade.
	/// </summary>
	void FadeOut(tk2dSprite _sprite, float duration)
	{
		HOTween.To(_sprite, duration, "color", new Color(1f, 1f, 1f, 0f));
	}

    /// <summary>
    /// Picks new random digits for c from _colors after offsetTime, preferring a different value
    /// from the current one. It redraws only through SetNormal, so matchedColor and the scores keep
    /// their values from the last DoDataExchange.
    /// </summary>
    public IEnumerator CoChangePaintBubble(float offsetTime, List<int> _colors )
    {
        // Works on a copy so the caller's list is left unchanged by the Remove calls.
        List<int> colors = new List<int>(_colors);
		yield return new WaitForSeconds(offsetTime);

        int colorLfet = bubbleInfo.c / 10;
        int colorRight = bubbleInfo.c % 10;

        // Two-digit case: the old tens digit is excluded only when more than two entries remain.
        // The picked tens digit is then removed, so the units digit cannot equal it. Example: c =
        // 42 with {0,2,4,5}: remove 4, pick 5, remove 5, leaving {0,2}.
        if (bubbleInfo.c > 9)
        {
            if (colors.Count > 2)
            {
                colors.Remove(colorLfet);
            }

            colorLfet = colors[Random.Range(0, colors.Count)];
            colors.Remove(colorLfet);
        }
        
        // The old units digit is excluded only while more than one entry remains, so a one-entry
        // list can repeat it. With an empty list, the index below throws
        // ArgumentOutOfRangeException.
        if (colors.Count > 1)
        {
            colors.Remove(colorRight);
        }

        colorRight = colors[Random.Range(0, colors.Count)];
        
        if (bubbleInfo.c < 10)
        {
            bubbleInfo.c = colorRight;
        }
        else
        {
            // The larger digit always goes to the tens place. Continuing the example: {0,2} minus
            // 2 leaves {0}, the units digit becomes 0, and c becomes 5*10+0 = 50.
            if (colorRight > colorLfet)
            {
                bubbleInfo.c = colorRight * 10 + colorLfet;
            }
            else
            {
                bubbleInfo.c = colorLfet * 10 + colorRight;
            }
        }

        var paintChange = BMPool.GetItem<PaintChangeHandler>("PaintChange", this.transform);
        paintChange.transform.localPosition = Vector3.zero + Vector3.back * 1f;
        paintChange.StartAnimation();

        SetNormal();
    }

	/// <summary>
	/// Writes the new c before the delay, so readers of bubbleInfo see it at once. The inner sprite
	/// then shrinks over 0.2 s, switches to bubbleName[color] and regrows over 0.1 s. color must be
	/// 0 to 5.
	/// </summary>
	public IEnumerator CoChangeMorphBubble(float offsetTime, int color)
	{
		bubbleInfo.c = color;

		yield return new WaitForSeconds( offsetTime );
		
		HOTween.To(bubbleIn.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));

		yield return new WaitForSeconds(0.2f);

		bubbleIn.spriteName = bubbleName[bubbleInfo.c];

		HOTween.To(bubbleIn.transform, 0.1f, new TweenParms().Prop("localScale", Vector3.one));
	}

	/// <summary>
	/// After the delay, SpikeEnable and SpikeDisable swap. The matching transition state plays, and
	/// the idle state follows after 0.33 s. Any other kind keeps its value but still receives the
	/// sleep states on its animator.
	/// </summary>
	public IEnumerator CoChangeSpikeBubble(float offsetTime)
	{
		yield return new WaitForSeconds( offsetTime );

		if (bubbleInfo.t == (int)BubbleType.SpikeEnable)
		{
			bubbleInfo.t = (int)BubbleType.SpikeDisable;
		}
		else if (bubbleInfo.t == (int)BubbleType.SpikeDisable)
		{
			bubbleInfo.t = (int)BubbleType.SpikeEnable;
		}

		if (bubbleInfo.t == (int)BubbleType.SpikeEnable)
		{
			animator.Play("awake");
		}
		else
		{
			animator.Play("sleep");
		}

		yield return new WaitForSeconds(0.33f);

		if (bubbleInfo.t == (int)BubbleType.SpikeEnable)
		{
			animator.Play("awakeIdle");
		}
		else
		{
			animator.Play("sleepIdle");
		}
	}

	/// <summary>
	/// Swaps Ghost and GhostSpike before the delay, unlike the spike and frog changers, then tweens
	/// alpha over 0.3 s between 1 and 120/255. Other kinds are left untouched.
	/// </summary>
	public IEnumerator CoChangeGhostBubble(float offsetTime)
	{
		if (bubbleInfo.t == (int)BubbleType.Ghost)
		{
			bubbleInfo.t = (int)BubbleType.GhostSpike;

			yield return new WaitForSeconds( offsetTime );

			sprite.color = new Color(1f, 1f, 1f, 1f);

			HOTween.To(sprite, 0.3f, new TweenParms().Prop("color", new Color(1, 1, 1, 120f / 255f)));
		}
        else if (bubbleInfo.t == (int)BubbleType.GhostSpike)
        {
            bubbleInfo.t = (int)BubbleType.Ghost;

            yield return new WaitForSeconds(offsetTime);

            sprite.color = new Color(1, 1, 1, 120f / 255f);

            HOTween.To(sprite, 0.3f, new TweenParms().Prop("color", new Color(1f, 1f, 1f, 1f)));
        }
	}

	/// <summary>
	/// After the delay, FrogOpen becomes FrogClose and any other kind becomes FrogOpen. The open or
	/// close state plays, then the matching idle after 0.33 s.
	/// </summary>
	public IEnumerator CoChangeFrogBubble(float offsetTime)
	{
		yield return new WaitForSeconds( offsetTime );

		if (bubbleInfo.t == (int)BubbleType.FrogOpen)
		{
			bubbleInfo.t = (int)BubbleType.FrogClose;
		}
		else 
		{
			bubbleInfo.t = (int)BubbleType.FrogOpen;
		}

        if (bubbleInfo.t == (int)BubbleType.FrogOpen)
		{
			animator.Play("open");
		}
		else
		{
			animator.Play("close");
		}

		yield return new WaitForSeconds(0.33f);

		if (bubbleInfo.t == (int)BubbleType.FrogOpen)
        {
            animator.Play("idleOpen");
        }
        else
        {
            animator.Play("idleClose");
        }
	}

    /// <summary>
    /// After the delay, PlusTurn becomes MinusTurn and any other kind becomes PlusTurn. The sprite
    /// shrinks over 0.2 s, takes the new name from _bubbleName and regrows over 0.1 s.
    /// </summary>
    public IEnumerator CoChangePlusMinusBubble(float offsetTime)
    {
        yield return new WaitForSeconds( offsetTime );

        if (bubbleInfo.t == (int)BubbleType.PlusTurn)
        {
            bubbleInfo.t = (int)BubbleType.MinusTurn;
        }
        else
        {
            bubbleInfo.t = (int)BubbleType.PlusTurn;
        }

        HOTween.To(sprite.transform, 0.2f, new TweenParms().Prop("localScale", Vector3.zero));

        yield return new WaitForSeconds(0.2f);

        sprite.spriteName = _bubbleName[(BubbleType)bubbleInfo.t];

        HOTween.To(sprite.transform, 0.1f, new TweenParms().Prop("localScale", Vector3.one));
    }

    /// <summary>
    /// Writes c before the delay, plays PaintChange, then rebuilds fully through SetData. Unlike
    /// CoChangePaintBubble, this also recomputes scores and matchedColor and resets state to Stay.
    /// </summary>
    public IEnumerator CoChangeWaterballoonBubble(float offsetTime, int color)
    {
        bubbleInfo.c = color;

        yield return new WaitForSeconds(offsetTime);

        var paintChange = BMPool.GetItem<PaintChangeHandler>("PaintChange", this.transform);
        paintChange.transform.localPosition = Vector3.zero + Vector3.back * 1f;
        paintChange.StartAnimation();

        SetData(bubbleInfo, BubbleState.Stay);
    }

    /// <summary>
    /// Honey plays HoneyCrash under parent with the honey sound. Any other type plays LadybugBubble
    /// as a child of this bubble, one unit along -z, with the leaf sound.
    /// </summary>
    public void AnimationCreateCover(BubbleType type)
    {
        if (type == BubbleType.Honey)
        {
            var crash = BMPool.GetItem<HoneyCrashHandler>("HoneyCrash", parent.transform);
            crash.transform.position = this.transform.position + Vector3.back * 5f;
            crash.Play();

            BMSoundHelper.Play("layer_honey");
        }
        else
        {
            LadybugBubbleHandler ladybug = BMPool.GetItem<LadybugBubbleHandler>("LadybugBubble", this.transform);
            ladybug.transform.localPosition = Vector3.zero + Vector3.back * 1f;
            ladybug.Play();

            BMSoundHelper.Play("layer_leaf");
        }
    }


    /// <summary>
    /// Holds the animator's fly flag for delay seconds. It needs an attached animator.
    /// </summary>
    public IEnumerator CoAnimationMoveCreator(float delay)
    {
        animator.SetBool("fly", true);

        yield return new WaitForSeconds(delay);

        animator.SetBool("fly", false);
    }

    public int GetDropScore()
    {
        return dropScore;
    }



    /// <summary>
    /// Throws the bubble to a random local point (x -5 to 5, y 4 to 7, z -7) over 0.7 s, fades the
    /// sprites and plays one of clear_bubbles1 to 6; the int Random.Range excludes 7. It then shows
    /// the match effect for c and reports a fixed score: 2500 when Coordinate.PC.IsChargingBubble
    /// accepts the kind, otherwise 500.
    /// </summary>
    public IEnumerator CoClearAnimation(int soundIndex, int clearIndex, System.Action<BubbleHandler, int> returnPoint)
    {
        HOTween.Complete(this.gameObject.GetInstanceID().ToString());

        float clearTime = 0.7f;
        Vector3 targetPos = new Vector3(Random.Range(-5f, 5f), Random.Range(4f, 7f), -7f);
        HOTween.To(this.gameObject.transform, clearTime, new TweenParms().Prop("localPosition", targetPos));

        yield return new WaitForSeconds( clearTime );

        FadeOut(sprite, 0.1f);
        FadeOut(sprite2, 0.1f);

        BMSoundHelper.Play("clear_bubbles" + Random.Range(1, 7));
        var matchAnimation = BMPool.GetItem<MatchAnimationHandler>("MatchAnimation", this.transform.parent);
        matchAnimation.transform.position = this.transform.position + Vector3.back * 1f;
        matchAnimation.StartAnimation(bubbleInfo.c);

        yield return new WaitForSeconds( 0.15f );

       	BubbleScoreHandler scoreObj = BMPool.GetItem<BubbleScoreHandler>("BubbleScore");
		scoreObj.transform.SetParent(Coordinate.PC.center.transform);
		scoreObj.transform.position = this.transform.position + Vector3.back * 50f;
		if (Coordinate.PC.IsChargingBubble(bubbleInfo.t))
		{
			scoreObj.SetData("" + 2500);
		}
		else
		{
			scoreObj.SetData("" + 500);
		}

        yield return new WaitForSeconds(0.35f);

        yield return new WaitForEndOfFrame();

        if (returnPoint != null)
        {
			if (Coordinate.PC.IsChargingBubble(bubbleInfo.t))
			{
        		returnPoint(this, 2500);
			}
			else {
				returnPoint(this, 500);
			}
        }
    }

	/// <summary>
	/// Starts at scale 0.1 and grows to Coordinate.sizeX times scale over 0.3 s, with EaseOutBack
	/// overshooting before it settles. callback runs afterwards if it is given.
	/// </summary>
	public IEnumerator CoAppearBubble(System.Action callback, float scale = 1f)
	{
		transform.localScale = new Vector3(0.1f, 0.1f, 0.1f);
		HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", Vector3.one * Coordinate.sizeX * scale).Ease(EaseType.EaseOutBack));

		yield return new WaitForSeconds(0.3f);
		
		if (callback != null)
		{
			callback();
		}
	}

	/// <summary>
	/// Shrinks to 0.1 over 0.3 s. Unlike CoAppearBubble, callback is not null-checked, so a null
	/// throws NullReferenceException.
	/// </summary>
	public IEnumerator CoDisappearBubble(System.Action callback)
	{
		HOTween.To(transform, 0.3f, new TweenParms().Prop("localScale", new Vector3(0.1f, 0.1f, 0.1f)));

		yield return new WaitForSeconds(0.3f);

		callback();
	}

    /// <summary>
    /// Instantiates a fresh copy of the particle prefab on every call and parents it to this bubble
    /// at local z -5. The copy is not tracked by InitBubble.
    /// </summary>
    public void PlaySmoke()
    {
        var particle = Instantiate(smokeParticle);
        particle.transform.parent = transform;
        particle.transform.localPosition = Vector3.zero + Vector3.back * 5f;
        particle.Play();
    }

	/// <summary>
	/// Waits a random 0.1 to 1.2 s so clouds started together sway out of step. It then loops a 2.4
	/// s sequence forever: rotation swings from 5 to -5 and back over 1.2 s each way, while y scale
	/// squashes to 0.9 and back twice per loop.
	/// </summary>
	private IEnumerator CoCloudAnimation() 
	{
		yield return new WaitForSeconds(Random.Range(0.1f, 1.2f));
		sprite.transform.localRotation = Quaternion.Euler(0f, 0f, 5f);

		Sequence bubbleSequence = new Sequence(new SequenceParms()
			.Id(this.GetInstanceID().ToString() + "Cloud")
			.Loops(-1, LoopType.Restart));
		
		bubbleSequence.Insert(0f, HOTween.To( sprite.transform, 1.2f, new TweenParms()
																	.Prop("localRotation", Quaternion.Euler(0f, 0f, -5f))
																	.Ease(EaseType.EaseInOutQuad)));
		bubbleSequence.Insert(1.2f, HOTween.To( sprite.transform, 1.2f, new TweenParms()
																	.Prop("localRotation", Quaternion.Euler(0f, 0f,5f))
																	.Ease(EaseType.EaseInOutQuad)));
		bubbleSequence.Insert(0f, HOTween.To( sprite.transform, 0.6f, new TweenParms()
																	.Prop("localScale", new Vector3(1f, 0.9f, 1f))
																	));
		bubbleSequence.Insert(0.6f, HOTween.To( sprite.transform, 0.6f, new TweenParms()
																	.Prop("localScale", new Vector3(1f, 1, 1f))
																	));
		bubbleSequence.Insert(1.2f, HOTween.To( sprite.transform, 0.6f, new TweenParms()
																	.Prop("localScale", new Vector3(1f, 0.9f, 1f))
																	));
		bubbleSequence.Insert(1.8f, HOTween.To( sprite.transform, 0.6f, new TweenParms()
																	.Prop("localScale", new Vector3(1f, 1, 1f))
																	));
			
		bubbleSequence.Play();
	}

    /// <summary>
    /// Creates the tail once, at local z +0.1, and clears its particles on every call, including
    /// the first.
    /// </summary>
    public void StartTail()
    {
        if (tailParticle == null)
        {
            tailParticle = BMPool.GetItem<TailParticleHandler>("Tail", this.transform);
            tailParticle.transform.localPosition = new Vector3(0, 0, 0.1f);
            tailParticle.transform.localScale = new Vector3(1f, 1f, 1f);
        }
        
        tailParticle.Clear();
    }

    public bool HasTail()
    {
        return tailParticle != null;
    }

	/// <summary>
	/// Called by OnDisable and DoDataExchange, so a tail never outlives the bubble's current setup.
	/// </summary>
	public void StopTail()
    {
        if (tailParticle != null)
        {
            Destroy(tailParticle.gameObject);
            tailParticle = null;
        }
    }

    /// <summary>
    /// Unlike StartTail, this does nothing when a tail already exists. A new tail grows to double
    /// scale over 0.5 s.
    /// </summary>
    public void StartShooterComboTail()
    {
        if (tailParticle == null)
        {
            tailParticle = BMPool.GetItem<TailParticleHandler>("Tail", this.transform);
            tailParticle.transform.localPosition = new Vector3(0, 0, 0.1f);
            tailParticle.transform.localScale = new Vector3(1f, 1f, 1f);
            HOTween.To(tailParticle.transform, 0.5f, "localScale", new Vector3(2f,2f,2f));
        }
    }

    /// <summary>
    /// Only a bubble with objname "bubble" that is not the spinner center, in GAMESTATE.PLAY and in
    /// the Stay state, reacts, and only to a collider named "mask". Coordinate.PC then removes it
    /// at its x/y and, after that, drops unlinked bubbles.
    /// </summary>
    void OnCollisionEnter2D(Collision2D col)
    {
        if ( objname != "bubble")
        {
            return;
        }

        if (isCenterBubble == true)
        {
            return;
        }

        if (Coordinate.PC.State != GAMESTATE.PLAY)
        {
            return;
        }

        if (col.gameObject.name.Equals("mask"))
        {
            if (state != BubbleState.Stay)
            {
                return;
            }

            Coordinate.PC.DestroyByWall(bubbleInfo.x, bubbleInfo.y);

            Coordinate.PC.DropUnlinkBubbles();
        }
    }
}
