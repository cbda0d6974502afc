/*
 * Runs an in-editor builder for a hex-offset bubble board. Each frame, mouse and key input is
 * turned into board cells, which are filled or cleared in three parallel layers: plain bubbles at
 * z 0, covers at z -1 and creators at z -2. Each layer is a BubbleHandler array of
 * Coordinate.width by 100, and odd rows lack the last column. Init must run before editing input
 * or LevelLoad, because it sizes cells from the camera, reallocates the three arrays and rebuilds
 * the background tiles. Placement reads color and type from the shared currentBubble, which the
 * two-row shift routines borrow and restore, and GetBubbles, GetCovers and GetCreators read the
 * layers back out as data.
 */
using System.Collections.Generic;
using UnityEngine;

public class EditCtrl : MonoBehaviour
{
	/// <summary>
	/// Converts mouse positions into world points, and supplies the visible width that Init divides
	/// into cell sizes.
	/// </summary>
	public Camera viewCamera;
	/// <summary>
	/// Parent of every bubble and background tile. Cell positions are local to it, so the arrow-key
	/// pan and zoom move and scale the whole board, and input points are mapped back into its local
	/// space before lookup.
	/// </summary>
	public GameObject board;

	/// <summary>
	/// Background tiles built by DefaultBoardMake, kept so Init and Delete can release them.
	/// </summary>
	private List<GameObject> defaultBoards = new List<GameObject>();
	/// <summary>
	/// Plain bubble layer indexed [x, y]; GetCovers and GetCreators also consult it to decide what
	/// to export.
	/// </summary>
	private BubbleHandler[,] grid;

	/// <summary>
	/// Cover and creator layers share grid's size and indexing and are drawn in front of it at z -1
	/// and -2.
	/// </summary>
	private BubbleHandler[,] gridCover;
	private BubbleHandler[,] gridCreator;
	/// <summary>
	/// Color c and type t of the piece being painted; the type also decides which layer drag input
	/// edits.
	/// </summary>
	public Data.Bubble currentBubble;

	public Data.Level currentLevel;
	/// <summary>
	/// Last cell handled by a two-row shift. A repeat of the same cell is ignored, so holding the
	/// button shifts only once.
	/// </summary>
	private Point prevPoint;

	/// <summary>
	/// The left button paints and the right button erases; holding X switches each button to
	/// inserting or removing two rows at the pointer instead.
	/// </summary>
	private void Update() {
		// pc
		if (Input.GetKey(KeyCode.Mouse0))
        {
			Vector3 inputPosition = Vector3.zero;
            // The pointer position is read from the mouse.
            inputPosition = Input.mousePosition;
			if (Input.GetKey(KeyCode.X))
            {
				OnMouseLeftClick(inputPosition);
			}
            else
            {
                OnMouseLeftDrag(inputPosition);
                // Resetting here means the next X-click is never swallowed as a repeat of an old
                // point.
                this.prevPoint = new Point(-1, -1);
            }
		}
		else if (Input.GetKey(KeyCode.Mouse1))
        {
            Vector3 inputPosition = Vector3.zero;
			inputPosition = Input.mousePosition;
			if (Input.GetKey(KeyCode.X))
            {
				OnMouseRightClick(inputPosition);
            }
            else
            {
				OnMouseRightDrag(inputPosition);
				prevPoint = new Point(-1,-1);
            }
		}
        else
        {
			// With no button held the repeat guard is reset, so a fresh X-click always acts.
			prevPoint = new Point(-1, -1);
		}
		// pc용 키보드 보드 위아래 이동 ---
		if (Input.GetKey(KeyCode.DownArrow))
        {
			// Panning moves one local unit per frame, and the return skips the zoom keys for that
			// frame.
			board.transform.localPosition += Vector3.up * 1;
			return;
		}
        else if (Input.GetKey(KeyCode.UpArrow))
        {
			board.transform.localPosition += Vector3.down * 1;
			return;
		}

		// pc용 키보드 확대 축소 ---
		if (Input.GetKey(KeyCode.LeftArrow)) {
			// Zoom steps by 0.1 per frame, and the bound is tested before each step.
			if (board.transform.localScale.x > 0.5f) {
				board.transform.localScale -= Vector3.one * 0.1f;
			}
		}
		else if (Input.GetKey(KeyCode.RightArrow)) {
			if (board.transform.localScale.x < 1.0f) {
				board.transform.localScale += Vector3.one * 0.1f;
			}
		}
	}

