/*
 * Handles the clear state. After an optional countdown set by SetWaitTime, it moves the game to
 * FINAL, runs bonus time and hands control to the idle pump, unless the game is already OVER.
 */
using UnityEngine;

public class ClearPump : GamePump
{
    private bool isWait;

    private float waitTime;

    public override PUMP_STATE State
    {
        get { return PUMP_STATE.CLEAR; }
    }

    public override GamePump Next()
	{
		// While waiting, it spends frame time and returns itself to run again next frame.
		if (isWait && waitTime >= 0)
		{
			waitTime -= Time.deltaTime;
			return this;
		}

		if (PC.State == GAMESTATE.OVER)
		{
			return PC.idlePump;
		}

		PC.State = GAMESTATE.FINAL;

        // 남은 몹 클리어 fx 연출로 연결...
		PC.ExecuteBonusTime();
        return PC.idlePump;
	}

    public void SetWaitTime(bool _isWait, float _waitTime)
    {
        waitTime = _waitTime;
        isWait = _isWait;
    }

    public override void ResetPump()
	{
        waitTime = 0;
		isWait = false;
	}
}
