/*
 * Keeps a bubble-shooter board as three parallel arrays indexed [x, y]: the main bubbles, a cover
 * layer placed at z -1, and a creator layer placed at z -2, along with lists that track cloud,
 * rope, ghost, spike and frog bubbles. Init must run first; it returns the old contents to the
 * pool and allocates 100 rows. Create, Set and SetCover then fill cells, and Set calls ExtendGrid
 * to add 50 rows when it reaches past the end. Most queries walk rows upward from 0 and stop at
 * the first completely empty row at or beyond lastCols, which is one past the highest row any
 * bubble was placed in. GetUnLinkBubble finds cut-off bubbles by flood-filling through each
 * bubble's state, and IsCollidingBubble tests a shot segment against nearby cells.
 */
using UnityEngine;
using System.Collections.Generic;
using Data;

public class BubbleGrid : MonoBehaviour 
{
	/// <summary>
	/// Main layer. Every query, neighbour lookup and collision test reads this array, and
	/// ExtendGrid replaces it with a taller one.
	/// </summary>
	private BubbleHandler[,] grid;
	/// <summary>
	/// Same coordinates as grid. Create fills it when z is -1, and so does SetCover. GetRemainColor
	/// reads it for Wing covers and GetUnLinkBubble reads it for Rope covers.
	/// </summary>
	private BubbleHandler[,] gridCover;
	/// <summary>
	/// Filled only by Create when z is -2. No linking or colour query reads it.
	/// </summary>
	private BubbleHandler[,] gridCreator;
	/// <summary>
	/// Holds both Cloud bubbles and Rope covers, because Create registers both types here.
	/// </summary>
	List<BubbleHandler> cloudBubbles = new List<BubbleHandler>();
	List<BubbleHandler> ghostBubbles = new List<BubbleHandler>();
	List<BubbleHandler> frogBubbles = new List<BubbleHandler>();
	List<BubbleHandler> spikeBubbles = new List<BubbleHandler>();
	/// <summary>
	/// A GhostDisable bubble displaced by Set, held until SetRemainGhost puts it back or pools it.
	/// </summary>
	BubbleHandler remainGhostBubble;
	/// <summary>
	/// Collision radius as a fraction of Coordinate.sizeX, used by IsCollidingBubble.
	/// </summary>
	float collisionRate = 0.59f;
	int width;
	int height;
	/// <summary>
	/// One past the highest row written by Create or Set, and only Init lowers it. Row scans never
	/// stop before this row.
	/// </summary>
	int lastCols;

	Point dovePoint;

	/// <summary>
	/// On the first call width and height are still zero, so the cleanup loops do nothing and the
	/// arrays, still null, are never read.
	/// </summary>
	public void Init()
	{
		// 없어진 것들은 치우기
		for (int i = 0; i < width; i++)
		{
			for (int j = 0; j < height; j++)
			{
				if (grid[i, j] != null)
				{
					BMPool.Abandon(grid[i, j].gameObject);
				}
				if (gridCover[i, j] != null)
				{
					BMPool.Abandon(gridCover[i, j].gameObject);
				}
                if (gridCreator[i, j] != null)
                {
                    BMPool.Abandon(gridCreator[i, j].gameObject);
                }
            }
		}

		// The new size is set only after cleanup, because the loops above need the old dimensions
		// to reach every old cell.
		width = Coordinate.gridWidth;
		height = 100;
		lastCols = 0;

		grid = new BubbleHandler[width, height];
		gridCover = new BubbleHandler[width, height];
        gridCreator = new BubbleHandler[width, height];

		cloudBubbles.Clear();
		ghostBubbles.Clear();
		frogBubbles.Clear();
		spikeBubbles.Clear();

		remainGhostBubble = null;

	}

    /// <summary>
    /// Exposes the live main-layer array. ExtendGrid replaces it, so a reference held from before
    /// the grid grows no longer sees new writes.
    /// </summary>
    public BubbleHandler[,] Grid
    {
        get {
            return grid;
        }
    }