	/// <summary>
	/// Places pooled bubble objects for the level's bubbles, covers and creators into their layers
	/// at z 0, -1 and -2. It assumes Init has allocated the arrays and that every x, y lies within
	/// width by 100. The bubbles array is read without a null check, while null covers or creators
	/// are skipped.
	/// </summary>
	public void LevelLoad(Data.Level _currentLevel)
	{
		currentLevel = _currentLevel;
		// 각각 배열에 칸을 생성
		for (var i = 0; i < currentLevel.bubbles.Length; i++)
		{
			var position = Coordinate.PuzzleToWorld(currentLevel.bubbles[i].x, currentLevel.bubbles[i].y);
			position.z = 0;
			var bubble = BMPool.GetItem<BubbleHandler>("Bubble", null);
			bubble.transform.parent = board.transform;
			bubble.transform.localPosition = position;
			bubble.transform.localScale = Vector3.one * Coordinate.sizeX;
			bubble.name = "bubble";
			grid[currentLevel.bubbles[i].x, currentLevel.bubbles[i].y] = bubble;
			grid[currentLevel.bubbles[i].x, currentLevel.bubbles[i].y].SetData(currentLevel.bubbles[i], BubbleState.Stay);
		}

		if (currentLevel.covers != null)
		{
			for (var i = 0; i < currentLevel.covers.Length; i++)
			{
				var position = Coordinate.PuzzleToWorld(currentLevel.covers[i].x, currentLevel.covers[i].y);
				position.z = -1;
				var bubble = BMPool.GetItem<BubbleHandler>("Bubble", null);
				bubble.transform.parent = board.transform;
				bubble.transform.localPosition = position;
				bubble.transform.localScale = Vector3.one * Coordinate.sizeX;
				bubble.name = "bubble";
				gridCover[currentLevel.covers[i].x, currentLevel.covers[i].y] = bubble;
				gridCover[currentLevel.covers[i].x, currentLevel.covers[i].y].SetData(currentLevel.covers[i],
					BubbleState.Stay);
			}
		}

		if (currentLevel.creators != null)
		{
			for (var i = 0; i < currentLevel.creators.Length; i++)
			{
				var position = Coordinate.PuzzleToWorld(currentLevel.creators[i].x, currentLevel.creators[i].y);
				position.z = -2;
				var bubble = BMPool.GetItem<BubbleHandler>("Bubble", null);
				bubble.transform.parent = board.transform;
				bubble.transform.localPosition = position;
				bubble.transform.localScale = Vector3.one * Coordinate.sizeX;
				bubble.name = "bubble";
				gridCreator[currentLevel.creators[i].x, currentLevel.creators[i].y] = bubble;
				gridCreator[currentLevel.creators[i].x, currentLevel.creators[i].y].SetData(currentLevel.creators[i],
					BubbleState.Stay);
			}
		}
	}

	/// <summary>
	/// Sizes cells so Coordinate.width of them span the camera's visible width, then releases every
	/// pooled object in the three layers and the background, allocates empty arrays and rebuilds
	/// the background. Example: a visible width of 11 units with width 11 gives sizeX 1.0 and sizeY
	/// 0.866.
	/// </summary>
	public void Init()
	{
		var screenSize = GetScreenSize();
		var radius = screenSize.x / Coordinate.width;
		Coordinate.sizeX = 1.0f * radius;
		Coordinate.sizeY = 0.866f * radius;
		// Grid 지우기
		if (grid != null)
			for (var i = 0; i < Coordinate.width; i++)
				for (var j = 0; j < 100; j++)
					if (grid[i, j] != null)
					{
						BMPool.Abandon(grid[i, j].gameObject);
						grid[i, j] = null;
					}

		if (gridCover != null)
			for (var i = 0; i < Coordinate.width; i++)
				for (var j = 0; j < 100; j++)
					if (gridCover[i, j] != null)
					{
						BMPool.Abandon(gridCover[i, j].gameObject);
						gridCover[i, j] = null;
					}

		if (gridCreator != null)
			for (var i = 0; i < Coordinate.width; i++)
				for (var j = 0; j < 100; j++)
					if (gridCreator[i, j] != null)
					{
						BMPool.Abandon(gridCreator[i, j].gameObject);
						gridCreator[i, j] = null;
					}

		// New arrays always have 100 rows, and every row loop in this class assumes that count.
		grid = new BubbleHandler[Coordinate.width, 100];
		gridCover = new BubbleHandler[Coordinate.width, 100];
		gridCreator = new BubbleHandler[Coordinate.width, 100];
		// The paint piece resets to color 0, type 0.
		currentBubble = new Data.Bubble();
		currentBubble.x = 0;
		currentBubble.y = 0;
		currentBubble.c = 0;
		currentBubble.t = 0;
		for (var i = 0; i < defaultBoards.Count; i++)
			BMPool.Abandon(defaultBoards[i].gameObject);
		defaultBoards.Clear();
		DefaultBoardMake();
	}

