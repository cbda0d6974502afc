/*
 * Handles failure. The first call moves the game to FINAL and starts the fail sequence. After that
 * it stays put while FINAL and yields to idle once OVER.
 */
using UnityEngine;

public class FailPump : GamePump
{
    public override PUMP_STATE State
    {
        get { return PUMP_STATE.FAIL; }
    }

    public override GamePump Next()
	{
        if(PC.State == GAMESTATE.FINAL)
        {
            return this;
        }

		if (PC.State == GAMESTATE.OVER)
		{
			return PC.idlePump;
		}
		
		PC.State = GAMESTATE.FINAL;

        // fail 연출로 연결...
        PC.ExecuteFail();
        
        return this;
	}
}
