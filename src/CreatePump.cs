/// <summary>
/// Creates one Bee/Honey and one Ladybird/Leaves bubble set, ignoring their pop times, then resets
/// and returns the end pump at once.
/// </summary>
public class CreatePump : GamePump
{
    public override PUMP_STATE State
    {
        get { return PUMP_STATE.CREATE; }
    }

    public override GamePump Next()
	{
		PC.CreateBubble(BubbleType.Bee, BubbleType.Honey, (_returnPopTime)=>{});
		PC.CreateBubble(BubbleType.Ladybird, BubbleType.Leaves, (_returnPopTime)=>{});
		
		PC.endPump.ResetPump();
        return PC.endPump;
	}
}