	// 요구사항에 의해 기본값으로 바꿈
	public void SetSpinnerBoard(bool isSpinner)
	{
		// The spinner always sits at cell (5, 6). Turning it off removes only a spinner-type
		// bubble there and leaves any other bubble alone. Turning it on clears that cell in all
		// three layers, then places a spinner with color 0 in the plain layer.
		var spot = new Point(5, 6);
		var bubble = new Data.Bubble();
		// 스피너 해제
		if (isSpinner == false) {
			if(grid[spot.x, spot.y] != null) {
				bubble = grid[spot.x, spot.y].bubbleInfo;
				if(bubble != null && bubble.t == (int)BubbleType.Spinner) {
					BMPool.Abandon(grid[spot.x, spot.y].gameObject);
					grid[spot.x, spot.y] = null;
					return;
				}
			}
		}
        else { 

			if(grid[spot.x, spot.y] != null) {
				BMPool.Abandon(grid[spot.x, spot.y].gameObject);
				grid[spot.x, spot.y] = null;
			}

			if (gridCover[spot.x, spot.y] != null) {
				BMPool.Abandon(gridCover[spot.x, spot.y].gameObject);
				gridCover[spot.x, spot.y] = null;
			}

			if (gridCreator[spot.x, spot.y] != null) {
				BMPool.Abandon(gridCreator[spot.x, spot.y].gameObject);
				gridCreator[spot.x, spot.y] = null;
			}

			bubble.x = spot.x;
			bubble.y = spot.y;
			bubble.c = 0;
			bubble.t = (int)BubbleType.Spinner;
			var position = Coordinate.PuzzleToWorld(spot.x, spot.y);
			position.z = 0;
			var go = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
			go.transform.localPosition = position;
			go.transform.localScale = Vector3.one * Coordinate.sizeX;
			grid[spot.x, spot.y] = go;
			grid[spot.x, spot.y].SetData(bubble, BubbleState.Stay);
		}
	}
	/// <summary>
	/// Fills a hexagon centred on (5, 6) with plain bubbles of color 99. Rows run from 6 -
	/// shapeSize to 6 + shapeSize, and each row loses one cell per step away from row 6. Example
	/// with shapeSize 2: length 5, widths 3, 4, 5, 4, 3; row 6 spans x 3..7, row 5 spans 3..6 and
	/// row 4 spans 4..6. Indices are not checked, so shapeSize must keep every cell inside the
	/// grid.
	/// </summary>
	public void MakeHexagon(int shapeSize)
	{
		// 지정 좌표 x,y
		Point spot = new Point(5,6);

		int length = shapeSize * 2 + 1;
		for(int j=spot.y- shapeSize; j<= spot.y + shapeSize;j++)
        {
			int width = length - Mathf.Abs(spot.y - j);

		    // Half the width, truncated, is placed left of x 5, so even widths put one more cell
		    // on the left than on the right.
		    int start = spot.x - (int)(width * 0.5f);
			int end = start + width;
			for(int i=start; i<end;i++)
            {
				var bubbleInfo = new Data.Bubble();
				bubbleInfo.x = i;
				bubbleInfo.y = j;
			    bubbleInfo.c = 99;
				bubbleInfo.t = 0;
				Vector3 position = Coordinate.PuzzleToWorld(bubbleInfo.x, bubbleInfo.y);
				position.z = 0;
				var go = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
			    go.transform.localPosition = position;
			    go.transform.localScale = Vector3.one * Coordinate.sizeX;
			    grid[bubbleInfo.x, bubbleInfo.y] = go;
			    grid[bubbleInfo.x, bubbleInfo.y].SetData(bubbleInfo, BubbleState.Stay);
			}
		}
    }

	/// <summary>
	/// Fills a triangle that narrows toward larger y. Rows run from 6 - shapeSize to 6 +
	/// 2*shapeSize - 1, and width = length + (6 - j) shrinks by one per row. Example with shapeSize
	/// 2: rows 4..9 with widths 7, 6, 5, 4, 3, 2.
	/// </summary>
	public void MakeTriangle(int shapeSize)
    {
		// 지정 좌표 x,y
		Point spot = new Point(5, 6);

		int length = shapeSize * 2 + 1;
		for(int j = spot.y - shapeSize; j <= spot.y + shapeSize*2 - 1; j++)
        {
			int width = length + (spot.y - j);

			int start = spot.x - (int)(width * 0.5f);
			int end = start + width;
			for(int i=start; i<end;i++)
            {
				// The first, widest row drops its two end cells; with shapeSize 2, row 4 spans x
				// 2..8 and keeps 3..7.
				if(j==spot.y-shapeSize)
                {
					if (i == spot.x - (int)(width * 0.5f) || i == end-1)
					{
						continue;
					}
                }

				var bubbleInfo = new Data.Bubble();
				bubbleInfo.x = i;
				bubbleInfo.y = j;
				bubbleInfo.c = 99;
				bubbleInfo.t = 0;
				Vector3 position = Coordinate.PuzzleToWorld(bubbleInfo.x, bubbleInfo.y);
				position.z = 0;
				var go = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
				go.transform.localPosition = position;
				go.transform.localScale = Vector3.one * Coordinate.sizeX;
				grid[bubbleInfo.x, bubbleInfo.y] = go;
				grid[bubbleInfo.x, bubbleInfo.y].SetData(bubbleInfo, BubbleState.Stay);
			}
		}
	}

	/// <summary>
	/// Overlays the MakeTriangle shape with its mirror, which narrows toward smaller y. The second
	/// pass runs from 6 + shapeSize down to 7 - 2*shapeSize, uses width = length + (j - 6), and
	/// trims the ends of its widest row.
	/// </summary>
	public void MakeStar(int shapeSize)
	{
		// 지정 좌표 x,y
		Point spot = new Point(5, 6);
		int length = shapeSize * 2 + 1;

		for (int j = spot.y - shapeSize; j <= spot.y + shapeSize*2 - 1; j++)
		{
			int width = length + (spot.y - j);

			int start = spot.x - (int)(width * 0.5f);
			int end = start + width;
			for (int i = start; i < end; i++)
			{
                if (j == spot.y - shapeSize)
                {
                    if (i == spot.x - (int)(width * 0.5f) || i == end - 1)
                    {
                        continue;
                    }
                }

                var bubbleInfo = new Data.Bubble();
				bubbleInfo.x = i;
				bubbleInfo.y = j;
				bubbleInfo.c = 99;
				bubbleInfo.t = 0;
				Vector3 position = Coordinate.PuzzleToWorld(bubbleInfo.x, bubbleInfo.y);
				position.z = 0;
				var go = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
				go.transform.localPosition = position;
				go.transform.localScale = Vector3.one * Coordinate.sizeX;
				grid[bubbleInfo.x, bubbleInfo.y] = go;
				grid[bubbleInfo.x, bubbleInfo.y].SetData(bubbleInfo, BubbleState.Stay);
			}
		}
		for (int j = spot.y + shapeSize; j >= spot.y - shapeSize*2 + 1; j--)
		{
			int width = length + (j - spot.y);

			int start = spot.x - (int)(width * 0.5f);
			int end = start + width;
			for (int i = start; i < end; i++)
			{
                if (j == spot.y + shapeSize)
                {
                    if (i == spot.x - (int)(width * 0.5f) || i == end - 1)
                    {
                        continue;
                    }
                }

                // Cells already placed by the first pass are skipped, so each overlapping cell
                // holds one bubble.
                if (grid[i,j] != null)
                {
					continue;
                }

				var bubbleInfo = new Data.Bubble();
				bubbleInfo.x = i;
				bubbleInfo.y = j;
				bubbleInfo.c = 99;
				bubbleInfo.t = 0;
				Vector3 position = Coordinate.PuzzleToWorld(bubbleInfo.x, bubbleInfo.y);
				position.z = 0;
				var go = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
				go.transform.localPosition = position;
				go.transform.localScale = Vector3.one * Coordinate.sizeX;
				grid[bubbleInfo.x, bubbleInfo.y] = go;
				grid[bubbleInfo.x, bubbleInfo.y].SetData(bubbleInfo, BubbleState.Stay);
			}
		}
	}

