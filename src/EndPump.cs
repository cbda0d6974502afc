/*
 * Ends a turn. The first call starts board positioning if the game hasn't started; otherwise it is
 * finished at once. The pump returns itself each call until finished, then lets GetNextPhaseOfEnd
 * choose clear, fail or idle.
 */
using UnityEngine;

public class EndPump : GamePump
{
    private float waitTime;

    private bool isWait;

    private bool finished;

    public override PUMP_STATE State
    {
        get { return PUMP_STATE.END; }
    }


    public override GamePump Next()
	{
        if(isWait)
        {
            if(finished)
            {
                return GetNextPhaseOfEnd();
            }
            else
            {
                return this;
            }   
        }
        else
        {
            isWait = true;
			finished = false;
			if (!PC.IsStart)
			{
				PC.BoardPosition(PC.IsStart, (_waitTime) => 
				{                        
					finished = true;
				});
			}
			else
			{
				finished = true;
			}
			return this;
        } 
	}

    public override void ResetPump()
	{
        waitTime = 0;
		isWait = false;
	}
}
