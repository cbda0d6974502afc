/*
 * Runs the match step of the turn. Once every bubble is stable, the first call runs Match. The
 * next call after bubbles settle again applies the pop combo, drops the bubbles stored by
 * SetUnlinkBubbles, applies the drop combo and hands off to the reset cloud pump.
 */
using System.Collections.Generic;

public class MatchPump : GamePump
{
    /// <summary>
    /// The pieces that Drop will use; SetUnlinkBubbles replaces these references rather than
    /// copying the collections.
    /// </summary>
    private Dictionary<BubbleHandler, List<BubbleHandler>> dropBubbles = new Dictionary<BubbleHandler, List<BubbleHandler>>();
    private List<BubbleHandler> wingBubbles = new List<BubbleHandler>();
    private List<BubbleHandler> wingCovers = new List<BubbleHandler>();

    public int matchCount;
    
    private bool isWait;

	public override PUMP_STATE State
    { 
        get { return PUMP_STATE.MATCH; }
    }

    public void SetUnlinkBubbles(Dictionary<BubbleHandler, List<BubbleHandler>> _dropBubbles, List<BubbleHandler> _wingBubbles, List<BubbleHandler> _wingCovers)
    {
        this.dropBubbles = _dropBubbles;
        this.wingBubbles = _wingBubbles;
        this.wingCovers = _wingCovers;
    }

    public Dictionary<BubbleHandler, List<BubbleHandler>> GetUnlinkBubbles()
    {
        return this.dropBubbles;
    }

	public override GamePump Next()
	{
		// Both steps wait for stability, so Drop never starts while bubbles are still moving.
		if (!PC.IsAllBubbleStable())
			return this;

		if (isWait)
		{
			PC.SetPopCombo();
            PC.Drop(dropBubbles, wingBubbles, wingCovers);
            PC.SetDropCombo();
			PC.cloudPump.ResetPump();
            return PC.cloudPump;
		}
		else
		{                        
            isWait = true;
            PC.Match();
            return this;
        }
	}
    
    /// <summary>
    /// This keeps dropBubbles and clears only the two wing lists. Since the stored references are
    /// the caller's lists, the caller's lists are emptied too.
    /// </summary>
    public override void ResetPump()
	{
		isWait = false;
        wingBubbles.Clear();
		wingCovers.Clear();
	}

    /// <summary>
    /// Unlike ResetPump, this also empties the drop dictionary.
    /// </summary>
    public override void InitPump()
    {
        isWait = false;
        dropBubbles.Clear();
        wingBubbles.Clear();
		wingCovers.Clear();
    }
}
