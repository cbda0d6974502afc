/*
 * Turns a ScrollRect into a horizontal pager that snaps to whole pages. Pages are the content's
 * children plus any added by AddPage, laid out left to right. The content position for a page is
 * that page's local position with x negated: setting CurrentIndex jumps there, while MoveTo only
 * sets a destination that Update eases toward when no drag is in progress. On release, a drag
 * either settles on the nearest page or, for a quick flick, steps one page. Each scroll change
 * recomputes which pages overlap the view, raises the appear and disappear callbacks, and
 * refreshes the optional indicator toggles.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

[RequireComponent(typeof(ScrollRect))]
public class UScrollPage : MonoBehaviour, IBeginDragHandler, IEndDragHandler, IDragHandler
{   
    /// <summary>
    /// Chooses whether BuildIndicator places the indicator row above the view's top edge or below
    /// its bottom edge.
    /// </summary>
    public enum INDICATOR_POSITION
    {
        TOP = 0,
        BOTTOM
    }

    [Tooltip("Swipe speed")]
    public float transferSpeed = 10.0f;

    [Tooltip("Movement per second for fast swipe")]
    public float swipeMoveThreshold = 5.0f;

    [Tooltip("Duration sec for fast swipe")]
    public float swipeTimeThreshold = 0.3f;

    [Tooltip("Distance between indicators and scroll")]
    public float indicatorFromScroll = 10.0f;

    [Tooltip("Gap between pages")]
    public int pageGap;

    [Tooltip("Use indicator")]
    public bool useIndicator;

    [Tooltip("Gap between indicators")]
    public float indicatorGap;

    [Tooltip("Selected indicator")]
    public Sprite indicatorSelected;

    [Tooltip("Unselected indicator")]
    public Sprite indicatorUnselected;

    [Tooltip("Indicator Position")]
    public INDICATOR_POSITION indicatorPosition = INDICATOR_POSITION.BOTTOM;

    /// <summary>
    /// Called from InvalidatePages with the page index and transform when a page starts overlapping
    /// the view; null means no callback.
    /// </summary>
    public Action<int, RectTransform> onAppearPage;

    /// <summary>
    /// Called the same way when a page stops overlapping the view.
    /// </summary>
    public Action<int, RectTransform> onDisappearPage;

    /// <summary>
    /// Stays true between OnBeginDrag and OnEndDrag; while it is true, Update leaves the content to
    /// the ScrollRect.
    /// </summary>
    private bool     dragging;
    /// <summary>
    /// The start index, position and time of a drag are captured in OnBeginDrag and read by
    /// OnEndDrag and FastSwipe.
    /// </summary>
    private float    downValue;
    private float    pressTime;
    private int      beginDragIndex;
    /// <summary>
    /// The content local position that Update eases toward; the CurrentIndex setter, MoveTo and
    /// InvalidateContentSize write it.
    /// </summary>
    private Vector3  destination;
    /// <summary>
    /// The size of each indicator toggle, taken from the selected sprite; it stays zero if no
    /// sprite is set.
    /// </summary>
    private Vector2  indicatorSize;
    private ScrollRect      scrollRect;
    private RectTransform   content;
    private ToggleGroup     indicatorRoot;
    private RectTransform   scrollRectTF; 
    /// <summary>
    /// Holds the page indices that overlapped the view at the last InvalidatePages, so the next
    /// call can tell new pages from departed ones.
    /// </summary>
    private List<int>       visiblePages = new List<int>();
    private List<RectTransform> pages = new List<RectTransform>();
    private List<Toggle> indicators = new List<Toggle>();

    #region Lifecycle Methods
    /// <summary>
    /// Awake runs before OnEnable and Start, so scrollRect and content already exist when OnEnable
    /// subscribes.
    /// </summary>
    private void Awake()
    {
        Initialize();    
    }

    private void Start()
    {
        InvalidatePages();
    }

    private void OnEnable()
    {
        InvalidatePages();
        scrollRect.onValueChanged.AddListener(OnValueChanged);
    }

    private void OnDisable()
    {
        scrollRect.onValueChanged.RemoveListener(OnValueChanged);
    }

    private void Update()
    {
        // With transferSpeed 10 and a deltaTime of 0.016, each frame closes 16% of the remaining
        // gap, so motion slows near the target; the snap below finishes the approach.
        if(dragging == false)
        {
            content.localPosition = Vector3.Lerp(content.localPosition, destination, transferSpeed * Time.deltaTime);
            if( Mathf.Approximately( 0.0f, Vector3.Distance( content.localPosition, destination ) ) )
            {
                content.localPosition = destination;
            }
        }
    }
    #endregion

    #region Events Methods
    private void OnValueChanged(Vector2 v)
    {
        InvalidatePages();
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Add page.
    /// </summary>
    /// <param name="page">Page.</param>
    public void AddPage(RectTransform page)
    {
        // The new page goes one previous width plus pageGap past the previous page: a previous
        // page at 200 that is 300 wide, with a gap of 20, gives 520. The first page starts at half
        // the view width, as in ArrangePages.
        float posX = 0.0f;

        if( pages.Count > 0 )
        {
            RectTransform prevPage = pages[pages.Count-1];
            posX = prevPage.anchoredPosition.x + prevPage.sizeDelta.x + pageGap;
        }
        else
        {
            posX = scrollRectTF.sizeDelta.x * 0.5f;
        }

        page.SetParent( content, false );
        page.pivot = new Vector2(0.5f, 0.5f);
        // Anchors sit on the content's left edge, so the anchored x is measured from that edge.
        page.anchorMin = new Vector2(0.0f, 0.5f);
        page.anchorMax = new Vector2(0.0f, 0.5f);
        page.anchoredPosition = new Vector2(posX, 0.0f);
        pages.Add( page );
        InvalidateContentSize();

        if( useIndicator == true )
        {
            BuildIndicator();
        }

        // The first page added snaps the content to it immediately.
        if( pages.Count == 1 )
        {
            CurrentIndex = 0;
        }
    }

    /// <summary>
    /// Removes the page.
    /// </summary>
    /// <returns>The page.</returns>
    /// <param name="index">Index.</param>
    public RectTransform RemovePage( int index )
    {
        if( index < 0 || index >= pages.Count )
        {
            Debug.LogError( "UScrollPage.RemovePage : Out of index" );
            return null;
        }

        RectTransform removed = pages[index];
        pages.RemoveAt( index );
        // Visible indices follow the list: the removed page leaves them and later ones move down.
        visiblePages.Remove( index );
        for( int i = 0; i < visiblePages.Count; ++i )
        {
            if( visiblePages[i] > index )
            {
                visiblePages[i]--;
            }
        }
        // The detached page is handed back to the caller. ArrangePages then closes the gap and
        // snaps to the nearest remaining page.
        removed.SetParent( null, false );
        ArrangePages();

        if( useIndicator == true )
        {
            BuildIndicator();
        }

        return removed;
    }

    /// <summary>
    /// The getter returns the page nearest the current content position, or -1 when content is null
    /// or there are no pages.
    /// </summary>
    public int CurrentIndex
    {
        get 
        { 
            if( content == null )
            {
                Debug.LogError( "UScrollPage.CurrentIndex : Content is null." );
                return -1;
            }

            return GetClosestIndex(); 
        }

        set
        {
            // Out-of-range values are ignored. A valid value jumps without animation and also
            // resets destination, so Update does not pull the content back.
            if( value < 0 || value >= pages.Count )
            {
                return;
            }

            Vector3 pos = pages[value].localPosition;
            pos.x *= -1.0f;
            content.localPosition = pos;
            destination = content.localPosition;
        }
    }   

    public int PageCount
    {
        get { return pages.Count; }
    }

	/// <summary>
	/// This is the animated counterpart of the CurrentIndex setter: it changes only destination and
	/// leaves Update to ease the content there.
	/// </summary>
	public void MoveTo( int index )
	{
		if( pages.Count == 0 )
		{
			return;
		}

		if( Mathf.Approximately( content.localPosition.x, pages[index].localPosition.x ) )
		{
			return;
		}

		Vector3 pos = pages[index].localPosition;
		pos.x *= -1.0f;
		destination = pos;
	}

    /// <summary>
    /// MoveNext and MovePrev jump instantly through the CurrentIndex setter and do nothing at the
    /// last or first page.
    /// </summary>
    public void MoveNext()
    {
        int nextIndex = CurrentIndex + 1;
        if( nextIndex >= pages.Count )
        {
            return;
        }   

        CurrentIndex = nextIndex;
    }

    public void MovePrev()
    {
        int prevIndex = CurrentIndex - 1;
        if( prevIndex < 0 )
        {
            return;
        }   

        CurrentIndex = prevIndex;
    }
    #endregion

    #region Events Methods
    public void OnBeginDrag(PointerEventData eventData)
    {
        // Setting dragging suspends Update's easing, so the ScrollRect moves the content freely.
        dragging        = true;
        beginDragIndex  = CurrentIndex;
        downValue       = content.localPosition.x;
        pressTime       = Time.realtimeSinceStartup;
    }
        
    public void OnDrag(PointerEventData eventData)
    {
        
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        dragging = false;
        // An unchanged index means the drag ended nearest its starting page; only then can a short
        // drag count as a flick. Otherwise MoveTo eases to whichever page is now nearest.
        if( beginDragIndex == CurrentIndex )
        {
            float pressSec = Time.realtimeSinceStartup - pressTime;
            if( pressSec < swipeTimeThreshold ) 
            {
                // If FastSwipe finds the flick too slow, it sets no destination, and Update eases
                // the content back to the destination held before the drag.
                FastSwipe( pressSec );
                return;
            }

            MoveTo( CurrentIndex );
        }
        else
        {
            MoveTo( CurrentIndex );
        }
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Existing children of the content become pages in hierarchy order.
    /// </summary>
    private void Initialize()
    {
        scrollRect      = GetComponent<ScrollRect>();
        scrollRectTF    = scrollRect.transform as RectTransform;

        if( indicatorSelected != null )
        {
            indicatorSize = indicatorSelected.textureRect.size;
        }

        if( scrollRect.content == null )
        {
            Debug.LogError( "UScrollPage.Start : Content is null." );
            return;
        }

        // With inertia off and unrestricted movement, the ScrollRect neither glides nor clamps
        // after release, so settling is left to Update.
        scrollRect.inertia      = false;
        scrollRect.movementType = ScrollRect.MovementType.Unrestricted;
        content                 = scrollRect.content; 
        // The content's pivot is its left edge and its anchor is the view centre, so page x
        // positions count from that edge.
        content.pivot           = new Vector2( 0.0f, 0.5f );
        content.anchorMin       = new Vector2( 0.5f, 0.5f );
        content.anchorMax       = new Vector2( 0.5f, 0.5f );

        for( int i = 0; i < content.childCount; ++i )
        {
            RectTransform child = content.GetChild(i).GetComponent<RectTransform>();
            child.pivot = new Vector2(0.5f, 0.5f);
            child.anchorMin = new Vector2(0.0f, 0.5f);
            child.anchorMax = new Vector2(0.0f, 0.5f);
            pages.Add( child );
        }

        ArrangePages();

        if( useIndicator == true )
        {
            BuildIndicator();
        }
    }

    /// <summary>
    /// Places pages left to right, then snaps to the nearest page because positions may have
    /// shifted. For example, a 400-wide view with 300-wide pages and a gap of 20 puts pages at 200,
    /// 520 and 840.
    /// </summary>
    private void ArrangePages()
    {
        float posX = scrollRectTF.sizeDelta.x * 0.5f;
        for( int i = 0; i < pages.Count; ++i )
        {
            if( i > 0 ) 
            {
                posX += pageGap;
            }

            pages[i].anchoredPosition = new Vector2( posX, 0.0f);
            posX += pages[i].sizeDelta.x;
        }

        // The content is resized before snapping so its extent covers the newly placed pages.
        InvalidateContentSize();
        CurrentIndex = GetClosestIndex();
    }
   
    /// <summary>
    /// Compares the content position, with x negated, against each page's local position. On a tie
    /// the lower index wins, and the result is -1 when there are no pages.
    /// </summary>
    private int GetClosestIndex()
    {
        int     index    = -1;
        float   distance = float.PositiveInfinity;

        for( int i = 0; i < pages.Count; ++i )
        {
            Vector3 pos = content.localPosition;
            pos.x *= -1;
            float d = Vector3.Distance( pos, pages[i].localPosition );
            if( d < distance )
            {
                distance = d;
                index = i;
            }
        }

        return index;
    }

    private void FastSwipe( float movementSec )
    {
        // Scales the drag's average speed to one frame. For example, -120 units over 0.2 s with a
        // deltaTime of 0.016 gives -9.6, which is beyond the default threshold of 5.
        float deltaMove = (content.localPosition.x - downValue) / movementSec * Time.deltaTime;
        if( Mathf.Abs(deltaMove) > swipeMoveThreshold )
        {
            // Content moving left advances to the next page and moving right goes back one page,
            // clamped to the first and last pages.
            if( deltaMove < 0 )
            {
                MoveTo( Mathf.Min( pages.Count-1, CurrentIndex + 1) );
            }
            else
            {
                MoveTo( Mathf.Max( 0, CurrentIndex - 1) );
            }
        }
    }

    private List<int> GetVisiblePageIndices()
    {
        List<int> indices    = new List<int>();
        Rect viewRect       = GetWorldRect( scrollRectTF );

        for( int i = 0; i < pages.Count; ++i )
        {
            Rect pageRect = GetWorldRect( pages[i] );
            // Because both rectangles are in world space, a page counts as visible even if only
            // part of it is in view.
            if( viewRect.Overlaps( pageRect ) )
            {
                indices.Add( i );
            }
        }

        return indices;        
    }

    /// <summary>
    /// GetWorldCorners returns bottom-left, top-left, top-right and bottom-right. The rectangle's
    /// origin is the bottom-left corner, its width is the top edge and its height is the left edge,
    /// so it is treated as axis-aligned.
    /// </summary>
    private Rect GetWorldRect( RectTransform rt )
    {
        Vector3[] worldCorners= new Vector3[4];
        rt.GetWorldCorners(worldCorners);
        return new Rect(
                        worldCorners[0].x,
                        worldCorners[0].y,
                        Vector3.Distance(worldCorners[1], worldCorners[2]),
                        Vector3.Distance(worldCorners[0], worldCorners[1]));
    }

    private void InvalidateContentSize()
    {
        // With no pages, the content returns to the view's size and origin, and destination is
        // reset to that position.
        if( pages.Count <= 0 )
        {
            content.anchoredPosition    = Vector2.zero;
            content.sizeDelta           = scrollRectTF.sizeDelta;
            destination = content.localPosition;
            return;
        }

        float halfViewWidth = scrollRectTF.sizeDelta.x * 0.5f;
        // Content width runs to the last page's position plus half a view.
        float lastPos = pages[pages.Count-1].anchoredPosition.x + halfViewWidth;
        content.sizeDelta = new Vector2( lastPos, scrollRectTF.sizeDelta.y );
    }

    private void InvalidatePages()
    {
        // Appear callbacks fire before disappear callbacks, and both compare against the previous
        // list, which is replaced afterwards. This runs from Start, from OnEnable and on every
        // scroll change.
        List<int> indices = GetVisiblePageIndices();

        for( int i = 0; i < indices.Count; ++i )
        {
            if( visiblePages.Contains(indices[i]) == false )
            {
                if( onAppearPage != null )
                {
                    onAppearPage( indices[i], pages[indices[i]] );
                }
            }
        }

        for( int i = 0; i < visiblePages.Count; ++i )
        {
            if( indices.Contains( visiblePages[i] ) == false )
            {
                if( onDisappearPage != null )
                {
                    onDisappearPage( visiblePages[i], pages[visiblePages[i]] );
                }
            }
        }

        visiblePages.Clear();
        visiblePages.AddRange( indices );
        UpdateIndicator();
    }

    private void BuildIndicator()
    {
        // The group is created only once; later calls only add or destroy toggles at the end until
        // their count matches the pages, then re-centre them.
        if( indicatorRoot == null )
        {
            indicatorRoot   = CreateIndicatorToggleGroup();

            // For example, a view 400 high with BOTTOM and indicatorFromScroll 10 gives -210,
            // while TOP gives 210. The view's own anchored y is added because the group is
            // parented to the view's parent.
            float posY = scrollRectTF.sizeDelta.y * 0.5f;
            if( indicatorPosition == INDICATOR_POSITION.TOP )
            {
                posY += indicatorFromScroll;
            }
            else
            {
                posY *= -1.0f;
                posY -= indicatorFromScroll;
            }
            posY += scrollRectTF.anchoredPosition.y;

            (indicatorRoot.transform as RectTransform).anchoredPosition = new Vector2( 0.0f, posY );
        }    

        while( indicators.Count != pages.Count )
        {
            if( pages.Count > indicators.Count )
            {
                indicators.Add( CreateIndicatorToggle(indicatorRoot) );
            }
            else if( pages.Count < indicators.Count )
            {
                Destroy( indicators[indicators.Count-1].gameObject );
                indicators.RemoveAt( indicators.Count-1 );
            }
        }

        // The row, indicatorGap apart, is centred on the group. For example, three 20-wide
        // indicators 10 apart sit at -30, 0 and 30.
        float startPos = (indicators.Count * indicatorSize.x + (indicators.Count - 1) * indicatorGap) * -0.5f;
        for( int i = 0; i < indicators.Count; ++i )
        {
            (indicators[i].transform as RectTransform).anchoredPosition = new Vector2( startPos + (i * (indicatorSize.x + indicatorGap)) + indicatorSize.x * 0.5f, 0.0f );
        }
    }

    private void UpdateIndicator()
    {
        // Turns on only the toggle for the current page; all toggles are off when CurrentIndex is
        // -1.
        int currentIndex = CurrentIndex;
        for( int i = 0; i < indicators.Count; ++i )
        {
            indicators[i].isOn = (i==currentIndex);
        }
    }

    private ToggleGroup CreateIndicatorToggleGroup()
    {
        GameObject gameObject    = new GameObject("Indicators");
        RectTransform rt         = gameObject.AddComponent<RectTransform>();
        rt.SetParent( scrollRectTF.parent, false );
        rt.anchoredPosition      = Vector2.zero;
        return gameObject.AddComponent<ToggleGroup>();
    }

    /// <summary>
    /// The toggle is not interactable and has no transition, so it is display-only. Its graphic is
    /// the selected sprite layered over the unselected background, shown while the toggle is on.
    /// </summary>
    private Toggle CreateIndicatorToggle( ToggleGroup group )
    {
        GameObject gameObject = new GameObject("Indicator");
        RectTransform rt    = gameObject.AddComponent<RectTransform>();
        rt.SetParent( group.transform, false );
        rt.anchoredPosition = Vector2.zero;
        rt.sizeDelta = indicatorSize;

        Image background = CreateToggleImage("Background", indicatorUnselected, rt);
        var mark = CreateToggleImage( "Mark", indicatorSelected, background.transform as RectTransform );

        Toggle toggle       = gameObject.AddComponent<Toggle>();
        toggle.interactable = false;
        toggle.transition   = Selectable.Transition.None ;
        toggle.graphic      = mark;
        toggle.group        = group;

        return toggle;
    }

    /// <summary>
    /// SetNativeSize runs last, so the image ends at the sprite's native pixel size after the size
    /// first set from the sprite's bounds.
    /// </summary>
    private Image CreateToggleImage( string name, Sprite sprite, RectTransform parent )
    {
        GameObject gameObject   = new GameObject(name); 
        RectTransform rt        = gameObject.AddComponent<RectTransform>();
        rt.SetParent( parent, false );
        rt.anchoredPosition     = Vector2.zero;
        rt.sizeDelta            = sprite.bounds.size;
        gameObject.AddComponent<CanvasRenderer>();

        Image image = gameObject.AddComponent<Image>();
        image.sprite = sprite;
        image.preserveAspect = true;
        image.SetNativeSize();
        return image;    
    }
    #endregion
}
