/// <summary>
/// Runs after a match. The first call sets the remaining-cloud state and starts CloudBubble, then
/// the pump waits out the pop time its callback reports. After that it resets and returns the
/// create pump. A non-positive pop time leaves waitTime at its reset value 0, so the hand-off comes
/// one call later.
/// </summary>
public class CloudPump : GamePump
{
	private bool isWait;
    private float waitTime;

    public override PUMP_STATE State
    { 
        get { return PUMP_STATE.CLOUD; }
    }
	
	public override GamePump Next()
	{
        if(isWait)
        {
            if(waitTime >= 0)
            {
                waitTime -= UnityEngine.Time.deltaTime;
                return this;
            }
            PC.createPump.ResetPump();
            return PC.createPump;
        }
        else
        {
            isWait = true;
            PC.SetRemainCloudState();
            PC.CloudBubble((_returnPopTime)=>
            {
                if(_returnPopTime > 0)
                {
                    waitTime = _returnPopTime;
                }
            });
            return this;
        }
	}
    
    public override void ResetPump()
	{
        waitTime = 0;
		isWait = false;
	}
}