    /// <summary>
    /// Uses the same row widths as MakeHexagon, but the top, middle and bottom rows lose their
    /// first and last cells to round the outline. With shapeSize 2, row 6 keeps x 4..6 instead of
    /// 3..7.
    /// </summary>
    public void MakeCircle(int shapeSize)
    {
        // 지정 좌표 x,y
        Point spot = new Point(5, 6);

        int length = shapeSize * 2 + 1;
        for (int j = spot.y - shapeSize; j <= spot.y + shapeSize; j++)
        {
            int width = length - Mathf.Abs(spot.y - j);

            int start = spot.x - (int)(width * 0.5f);
            int end = start + width;
            for (int i = start; i < end; i++)
            {
                if(j== spot.y- shapeSize || j == spot.y || j == spot.y+ shapeSize)
                {
                    if(i == spot.x - (int)(width * 0.5f) || i == end - 1)
                    {
                        continue;
                    }
                }

                var bubbleInfo = new Data.Bubble();
                bubbleInfo.x = i; 
                bubbleInfo.y = j;
				bubbleInfo.c = 99;
                bubbleInfo.t = 0;
                Vector3 position = Coordinate.PuzzleToWorld(bubbleInfo.x, bubbleInfo.y);
                position.z = 0;
                var go = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
                go.transform.localPosition = position;
                go.transform.localScale = Vector3.one * Coordinate.sizeX;
                grid[bubbleInfo.x, bubbleInfo.y] = go;
                grid[bubbleInfo.x, bubbleInfo.y].SetData(bubbleInfo, BubbleState.Stay);
            }
        }
    }

	/// <summary>
	/// Rows span 6 - 2*shapeSize to 6 + 2*shapeSize, twice the hexagon's height, so width = length
	/// - |6 - j| tapers to one cell at both tips. With shapeSize 2: rows 2..10 with widths 1, 2, 3,
	/// 4, 5, 4, 3, 2, 1, and row 2 holds only x 5.
	/// </summary>
	public void MakeDiamond(int shapeSize)
    {
		// 지정 좌표 x,y
		Point spot = new Point(5, 6);

		int length = shapeSize * 2 + 1;
		for (int j = spot.y - shapeSize * 2; j <= spot.y + shapeSize * 2; j++)
		{
			int width = length - Mathf.Abs(spot.y - j);

			int start = spot.x - (int)(width * 0.5f);
			int end = start + width;
			for (int i = start; i < end; i++)
			{
				var bubbleInfo = new Data.Bubble();
				bubbleInfo.x = i;
				bubbleInfo.y = j;
				bubbleInfo.c = 99;
				bubbleInfo.t = 0;
				Vector3 position = Coordinate.PuzzleToWorld(bubbleInfo.x, bubbleInfo.y);
				position.z = 0;
				var go = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
				go.transform.localPosition = position;
				go.transform.localScale = Vector3.one * Coordinate.sizeX;
				grid[bubbleInfo.x, bubbleInfo.y] = go;
				grid[bubbleInfo.x, bubbleInfo.y].SetData(bubbleInfo, BubbleState.Stay);
			}
		}
	}


	/// <summary>
	/// Every row holds exactly length cells, and only its start shifts. The start moves by half the
	/// row's offset from 6, truncated toward zero, plus one extra step left on odd rows below the
	/// centre, which slants the shape.
	/// </summary>
	public void MakeParallelogram(int shapeSize)
    {
		// 지정 좌표 x,y
		Point spot = new Point(5, 6);
		int length = shapeSize * 2 + 1;
		for(int j = spot.y - shapeSize; j <= spot.y + shapeSize; j++)
        {
			// Example with shapeSize 2 (length 5): rows 4, 5 and 6 start at x 4, 3 and 3; row 7
			// gives 3 + 0 - 1 = 2, and row 8 gives 3 - 1 = 2.
			int startX = spot.x - (int)(length * 0.5f) + (int)((spot.y-j) * 0.5f);
			if ((spot.y - j) < 0 && j%2 == 1)
			{
				startX--;
			}
			int endX = startX + length;
			for(int i =startX; i <endX; i++)
            {
				var bubbleInfo = new Data.Bubble();
				bubbleInfo.x = i;
				bubbleInfo.y = j;
				bubbleInfo.c = 99;
				bubbleInfo.t = 0;
				Vector3 position = Coordinate.PuzzleToWorld(bubbleInfo.x, bubbleInfo.y);
				position.z = 0;
				var go = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
				go.transform.localPosition = position;
				go.transform.localScale = Vector3.one * Coordinate.sizeX;
				grid[bubbleInfo.x, bubbleInfo.y] = go;
				grid[bubbleInfo.x, bubbleInfo.y].SetData(bubbleInfo, BubbleState.Stay);
			}
		}

	}

