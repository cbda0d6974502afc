/// <summary>
/// Returns itself each call until a board-position attempt is flagged, then resets and returns the
/// end pump. It does nothing once the game is over.
/// </summary>
public class IdlePump : GamePump
{
    public override PUMP_STATE State
    {
        get { return PUMP_STATE.IDLE; }
    }

    public override GamePump Next()
	{
		if (PC.State == GAMESTATE.OVER)
		{
			return this;
		}

		if (PC.isTryBoardPosition)
		{
			PC.endPump.ResetPump();
			return PC.endPump;
		}
        return this;
	}
}