	/// <summary>
	/// Adds 50 empty rows to each of the three layers and keeps every bubble at its coordinates.
	/// Each layer is copied into a larger temporary array and then into a fresh array of the new
	/// size. The tracking lists and lastCols are not changed.
	/// </summary>
	public void ExtendGrid()
	{
		BubbleHandler[,] tempList = new BubbleHandler[width, height + 50];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				tempList[x, y] = grid[x, y];
			}
		}
		height += 50;
		grid = new BubbleHandler[width, height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				grid[x, y] = tempList[x, y];			
			}
		}

		// At this point height already includes the 50 new rows, so only height - 50 rows are read
		// from the old arrays.
		tempList = new BubbleHandler[width, height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height - 50; y++)
			{
				tempList[x, y] = gridCover[x, y];
			}
		}
		gridCover = new BubbleHandler[width,height];
		for (int x = 0; x < width; x++)
		{
			for (int y = 0; y < height; y++)
			{
				gridCover[x, y] = tempList[x, y];
			}
		}

        tempList = new BubbleHandler[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height - 50; y++)
            {
                tempList[x, y] = gridCreator[x, y];
            }
        }
        gridCreator = new BubbleHandler[width, height];
        for (int x = 0; x < width; x++)
        {
            for (int y = 0; y < height; y++)
            {
                gridCreator[x, y] = tempList[x, y];
            }
        }
    }

	/// <summary>
	/// Counts every non-null cell of the main layer, whatever its type or state. Rows are read from
	/// 0 upward. Once a row at or beyond lastCols is completely empty the scan stops, so bubbles
	/// above such a gap are not counted. Example: with lastCols 5, rows 0 to 4 are always read and
	/// an empty row 5 ends the loop.
	/// </summary>
	public int GetRemainCount()
	{
		int remainCount = 0;
		for (int y = 0; y < height; y++)
		{
			int noneCount = 0;
			for (int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					remainCount++;
				}
			}

			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}
		return remainCount;
	}

	/// <summary>
	/// Counts only colour-type bubbles in Stay or Fly. Other non-null cells still stop a row from
	/// counting as empty for the stop rule.
	/// </summary>
	public int GetRemainColorBubbleCount()
	{
		int remainCount = 0;
		for (int y = 0; y < height; y++)
		{
			int noneCount = 0;
			for (int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else if (Coordinate.PC.IsColorType(grid[x, y].bubbleInfo.t))
				{
					if (grid[x, y].state == BubbleState.Stay || grid[x, y].state == BubbleState.Fly)
					{
						remainCount++;
					}
				}
			}
			if (y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}
		return remainCount;
	}

	public int GetLastCols()
	{
		return lastCols;
	}

	/// <summary>
	/// Collects the distinct colour digits of colour-type bubbles in Stay or Fly, or under a Wing
	/// cover. The first pass covers the top calculateColorLineCount rows. The rows below are
	/// searched only if that pass finds nothing. Example: with GetHighY 20 and a count of 5, the
	/// first pass starts at row 15 and the fallback covers rows 0 to 14.
	/// </summary>
	public List<int> GetRemainColor(int calculateColorLineCount)
	{
		List<int> remainColors = new List<int>();

		int minimumY = GetHighY() - calculateColorLineCount;
		minimumY = minimumY <= 0 ? 0 : minimumY;

		for (int y = minimumY; y < height; y++)
		{
			int noneCount = 0;
			for (int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					if (Coordinate.PC.IsColorType(grid[x, y].bubbleInfo.t) && (grid[x, y].state == BubbleState.Stay || grid[x, y].state == BubbleState.Fly))
					{
                        // A code above 9 holds two colours, as Create builds them for Fusion. For
                        // 52, this step adds 2 and the one below adds 5. Each colour enters the
                        // list at most once.
                        if (!remainColors.Contains(grid[x, y].bubbleInfo.c % 10))
                        {
                            remainColors.Add(grid[x, y].bubbleInfo.c % 10);
                        }
                        if (grid[x, y].bubbleInfo.c > 9)
                        {
                            if (!remainColors.Contains(grid[x, y].bubbleInfo.c / 10))
                            {
                                remainColors.Add(grid[x, y].bubbleInfo.c / 10);
                            }
                        }
						// Skips the Wing test, since this bubble's colours were just added.
						continue;
					}
					// A colour bubble whose state is neither Stay nor Fly still counts when its
					// cover is a Wing.
					if (gridCover[x, y] != null && gridCover[x, y].bubbleInfo.t == (int)BubbleType.Wing && Coordinate.PC.IsColorType(grid[x, y].bubbleInfo.t))
					{
						if (!remainColors.Contains(grid[x, y].bubbleInfo.c % 10))
						{
                            remainColors.Add(grid[x, y].bubbleInfo.c % 10);
						}
						if (grid[x, y].bubbleInfo.c > 9)
						{
							if (!remainColors.Contains(grid[x, y].bubbleInfo.c / 10))
							{
                                remainColors.Add(grid[x, y].bubbleInfo.c / 10);
							}
						}
					}
				}
			}

			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}
		if(remainColors.Count > 0)
		{
			return remainColors;
		}

		// The fallback pass has no empty-row stop, because it ends at minimumY.
		for(int y = 0; y < minimumY; y++)
		{
			for (int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					continue;
				}
				else
				{
					if (Coordinate.PC.IsColorType(grid[x, y].bubbleInfo.t) && (grid[x, y].state == BubbleState.Stay || grid[x, y].state == BubbleState.Fly))
					{
						if (!remainColors.Contains(grid[x, y].bubbleInfo.c % 10))
						{
							remainColors.Add(grid[x, y].bubbleInfo.c % 10);
						}
						if (grid[x, y].bubbleInfo.c > 9)
						{
							if (!remainColors.Contains(grid[x, y].bubbleInfo.c / 10))
							{
								remainColors.Add(grid[x, y].bubbleInfo.c / 10);
							}
						}
						continue;
					}
					if (gridCover[x, y] != null && gridCover[x, y].bubbleInfo.t == (int)BubbleType.Wing && Coordinate.PC.IsColorType(grid[x, y].bubbleInfo.t))
					{
						if (!remainColors.Contains(grid[x, y].bubbleInfo.c % 10))
						{
							remainColors.Add(grid[x, y].bubbleInfo.c % 10);
						}
						if (grid[x, y].bubbleInfo.c > 9)
						{
							if (!remainColors.Contains(grid[x, y].bubbleInfo.c / 10))
							{
								remainColors.Add(grid[x, y].bubbleInfo.c / 10);
							}
						}
					}
				}
			}
		}

		return remainColors;
	}

	/// <summary>
	/// Returns the same cells GetRemainCount counts, in row order and then column order.
	/// </summary>
	public List<BubbleHandler> GetRemainBubbles()
	{
		List<BubbleHandler> remainBubbles = new List<BubbleHandler>();
		for (int y = 0; y < height; y++)
		{
			int noneCount = 0;
			for (int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					remainBubbles.Add(grid[x, y]);
				}
			}

			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}
		return remainBubbles;
	}

	/// <summary>
	/// Returns cells in rows GetHighY + 1 down to GetHighY - 10 that hold no Stay or Fly bubble and
	/// either lie in row 0 or touch a Stay or Fly bubble. Example: with GetHighY 15 the rows are 16
	/// down to 5. Without the spinner, only the first width - 8 columns are used.
	/// </summary>
	public List<Point> GetEdgeBubblePointsInScreen(bool ignoreDistance)
	{
		List<Point> remainPoints = new List<Point>();
		int highY = GetHighY();
		int cols = Coordinate.PC.isSpinner ? width : width-8;
		int colMax = cols;
		for(int y = highY+1; y >= 0; y--)
		{
			if(y <= highY - 11)
			{
				break;
			}
			// Odd rows hold one cell fewer, as IsValidPoint also assumes.
			colMax = y % 2 == 0 ? cols : cols - 1;
			for(int i = 0; i < colMax; i++)
			{
				Point temp = new Point();
				temp.x = i;
				temp.y = y;
				// In spinner mode, unless ignoreDistance is set, cells more than 5 world units
				// from the spinner point are left out.
				if (!ignoreDistance && Coordinate.PC.isSpinner && Vector3.Distance(Coordinate.PuzzleToWorld(temp), Coordinate.PuzzleToWorld(Coordinate.spinnerPoint)) > 5f)
				{
					continue;
				}
				if(grid[i, y] != null && (grid[i, y].state == BubbleState.Stay || grid[i, y].state == BubbleState.Fly))
				{
					continue;
				}
				// Row 0 cells are accepted without any neighbour check.
				if(y == 0)
				{
					remainPoints.Add(temp);
					continue;
				}
				if(GetNeighborBubblesByState(i, y, BubbleState.Stay).Count > 0 || GetNeighborBubblesByState(i, y, BubbleState.Fly).Count > 0)
				{
					remainPoints.Add(temp);
				}
			}
		}
		return remainPoints;
	}

	/// <summary>
	/// Returns bubbles with at least one empty neighbouring cell. Neighbour cells are read from
	/// grid directly, not through Get.
	/// </summary>
	public List<BubbleHandler> GetEdgeBubbles()
	{
		List<BubbleHandler> remainBubbles = new List<BubbleHandler>();
		for(int y = 0; y < height; y++)
		{
			int noneCount = 0;
			for(int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					List<Point> points = Coordinate.GetNeighborPoints(new Point(x,y));
					for(int i = 0; i < points.Count; ++i)
					{
						if(grid[points[i].x, points[i].y] == null)
						{
							remainBubbles.Add(grid[x, y]);
							break;
						}
					}
				}
			}

			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}
		return remainBubbles;
	}

	/// <summary>
	/// Returns true at the first bubble whose type equals typeIndex.
	/// </summary>
	public bool IsRemainBubble(int typeIndex)
	{
		for(int y = 0; y < height; y++)
		{
			int noneCount = 0;
			for(int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					if(grid[x, y].bubbleInfo.t == typeIndex)
					{
						return true;
					}
				}
			}

			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Enables the collider of each bubble that has an empty neighbour and disables it for a bubble
	/// with no empty neighbour, using the same test as GetEdgeBubbles.
	/// </summary>
	public void SetCollider()
	{
		for (int y = 0; y < height; y++)
		{
			int noneCount = 0;
			for (int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					List<Point> points = Coordinate.GetNeighborPoints(new Point(x,y));
					bool enableCollider = false;
					for(int i = 0; i < points.Count; ++i)
					{
						if(grid[points[i].x, points[i].y] == null)
						{
							enableCollider = true;
							break;
						}
					}
					if(enableCollider == true)
					{
						grid[x, y].collider.enabled = true;
					}
					else
					{
						grid[x, y].collider.enabled = false;
					}
				}
			}
			
			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}
	}

	/// <summary>
	/// Puts the parked GhostDisable bubble back at its own coordinates if that spot is free, and
	/// otherwise returns it to the pool; in both cases the slot is cleared.
	/// </summary>
	public void SetRemainGhost()
	{
		if(remainGhostBubble != null)
		{
			// The parked bubble's bubbleInfo still names the cell Set took from it. It returns
			// there only if the bubble stored in that cell has since been removed.
			if(grid[remainGhostBubble.bubbleInfo.x, remainGhostBubble.bubbleInfo.y] == null)
			{
				grid[remainGhostBubble.bubbleInfo.x, remainGhostBubble.bubbleInfo.y] = remainGhostBubble;
				remainGhostBubble = null;
			}
			else
			{
				BMPool.Abandon(remainGhostBubble.gameObject);
				remainGhostBubble = null;
			}
		}
	}

	/// <summary>
	/// Every bubble GetRemainBubbles finds is switched to Drop before the list is returned.
	/// </summary>
	public List<BubbleHandler> GetAllDropBubbles()
	{
		List<BubbleHandler> bubbles = GetRemainBubbles();
		for(int i = 0; i < bubbles.Count; ++i)
		{
			bubbles[i].state = BubbleState.Drop;
		}
		return bubbles;
	}

	/// <summary>
	/// Returns the highest row index holding a bubble among the scanned rows, so it returns 0 both
	/// for an empty grid and for bubbles only in row 0.
	/// </summary>
	public int GetHighY()
	{
		int highY = 0;
		for(int y = 0; y < height; y++)
		{
			int noneCount = 0;
			for(int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
                {
					if(y >= highY)
					{
						highY = y;
					}
				}
			}

			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}
		return highY;
	}

	/// <summary>
	/// Both deadline and highY are included, and the list is empty when deadline is above highY.
	/// Cells are read directly, so highY must be below height.
	/// </summary>
	public List<BubbleHandler> GetBubbleOverDeadline(int deadline, int highY)
	{
		List<BubbleHandler> downedBubbles = new List<BubbleHandler>();

		for(int y = deadline; y <= highY; y++)
		{
			for(int x = 0; x < width; x++)
			{
				if(grid[x, y] != null)
				{
					downedBubbles.Add(grid[x, y]);
				}
			}
		}

		return downedBubbles;
	}

	/// <summary>
	/// The first pass marks anchors as Link. Anchors are Stay or Fly bubbles in row 0 outside
	/// spinner mode, plus bubbles in any row that sit under a Rope cover or have type Cloud or
	/// Spinner. Every other bubble that is not Match becomes Unlink, so Match bubbles act as gaps.
	/// Scans stop at the first empty row at or beyond the larger of lastCols and parkingY.
	/// </summary>
	public List<BubbleHandler> GetUnLinkBubble(int parkingY)
	{
		bool isSpinner = Coordinate.PC.isSpinner;

//		 첫줄
		List<BubbleHandler> linkBubbles = new List<BubbleHandler>();
		int maxRow = lastCols > parkingY ? lastCols : parkingY;
		int noneCount;
		for (int y = 0; y <= height; y++)
		{
			noneCount = 0;
			for(int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					// In spinner mode row 0 is not an anchor; only Spinner, Cloud and rope-covered
					// bubbles are.
					if(y == 0 && !isSpinner)
					{
						if(grid[x, 0].state == BubbleState.Stay || grid[x, 0].state == BubbleState.Fly)
						{
							linkBubbles.Add(grid[x, 0]);
							grid[x, 0].state = BubbleState.Link;
							continue;
						}
					}
					if(gridCover[x, y] != null && gridCover[x, y].bubbleInfo.t == (int)BubbleType.Rope)
					{
						linkBubbles.Add(grid[x, y]);
						grid[x, y].state = BubbleState.Link;
					}
					else if(grid[x, y].bubbleInfo.t == (int)BubbleType.Cloud)
					{
						linkBubbles.Add(grid[x, y]);
						grid[x, y].state = BubbleState.Link;
					}
					else if(grid[x, y].bubbleInfo.t == (int)BubbleType.Spinner)
					{
						linkBubbles.Add(grid[x, y]);
						grid[x, y].state = BubbleState.Link;
					}
					else
					{
                        if(grid[x, y].state != BubbleState.Match)
                        {
						    grid[x, y].state = BubbleState.Unlink;    
                        }
					}
				}
			}

			if(y >= maxRow)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}

		// 재귀로 꽉참
		for(int i = 0; i < linkBubbles.Count; ++i)
		{
			// linkBubbles grows while this loop runs, so it works as a breadth-first queue. A
			// bubble is set to Link before it is appended, so no bubble is queued twice. Example:
			// a neighbour of a row 0 anchor becomes Link, is visited later, and passes Link on to
			// its own Unlink neighbours.
			List<Point> points = Coordinate.GetNeighborPoints(new Point(linkBubbles[i].bubbleInfo.x, linkBubbles[i].bubbleInfo.y));
			for(int n = 0; n < points.Count; ++n)
			{
				BubbleHandler bh = Get(points[n]);
				if(bh != null && bh.state == BubbleState.Unlink)
				{
					bh.state = BubbleState.Link;
					linkBubbles.Add(bh);
				}
			}
		}

		// Bubbles still marked Unlink had no path of non-Match bubbles to any anchor.
		List<BubbleHandler> unLinkBubbles = new List<BubbleHandler>();
		for (int y = 0; y <= height; y++)
		{
			noneCount = 0;
			for(int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					if(grid[x, y].state == BubbleState.Unlink)
					{
						unLinkBubbles.Add(grid[x, y]);
					}
				}
			}

			if(y >= maxRow)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}
		// Every Link or Unlink bubble becomes Stay. Anchors that were Fly, and bubbles that
		// entered as Drop or any other state except Match, therefore leave as Stay. Only
		// non-anchor Match bubbles keep their state.
		for (int y = 0; y <= height; y++)
		{
			noneCount = 0;
			for(int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					if(grid[x, y].state == BubbleState.Link || grid[x, y].state == BubbleState.Unlink)
					{
						grid[x, y].state = BubbleState.Stay;
					}
				}
			}

			if(y >= maxRow)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}

		return unLinkBubbles;
	}

	/// <summary>
	/// Returns tracked clouds and ropes with no Stay or Fly bubble in a neighbouring main-layer
	/// cell. A rope is checked around its own cell.
	/// </summary>
	public List<BubbleHandler> GetUnLinkCloud()
	{
		List<BubbleHandler> unLinkClouds = new List<BubbleHandler>();
		for(int i = 0, n = cloudBubbles.Count; i < n; ++i)
		{
			if(cloudBubbles[i] != null)
			{
				List<BubbleHandler> neighbors = GetNeighborBubbles(cloudBubbles[i]);
				bool isLink = false;
				for(int j = 0; j < neighbors.Count; ++j)
				{
					if(neighbors[j].state == BubbleState.Stay || neighbors[j].state == BubbleState.Fly)
					{
						isLink = true;
						break;
					}
				}
				if(!isLink)
				{
					unLinkClouds.Add(cloudBubbles[i]);
				}
			}
		}
		return unLinkClouds;
	}

	/// <summary>
	/// Builds a bubble from level data and stores it in the layer chosen by z: -2 for creator, -1
	/// for cover, and any other value for the main grid. In spinner mode both coordinates shift by
	/// 4, so (0,0) lands at (4,4). The cell must already exist, because Create never calls
	/// ExtendGrid. lastCols grows whichever layer is used.
	/// </summary>
	public void Create(Bubble bubble, int[] color, bool isEvent, float z)
	{
		Bubble newBubble = new Bubble();
		newBubble.x = Coordinate.PC.isSpinner ? bubble.x + 4 : bubble.x;
		newBubble.y = Coordinate.PC.isSpinner ? bubble.y + 4 : bubble.y;
		newBubble.c = bubble.c;

		if(newBubble.y+1> lastCols)
		{
			lastCols = newBubble.y+1;
		}
		// Event replaces the level's type, so Fusion handling below is skipped, though colour 99
		// is still replaced.
		if(isEvent)
		{
			newBubble.t = (int)BubbleType.Event;
		}
		else
		{
			newBubble.t = bubble.t;
		}
		// Fusion takes two different colours from the palette and stores them as one code with
		// the larger digit in the tens; with 2 and 5 the code is 52. The type then becomes Normal. The
		// palette needs at least two entries, or the second pick reads from an empty list.
		if(newBubble.t == (int)BubbleType.Fusion) // 더블
		{
			List<int> tempColor = new List<int>(color);
			int firstColorType = tempColor[Random.Range(0, tempColor.Count)];
			tempColor.Remove(firstColorType);
			int secondColorType = tempColor[Random.Range(0, tempColor.Count)];
			if(firstColorType > secondColorType)
			{
				newBubble.c = firstColorType * 10 + secondColorType;
			}
			else
			{
				newBubble.c = secondColorType * 10 + firstColorType;
			}
			newBubble.t = (int)BubbleType.Normal;
		}
		else if(newBubble.t == (int)BubbleType.Morph || newBubble.c == 99 ) // 레인보우
		{
			newBubble.c = color[Random.Range(0, color.Length)];
		}

		BubbleHandler b = BMPool.GetItem<BubbleHandler>("Bubble", this.transform);
		Vector3 pos = Coordinate.PuzzleToWorld(newBubble.x, newBubble.y);
		pos.z = z;
		b.transform.localPosition = pos;

		// Registration depends only on type, not on the layer chosen by z, and Rope shares
		// cloudBubbles with Cloud.
		if(newBubble.t == (int)BubbleType.Cloud)
		{
			cloudBubbles.Add(b);
		}
		else if(newBubble.t == (int)BubbleType.Rope)
		{
			cloudBubbles.Add(b);
		}
		else if(newBubble.t == (int)BubbleType.GhostEnable || newBubble.t == (int)BubbleType.GhostDisable)
		{
			ghostBubbles.Add(b);
		}
		else if(newBubble.t == (int)BubbleType.SpikeEnable || newBubble.t == (int)BubbleType.SpikeDisable)
		{
			spikeBubbles.Add(b);
		}
        else if(newBubble.t == (int)BubbleType.FrogOpen || newBubble.t == (int)BubbleType.FrogClose)
        {
            frogBubbles.Add(b);
        }

		b.gameObject.name = "bubble[" + newBubble.x + "," + newBubble.y + "]";
		b.objname = "bubble";
		b.SetData(newBubble, BubbleState.Stay);
		b.transform.localScale = Vector3.one * Coordinate.sizeX;

		if(z == -2f)
		{
			gridCreator[newBubble.x, newBubble.y] = b;
			b.collider.enabled = false;
		}
		else if(z == -1f)
		{
			
			gridCover[newBubble.x, newBubble.y] = b;
			b.collider.enabled = false;

		}
		else
			grid[newBubble.x, newBubble.y] = b;
	}

	/// <summary>
	/// These getters return null for cells that fail IsValidPoint, so callers can probe neighbours
	/// past the edge.
	/// </summary>
	public BubbleHandler Get(int x, int y)
	{
		if(!IsValidPoint(x, y))
		{
			return null;
		}
		return grid[x, y];
	}

	public BubbleHandler Get(Point point)
	{
		if(!IsValidPoint(point.x, point.y))
		{
			return null;
		}
		return grid[point.x, point.y];
	}

	public BubbleHandler GetCover(int x, int y)
	{
		if(!IsValidPoint(x, y))
		{
			return null;
		}
		return gridCover[x, y]; 
	}

	public BubbleHandler GetCover(Point point)
	{
		if(!IsValidPoint(point.x, point.y))
		{
			return null;
		}
		return gridCover[point.x, point.y]; 
	}

	public BubbleHandler GetCreator(int x, int y)
	{
		if (!IsValidPoint(x, y))
		{
			return null;
		}
		return gridCreator[x, y];
	}

	public BubbleHandler GetCreator(Point point)
	{
		if (!IsValidPoint(point.x, point.y))
		{
			return null;
		}
		return gridCreator[point.x, point.y];
	}

	/// <summary>
	/// Without the spinner the usable width is Coordinate.width; with it, the full grid width. Odd
	/// rows lose one cell. Example: with a width of 11, even rows allow x from 0 to 10 and odd rows
	/// from 0 to 9. The local variable shadows the field, so the field keeps its value.
	/// </summary>
	public bool IsValidPoint(int x, int y)
	{
		int width = this.width;
		if(!Coordinate.PC.isSpinner)
		{
			width = Coordinate.width;
		}

		if(y % 2 == 1)
		{
			width -= 1;
		}
		if(x < 0 || y < 0 || x >= width || y >= height)
		{
			return false;
		}
		return true;
	}

	/// <summary>
	/// Returns an empty list for an invalid centre, and Get skips neighbours off the board.
	/// </summary>
	public List<BubbleHandler> GetNeighborBubbles(int x, int y)
	{
		List<BubbleHandler> bubbles = new List<BubbleHandler>();
		if(!IsValidPoint(x, y))
		{
			return bubbles;
		}
		List<Point> points = Coordinate.GetNeighborPoints(new Point(x, y));
		for(int i = 0; i < points.Count; ++i)
		{
			if(Get(points[i]) != null)
			{
				bubbles.Add(Get(points[i]));
			}
		}
		return bubbles;
	}

	/// <summary>
	/// Only each neighbour is checked through Get; the centre cell itself is not validated.
	/// </summary>
	public List<BubbleHandler> GetNeighborBubblesByState(int x, int y, BubbleState state)
	{
		List<BubbleHandler> bubblesByState = new List<BubbleHandler>();
		List<Point> points = Coordinate.GetNeighborPoints(new Point(x, y));
		for(int i = 0; i < points.Count; ++i)
		{
			BubbleHandler temp = Get(points[i]);
			if(temp != null && temp.state == state)
			{
				bubblesByState.Add(temp);
			}
		}
		return bubblesByState;
	}

	public List<BubbleHandler> GetNeighborBubbles(BubbleHandler bubble)
	{
		return GetNeighborBubbles(bubble.bubbleInfo.x, bubble.bubbleInfo.y);
	}

	/// <summary>
	/// Storing a bubble where a GhostDisable bubble sits parks that bubble in remainGhostBubble;
	/// SetRemainGhost later puts it back if its spot is empty or returns it to the pool.
	/// </summary>
	public void Set(Point point, BubbleHandler bubble)
	{
		// A point with y at or past height holds no bubble yet; ExtendGrid below makes room for it.
		if(point.y < height && grid[point.x, point.y] != null && grid[point.x, point.y].bubbleInfo.t == (int)BubbleType.GhostDisable)
		{
			remainGhostBubble = grid[point.x, point.y];
		}
		// ExtendGrid adds 50 rows only once, so a point.y of height + 50 or more is still outside
		// the arrays.
		if(point.y >= height)
		{
			ExtendGrid();
		}
		bubble.transform.parent = transform;
		Vector3 LocalPos = Coordinate.PuzzleToWorld(point);
		bubble.transform.localPosition = LocalPos;

		bubble.bubbleInfo.x = point.x;
		bubble.bubbleInfo.y = point.y;
		bubble.gameObject.name = "bubble[" + point.x + "," + point.y + "]";
		bubble.objname = "bubble";
		bubble.state = BubbleState.Stay;

		// Only the target cell is written. A cell the bubble occupied before keeps its reference.
		grid[point.x, point.y] = bubble;
		if(point.y+1>lastCols)
        {
            lastCols = point.y+1;
        }
	}

	/// <summary>
	/// Places a bubble in the cover layer at z -1, as Create does for covers. It does not extend
	/// the grid, update lastCols, or add the bubble to the rope or frog lists.
	/// </summary>
	public void SetCover(Point point, BubbleHandler bubble)
	{
		bubble.transform.parent = transform;
		Vector3 LocalPos = Coordinate.PuzzleToWorld(point);
		LocalPos.z = -1f;		
		bubble.transform.localPosition = LocalPos;

		bubble.bubbleInfo.x = point.x;
		bubble.bubbleInfo.y = point.y;
		bubble.gameObject.name = "bubble[" + point.x + "," + point.y + "]";
		bubble.objname = "bubble";
		bubble.state = BubbleState.Stay;

		gridCover[point.x, point.y] = bubble;
	}

	/// <summary>
	/// Removes Cloud, spike and ghost bubbles from their tracking lists, then clears the cell. The
	/// object itself is not returned to the pool here, and the coordinates are not bounds-checked.
	/// </summary>
	public void Destroy(int x, int y)
	{
		if(grid[x, y] == null)
		{
			return;
		}
		if(grid[x, y].bubbleInfo.t == (int)BubbleType.Cloud)
		{
			RemoveCloud(grid[x, y]);
		}
		else if(grid[x, y].bubbleInfo.t == (int)BubbleType.SpikeEnable || grid[x, y].bubbleInfo.t == (int)BubbleType.SpikeDisable)
		{
			RemoveSpike(grid[x, y]);
		}
		else if(grid[x, y].bubbleInfo.t == (int)BubbleType.GhostEnable || grid[x, y].bubbleInfo.t == (int)BubbleType.GhostDisable)
		{
			RemoveGhost(grid[x, y]);
		}
		grid[x, y] = null;
	}
	/// <summary>
	/// Rope covers leave cloudBubbles and frog covers leave frogBubbles before the cell is cleared.
	/// </summary>
	public void DestroyCover(int x, int y)
	{
		if(gridCover[x, y] == null)
		{
			return;
		}
		if(gridCover[x, y].bubbleInfo.t == (int)BubbleType.Rope)
		{
			RemoveCloud(gridCover[x, y]);
		}
        else if(gridCover[x, y].bubbleInfo.t == (int)BubbleType.FrogOpen || gridCover[x, y].bubbleInfo.t == (int)BubbleType.FrogClose)
        {
            RemoveFrog(gridCover[x, y]);
        }
		gridCover[x, y] = null;
	}
    /// <summary>
    /// Creator bubbles are in no tracking list, so only the cell is cleared.
    /// </summary>
    public void DestroyCreator(int x, int y)
    {
        if (gridCreator[x, y] == null)
        {
            return;
        }
        gridCreator[x, y] = null;
    }

	void RemoveCloud(BubbleHandler bubble)
	{
		if(cloudBubbles.Contains(bubble))
		{
			cloudBubbles.Remove(bubble);
		}
	}

	/// <summary>
	/// Filters cloudBubbles, which also holds ropes, by the Cloud state rather than by type.
	/// </summary>
	public List<BubbleHandler> GetCloudBubbles()
	{
		List<BubbleHandler> clouds = new List<BubbleHandler>();
		for(int i = 0, n = cloudBubbles.Count; i < n; ++i)
		{
			if(cloudBubbles[i] != null)
			{
				if(cloudBubbles[i].state == BubbleState.Cloud)
				{
					clouds.Add(cloudBubbles[i]);
				}
			}
		}
		return clouds;
	}

	/// <summary>
	/// Returns bubbles whose state is Lightning, Bomb or Rocket, using the same row stop rule as
	/// GetRemainCount.
	/// </summary>
	public List<BubbleHandler> GetSpecialBubbles()
	{
		List<BubbleHandler> specials = new List<BubbleHandler>();

		for (int y = 0; y < height; y++)
		{
			int noneCount = 0;
			for (int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					if(grid[x, y].state == BubbleState.Lightning || grid[x, y].state == BubbleState.Bomb || grid[x, y].state == BubbleState.Rocket)
					{
						specials.Add(grid[x, y]);
					}
				}
			}

			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}

		return specials;
	}

	/// <summary>
	/// Collects Drop bubbles. As in GetUnLinkBubble, the scan never stops before the larger of
	/// lastCols and parkingY.
	/// </summary>
	public List<BubbleHandler> GetDropBubbles(int parkingY)
	{
		int maxRow = lastCols > parkingY ? lastCols : parkingY;
		List<BubbleHandler> dropBubbles = new List<BubbleHandler>();

		for (int y = 0; y <= height; y++)
		{
			int noneCount = 0;
			for (int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					if(grid[x, y].state == BubbleState.Drop)
					{
						dropBubbles.Add(grid[x, y]);
					}
				}
			}

			if(y >= maxRow)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}

		return dropBubbles;
	}

	public List<BubbleHandler> GetBubbles(BubbleState state)
	{
		List<BubbleHandler> bubbles = new List<BubbleHandler>();

		for (int y = 0; y < height; y++)
		{
			int noneCount = 0;
			for (int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					if(grid[x, y].state == state)
					{
						bubbles.Add(grid[x, y]);
					}
				}
			}

			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}

		return bubbles;
	}

	/// <summary>
	/// With isInScreen, rows start at GetHighY - 11 but never below 0. Example: a top row of 20
	/// gives rows 9 upward.
	/// </summary>
	public List<BubbleHandler> GetBubbles(int typeIndex , bool isInScreen = false)
	{
		List<BubbleHandler> bubbles = new List<BubbleHandler>();
		int minY = isInScreen ? Mathf.Max(GetHighY() -11, 0) : 0;

		for (int y = minY; y < height; y++)
		{
			int noneCount = 0;
			for (int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					if(grid[x, y].bubbleInfo.t == typeIndex)
					{
						bubbles.Add(grid[x, y]);
					}
				}
			}

			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}
		return bubbles;
	}

	/// <summary>
	/// Emptiness for the stop rule is judged on the cover layer. A row with bubbles but no covers
	/// therefore ends the scan once it is at or past lastCols.
	/// </summary>
	public List<BubbleHandler> GetCovers(int typeIndex)
	{
		List<BubbleHandler> bubbles = new List<BubbleHandler>();

		for (int y = 0; y < height; y++)
		{
			int noneCount = 0;
			for (int x = 0; x < width; x++)
			{
				if(gridCover[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					if(gridCover[x, y].bubbleInfo.t == typeIndex)
					{
						bubbles.Add(gridCover[x, y]);
					}
				}
			}
			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}
		return bubbles;
	}

	/// <summary>
	/// Works like GetCovers, but on the creator layer.
	/// </summary>
	public List<BubbleHandler> GetCreators(int typeIndex)
	{
		List<BubbleHandler> bubbles = new List<BubbleHandler>();

		for (int y = 0; y < height; y++)
		{
			int noneCount = 0;
			for (int x = 0; x < width; x++)
			{
				if(gridCreator[x, y] == null)
				{
					noneCount++;
				}
				else
				{
					if(gridCreator[x, y].bubbleInfo.t == typeIndex)
					{
						bubbles.Add(gridCreator[x, y]);
					}
				}
			}
			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}
		return bubbles;
	}

	public void RemoveSpike(BubbleHandler bubble)
	{
		if(spikeBubbles.Contains(bubble))
		{
			spikeBubbles.Remove(bubble);
		}
	}

	public void RemoveGhost(BubbleHandler bubble)
	{
		if(ghostBubbles.Contains(bubble))
		{
			ghostBubbles.Remove(bubble);
		}
	}

	public void RemoveFrog(BubbleHandler bubble)
	{
		if(frogBubbles.Contains(bubble))
		{
			frogBubbles.Remove(bubble);
		}
	}

	/// <summary>
	/// These return the live lists, not copies, so a caller's changes alter what this class tracks.
	/// </summary>
	public List<BubbleHandler> GetChangeSpikeBubbles()
	{
		return spikeBubbles;
	}

	public List<BubbleHandler> GetGhostBubbles()
	{
		return ghostBubbles;
	}

	public List<BubbleHandler> GetFrogBubbles()
	{
		return frogBubbles;
	}

	/// <summary>
	/// Tests the middle of the shot segment and its neighbour spots; any Stay or Fly bubble, except
	/// GhostDisable, whose centre lies within 0.59 bubble sizes of the segment counts as a hit.
	/// </summary>
	public bool IsCollidingBubble(Vector3 startPos, Vector3 endPos)
	{
		Vector3 shootMiddlePoint = (startPos+endPos) * 0.5f;
		// The midpoint is converted into this transform's local space before WorldToPuzzle,
		// because cell positions are local to the grid.
		Point middlePoint = Coordinate.WorldToPuzzle(transform.InverseTransformPoint(shootMiddlePoint));
		float radius = Coordinate.sizeX * collisionRate;

		// Only the midpoint's cell and its neighbours are tested, so a bubble farther from the
		// middle of the segment is not found.
		List<Point> points = Coordinate.GetNeighborPoints(middlePoint);
		points.Add(middlePoint);
		for(int i = 0, n = points.Count; i < n; ++i)
		{
			BubbleHandler bubble = Get(points[i]);
			if(bubble != null)
			{
				if(bubble.state == BubbleState.Stay || bubble.state == BubbleState.Fly)
				{
					if(bubble.bubbleInfo.t != (int)BubbleType.GhostDisable)
					{
						// The cell centre is rebuilt in world space as this transform's position
						// plus the cell's local offset, to compare with the world-space segment.
						// Example: with sizeX 1, the radius is 0.59.
						if(Coordinate.GetDistancePointToLine(transform.position+Coordinate.PuzzleToWorld(points[i]), startPos, endPos) <= radius)
						{
							return true;
						}
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Covers rows colNumber - 9 to colNumber, at most 10 rows and never below 0. Example: 15 gives
	/// rows 6 to 15.
	/// </summary>
	public void SetCopyShine(int colNumber)
	{
		for(int i=Mathf.Max(colNumber-9,0); i<=colNumber; i++)
		{
			for(int j=0; j<width; j++)
			{
				if(grid[j,i]!=null && grid[j,i].bubbleInfo.t==(int)BubbleType.Copy )
				{
					grid[j,i].SetCopyShine();
				}
			}
		}
		
	}

	/// <summary>
	/// Writes one text line per scanned row: 0 for an empty cell, 2 for a bubble with a cover, and
	/// 1 for a bubble alone. A cover over an empty cell still shows 0. Every value, including the
	/// last in a row, is followed by a comma.
	/// </summary>
	public string GetGridInfo()
	{
		string str = "";
		for (int y = 0; y < height; y++)
		{
			int noneCount = 0;
			for (int x = 0; x < width; x++)
			{
				if(grid[x, y] == null)
				{
					noneCount++;
					str += "0,";
				}
				else
				{
					if(gridCover[x, y] != null)
					{
						str += "2,";
					}
					else
					{
						str += "1,";
					}
				}
			}
			str += "\n";
			if(y >= lastCols)
			{
				if(noneCount == width)
				{
					break;
				}
			}
		}

		return str;
	}
	
}