	/// <summary>
	/// Fills rows 6 - shapeSize to 6 + shapeSize, each starting at x 5 - shapeSize, and odd rows
	/// drop their last cell. With shapeSize 2, even rows span x 3..7 and odd rows span 3..6.
	/// </summary>
	public void MakeRectangle(int shapeSize)
    {
		// 지정 좌표 x,y
		Point spot = new Point(5, 6);
		int length = shapeSize * 2 + 1;
		for (int j = spot.y - shapeSize; j <= spot.y + shapeSize; j++)
		{
			int startX = spot.x - (int)(length * 0.5f);
			int endX = startX + length;
			if (j % 2 == 1)
            {
				endX--;
            }
			for (int i = startX; i < endX; i++)
			{
				var bubbleInfo = new Data.Bubble();
				bubbleInfo.x = i;
				bubbleInfo.y = j;
				bubbleInfo.c = 99;
				bubbleInfo.t = 0;
				Vector3 position = Coordinate.PuzzleToWorld(bubbleInfo.x, bubbleInfo.y);
				position.z = 0;
				var go = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
				go.transform.localPosition = position;
				go.transform.localScale = Vector3.one * Coordinate.sizeX;
				grid[bubbleInfo.x, bubbleInfo.y] = go;
				grid[bubbleInfo.x, bubbleInfo.y].SetData(bubbleInfo, BubbleState.Stay);
			}
		}
	}

	// 보드 비우기
	public void Delete()
	{
		// Releases every bubble in the three layers but keeps the arrays allocated. Background
		// tiles are removed with Destroy rather than returned to the pool, and their list is
		// emptied.
		if (grid != null)
			for (var i = 0; i < Coordinate.width; i++)
				for (var j = 0; j < 100; j++)
					if (grid[i, j] != null)
					{
						BMPool.Abandon(grid[i, j].gameObject);
						grid[i, j] = null;
					}

		if (gridCover != null)
			for (var i = 0; i < Coordinate.width; i++)
				for (var j = 0; j < 100; j++)
					if (gridCover[i, j] != null)
					{
						BMPool.Abandon(gridCover[i, j].gameObject);
						gridCover[i, j] = null;
					}

		if (gridCreator != null)
			for (var i = 0; i < Coordinate.width; i++)
				for (var j = 0; j < 100; j++)
					if (gridCreator[i, j] != null)
					{
						BMPool.Abandon(gridCreator[i, j].gameObject);
						gridCreator[i, j] = null;
					}

		for (var i = 0; i < defaultBoards.Count; i++) Destroy(defaultBoards[i].gameObject);
		defaultBoards.Clear();
	}

	/// <summary>
	/// Measures the camera's visible world width and height by mapping the viewport's opposite
	/// corners at the near clip plane; Init uses only the width.
	/// </summary>
	private Vector2 GetScreenSize()
	{
		var leftBottom =
			viewCamera.ViewportToWorldPoint(new Vector3(0f, 0f, viewCamera.nearClipPlane));
		var rightTop =
			viewCamera.ViewportToWorldPoint(new Vector3(1f, 1f, viewCamera.nearClipPlane));
		return new Vector2(rightTop.x - leftBottom.x, rightTop.y - leftBottom.y);
	}

	/// <summary>
	/// Maps the pointer into board-local space before converting it to a cell, so pan and zoom are
	/// accounted for. Points outside the columns, outside rows 0..99, or on the missing last column
	/// of odd rows are dropped. The current type then picks the layer: creators at z -2, covers at
	/// -1, and everything else in the plain layer at 0.
	/// </summary>
	private void OnMouseLeftDrag(Vector3 mousePosition)
	{
		var worldPosition = viewCamera.ScreenToWorldPoint(mousePosition);
		var point = Coordinate.WorldToPuzzle(board.transform.InverseTransformPoint(worldPosition));
		if (point.x < 0 || point.x > Coordinate.width - 1) return;

		if (point.y < 0 || point.y >= 100) return;

		if (point.y % 2 == 1 && point.x > Coordinate.width - 2) return;

		if (IsCreatorType(currentBubble.t))
			SetBubbles(point, gridCreator, -2.0f);
		else if (IsCoverType(currentBubble.t))
			SetBubbles(point, gridCover, -1.0f);
		else
			SetBubbles(point, grid, 0.0f);
	}

	/// <summary>
	/// No column check happens on this path; the row shift uses only the point's row.
	/// </summary>
	private void OnMouseLeftClick(Vector3 mousePosition)
	{
		var worldPosition = viewCamera.ScreenToWorldPoint(mousePosition);
		var point = Coordinate.WorldToPuzzle(board.transform.InverseTransformPoint(worldPosition));
		AddTowLinesInGrid(point);
	}

	// 2줄 배치
	private void AddTowLinesInGrid(Point point)
	{
		// Inserts two empty rows at point.y by moving every row from point.y on down by two, so
		// row i receives row i - 2. Scanning i from 99 down to point.y reads each source row
		// before it is cleared. Example with point.y 3: rows 3 and 4 end empty, row 3 lands on 5,
		// and rows 98 and 99 drop off the end.
		if (point.y < 0) return;
		if (prevPoint == point) return;
		prevPoint = point;
		var c = currentBubble.c;
		var t = currentBubble.t;
		for (var i=99; i >= point.y; i--)
		{
			for (var j = 0; j < Coordinate.width; j++)
			{
				// Row i - 2 has the same parity as row i, so a source cell's column is also valid
				// in the target row.
				var p = new Point(j, i);
				if (IsValidPoint(j, i))
				{
					if (grid[j, i] != null)
						DeleteBubble(p, grid);
					// Cover and creator cells are cleared through DeleteBubbles, so a held Q, W, E
					// or R widens that clear to the row or pattern the key selects.
					if (gridCover[j, i] != null)
						DeleteBubbles(p, gridCover);
					if (gridCreator[j, i] != null)
						DeleteBubbles(p, gridCreator);
				}

				// Rows point.y and point.y + 1 are only cleared; they have no source row inside
				// the shifted range.
				if (i < point.y + 2)
					continue;

				// 생성기
				if (gridCreator[j, i - 2] != null)
				{
					// currentBubble carries each copy; the selected piece is put back after the
					// shift.
					currentBubble.c = gridCreator[j, i - 2].bubbleInfo.c;
					currentBubble.t = gridCreator[j, i - 2].bubbleInfo.t;
					// The target cell was cleared just above, so SetBubble creates a new object
					// here rather than merging colors.
					SetBubble(p, gridCreator, -2.0f);
				}

				// 뚜껑
				if (gridCover[j, i - 2] != null)
				{
					currentBubble.c = gridCover[j, i - 2].bubbleInfo.c;
					currentBubble.t = gridCover[j, i - 2].bubbleInfo.t;
					SetBubble(p, gridCover, -1.0f);
				}

				// 버블
				if (grid[j, i - 2] != null)
				{
					currentBubble.c = grid[j, i - 2].bubbleInfo.c;
					currentBubble.t = grid[j, i - 2].bubbleInfo.t;
					SetBubble(p, grid, 0.0f);
				}
			}
		}
		currentBubble.c = c;
		currentBubble.t = t;
	}

	/// <summary>
	/// Bee and Ladybird are edited in the creator layer.
	/// </summary>
	private bool IsCreatorType(int t)
	{
		var isCreator = false;
		if (t == (int)BubbleType.Bee || t == (int)BubbleType.Ladybird)
			isCreator = true;

		return isCreator;
	}

	/// <summary>
	/// These six types go to the cover layer; any type matched neither here nor by IsCreatorType
	/// goes to the plain layer.
	/// </summary>
	private bool IsCoverType(int t)
	{
		var isCover = false;
		switch (t)
		{
			case (int)BubbleType.Honey:
			case (int)BubbleType.Rope:
			case (int)BubbleType.FrogOpen:
			case (int)BubbleType.FrogClose:
			case (int)BubbleType.Leaves:
			case (int)BubbleType.Wing:
				isCover = true;
				break;
		}

		return isCover;
	}

	/// <summary>
	/// Key modifiers widen a paint stroke and are checked in the order Q, W, E, R, so only the
	/// first held key applies. Q fills the whole row, W fills the cells from
	/// Coordinate.GetNeighborPoints, and E and R fill the three-cell right-up and right-down
	/// patterns. These modes skip occupied cells, while the single-cell path can still merge colors
	/// in SetBubble. The grid parameter is the target layer and hides the field of the same name.
	/// </summary>
	private void SetBubbles(Point point, BubbleHandler[,] grid, float z)
	{
		// 키보드가 눌려 있으면 한 줄을 모두 채움
		if (Input.GetKey(KeyCode.Q))
		{
			for (var i = 0; i < Coordinate.width; i++)
			{
				if (!IsValidPoint(i, point.y))
					continue;
				if (grid[i, point.y] != null)
					continue;
				SetBubble(new Point(i, point.y), grid, z);
			}

			return;
		}

		if (Input.GetKey(KeyCode.W))
		{
			var list = Coordinate.GetNeighborPoints(new Point(point.x, point.y));
			for (var i = 0; i < list.Count; i++)
			{
				if (!IsValidPoint(list[i].x, list[i].y))
					continue;
				if (grid[list[i].x, list[i].y] != null)
					continue;
				SetBubble(list[i], grid, z);
			}

			return;
		}


		if (Input.GetKey(KeyCode.E))
		{
			var list = GetRigthUpPoints(point);
			for (var i = 0; i < list.Count; i++)
			{
				if (!IsValidPoint(list[i].x, list[i].y))
					continue;
				if (grid[list[i].x, list[i].y] != null)
					continue;
				SetBubble(list[i], grid, z);
			}

			return;
		}

		if (Input.GetKey(KeyCode.R))
		{
			var list = GetRigthDownPoints(point);
			for (var i = 0; i < list.Count; i++)
			{
				if (!IsValidPoint(list[i].x, list[i].y))
					continue;
				if (grid[list[i].x, list[i].y] != null)
					continue;
				SetBubble(list[i], grid, z);
			}

			return;
		}

		if (IsValidPoint(point.x, point.y))
			SetBubble(point, grid, z);
	}

	/// <summary>
	/// Builds the new piece from currentBubble. A plain bubble (type 0) placed on a plain bubble
	/// merges colors instead of replacing it. Placing on any other occupied cell does nothing, and
	/// an empty cell gets a new pooled object at the given z.
	/// </summary>
	private void SetBubble(Point point, BubbleHandler[,] grid, float z)
	{
		if (z > 0)
			if (grid[point.x, point.y] == null)
				return;

		var bubble = new Data.Bubble();
		bubble.x = point.x;
		bubble.y = point.y;
		bubble.c = currentBubble.c;
		bubble.t = currentBubble.t;
		if (bubble.t == 0 && grid[point.x, point.y] != null && grid[point.x, point.y].bubbleInfo.t == 0)
		{
			// No merge takes place when the new color is 99, the existing color already has two
			// digits, or the two colors match.
			if (bubble.c == 99 || grid[point.x, point.y].bubbleInfo.c > 9 ||
				grid[point.x, point.y].bubbleInfo.c == bubble.c)
				return;

			// The larger digit becomes the tens digit: existing 3 with new 5 gives 53, and
			// existing 7 with new 2 gives 72.
			if (grid[point.x, point.y].bubbleInfo.c > bubble.c)
				bubble.c = grid[point.x, point.y].bubbleInfo.c * 10 + bubble.c;
			else
				bubble.c = bubble.c * 10 + grid[point.x, point.y].bubbleInfo.c;
			grid[point.x, point.y].SetData(bubble, BubbleState.Stay);
			return;
		}

		if (grid[point.x, point.y] == null)
		{
			var position = Coordinate.PuzzleToWorld(point.x, point.y);
			position.z = z;
			var go = BMPool.GetItem<BubbleHandler>("Bubble", board.transform);
			go.transform.localPosition = position;
			go.transform.localScale = Vector3.one * Coordinate.sizeX;
			grid[point.x, point.y] = go;
			grid[point.x, point.y].SetData(bubble, BubbleState.Stay);
		}
	}


	/// <summary>
	/// Erases from the layer the current type selects. Bounds are left to DeleteBubbles, whose
	/// IsValidPoint checks drop points off the board.
	/// </summary>
	private void OnMouseRightDrag(Vector3 mousePosition)
	{
		var worldPosition = viewCamera.ScreenToWorldPoint(mousePosition);
		var point = Coordinate.WorldToPuzzle(board.transform.InverseTransformPoint(worldPosition));
		if (IsCreatorType(currentBubble.t))
			DeleteBubbles(point, gridCreator);
		else if (IsCoverType(currentBubble.t))
			DeleteBubbles(point, gridCover);
		else
			DeleteBubbles(point, grid);
	}

	/// <summary>
	/// Removes the two rows starting at the pointer's row.
	/// </summary>
	private void OnMouseRightClick(Vector3 mousePosition)
	{
		var worldPosition = viewCamera.ScreenToWorldPoint(mousePosition);
		var point = Coordinate.WorldToPuzzle(board.transform.InverseTransformPoint(worldPosition));
		DeleateTowLinesInGrid(point);
	}

	// 유효한 포인트인지 (왼쪽 라인은 홀수 줄에 존재 X)
	private bool IsValidPoint(int x, int y)
	{
		// Odd rows have one column fewer, which excludes x = width - 1. The parity test runs
		// before the row range test; C# gives -1 for a negative odd y % 2, so negative rows still
		// reach the range check.
		if (x < 0 || x > Coordinate.width - 1) return false;

		if (y % 2 == 1 && x > Coordinate.width - 2) return false;

		if (y < 0 || y >= 100) return false;

		return true;
	}

	// 2줄 지우기
	private void DeleateTowLinesInGrid(Point point)
	{
		// Deletes rows point.y and point.y + 1 by moving every later row up by two, so row i
		// receives row i + 2. Scanning i upward reads each source row before it is cleared.
		// Example with point.y 3: row 5 lands on 3 and row 6 on 4. Color and type are borrowed and
		// restored as in AddTowLinesInGrid.
		if (point.y < 0) return;
		if (prevPoint == point) return;
		prevPoint = point;
		var c = currentBubble.c;
		var t = currentBubble.t;
		for (var i = point.y; i < 100; i++)
			for (var j = 0; j < Coordinate.width; j++)
			{
				var p = new Point(j, i);
				if (grid[j, i] != null)
					DeleteBubble(p, grid);
				if (gridCover[j, i] != null)
					DeleteBubbles(p, gridCover);
				if (gridCreator[j, i] != null)
					DeleteBubbles(p, gridCreator);

				// The last two rows have no source row below them, so they are only cleared.
				if (i + 2 >= 100)
					continue;

				if (gridCreator[j, i + 2] != null)
				{
					currentBubble.c = gridCreator[j, i + 2].bubbleInfo.c;
					currentBubble.t = gridCreator[j, i + 2].bubbleInfo.t;
					SetBubble(p, gridCreator, -2.0f);
				}

				if (gridCover[j, i + 2] != null)
				{
					currentBubble.c = gridCover[j, i + 2].bubbleInfo.c;
					currentBubble.t = gridCover[j, i + 2].bubbleInfo.t;
					SetBubble(p, gridCover, -1.0f);
				}

				if (grid[j, i + 2] != null)
				{
					currentBubble.c = grid[j, i + 2].bubbleInfo.c;
					currentBubble.t = grid[j, i + 2].bubbleInfo.t;
					SetBubble(p, grid, 0.0f);
				}
			}
		currentBubble.c = c;
		currentBubble.t = t;
	}

	// 영역 지우기
	private void DeleteBubbles(Point point, BubbleHandler[,] grid)
	{
		// 키보드가 눌려 있으면 한 줄을 모두 지움
		if (Input.GetKey(KeyCode.Q))
		{
			for (var i = 0; i < Coordinate.width; i++)
			{
				if (!IsValidPoint(i, point.y))
					continue;
				DeleteBubble(new Point(i, point.y), grid);
			}

			return;
		}

		// W, E and R erase the same neighbour and diagonal patterns that SetBubbles paints, with
		// the same key priority. The single-cell fallback runs only when none of Q, W, E or R is
		// held.
		if (Input.GetKey(KeyCode.W))
		{
			var list = Coordinate.GetNeighborPoints(new Point(point.x, point.y));
			for (var i = 0; i < list.Count; i++)
			{
				if (!IsValidPoint(list[i].x, list[i].y))
					continue;
				DeleteBubble(list[i], grid);
			}

			return;
		}


		if (Input.GetKey(KeyCode.E))
		{
			var list = GetRigthUpPoints(point);
			for (var i = 0; i < list.Count; i++)
			{
				if (!IsValidPoint(list[i].x, list[i].y))
					continue;
				DeleteBubble(list[i], grid);
			}

			return;
		}

		if (Input.GetKey(KeyCode.R))
		{
			var list = GetRigthDownPoints(point);
			for (var i = 0; i < list.Count; i++)
			{
				if (!IsValidPoint(list[i].x, list[i].y))
					continue;
				DeleteBubble(list[i], grid);
			}

			return;
		}

		if (IsValidPoint(point.x, point.y))
			DeleteBubble(point, grid);
	}

	// 오른쪽 상단 기준으로 점을 찍음
	private List<Point> GetRigthUpPoints(Point point)
	{
		// Returns the cell plus one cell in the row above and one in the row below, with column
		// offsets that flip with row parity. Example: from (4, 2) it adds (4, 1) and (3, 3); from
		// (4, 3) it adds (5, 2) and (4, 4). Points may fall off the board; callers filter them
		// with IsValidPoint.
		var list = new List<Point>();
		list.Add(point);
		if (point.y % 2 == 0)
		{
			list.Add(new Point(point.x, point.y - 1));
			list.Add(new Point(point.x - 1, point.y + 1));
		}
		else
		{
			list.Add(new Point(point.x + 1, point.y - 1));
			list.Add(new Point(point.x, point.y + 1));
		}

		return list;
	}

	// 오른쪽 하단 기준으로 점을 찍음
	private List<Point> GetRigthDownPoints(Point point)
	{
		// Mirror of GetRigthUpPoints: from (4, 2) it adds (3, 1) and (4, 3); from (4, 3) it adds
		// (4, 2) and (5, 4).
		var list = new List<Point>();
		list.Add(point);
		if (point.y % 2 == 0)
		{
			list.Add(new Point(point.x - 1, point.y - 1));
			list.Add(new Point(point.x, point.y + 1));
		}
		else
		{
			list.Add(new Point(point.x, point.y - 1));
			list.Add(new Point(point.x + 1, point.y + 1));
		}

		return list;
	}

	// 한 점을 삭제
	private void DeleteBubble(Point point, BubbleHandler[,] grid)
	{
		// Empty cells are a no-op, so callers can delete without checking first.
		if (grid[point.x, point.y] == null)
			return;
		BMPool.Abandon(grid[point.x, point.y].gameObject);
		grid[point.x, point.y] = null;
	}

	// 보드 배경 만들기
	private void DefaultBoardMake()
	{
		// Lays a background tile on the cells IsValidPoint accepts: odd rows stop one column
		// early, so 100 rows give 100 * width - 50 tiles, which is 1050 when width is 11. Tiles
		// sit at z 0 and are scaled like bubbles.
		for (var i = 0; i < 100; i++)
		for (var j = 0; j < Coordinate.width; j++)
		{
			if (i % 2 == 1)
				if (j == Coordinate.width - 1)
					break;

			var position = Coordinate.PuzzleToWorld(j, i);
			position.z = 0;
			var go = BMPool.GetItem("DefaultBoard", null);
			defaultBoards.Add(go);
			defaultBoards[defaultBoards.Count - 1].transform.parent = board.transform;
			defaultBoards[defaultBoards.Count - 1].transform.localPosition = position;
			defaultBoards[defaultBoards.Count - 1].transform.localScale = Vector3.one * Coordinate.sizeX;
		}
	}

	/// <summary>
	/// Reads the plain layer in row-major order: row 0 first, left to right within each row.
	/// </summary>
	public Data.Bubble[] GetBubbles()
	{
		var list = new List<Data.Bubble>();
		for (var i = 0; i < 100; i++)
		for (var j = 0; j < Coordinate.width; j++)
			if (grid[j, i] != null)
				list.Add(grid[j, i].bubbleInfo);
		return list.ToArray();
	}

	/// <summary>
	/// Only covers sitting on a plain bubble are returned; a cover over an empty plain cell stays
	/// on the board but is left out.
	/// </summary>
	public Data.Bubble[] GetCovers()
	{
		var list = new List<Data.Bubble>();
		for (var i = 0; i < 100; i++)
		for (var j = 0; j < Coordinate.width; j++)
			if (gridCover[j, i] != null && grid[j, i] != null)
				list.Add(gridCover[j, i].bubbleInfo);
		return list.ToArray();
	}

	/// <summary>
	/// Like GetCovers, only creators whose cell also holds a plain bubble are returned.
	/// </summary>
	public Data.Bubble[] GetCreators()
	{
		var list = new List<Data.Bubble>();
		for (var i = 0; i < 100; i++)
		for (var j = 0; j < Coordinate.width; j++)
			if (gridCreator[j, i] != null && grid[j, i] != null)
				list.Add(gridCreator[j, i].bubbleInfo);
		return list.ToArray();
	}
}
