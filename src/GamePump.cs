/// <summary>
/// Base for the turn's pump chain: each pump reports its state and Next returns the pump to run
/// next. GetNextPhaseOfEnd checks clear first, then fail, else idle.
/// </summary>
public abstract class GamePump 
{
    public abstract PUMP_STATE State { get; }
    protected PuzzleCtrl PC { get { return Coordinate.PC; } }

    public abstract GamePump Next();

    public virtual void ResetPump() { }

    public virtual void InitPump() { }
    
    protected GamePump GetNextPhaseOfEnd()
	{
		if (PC.IsClear(true))
		{
			return PC.clearPump;
		}
		else if(PC.IsFailLevel())
		{
			return PC.failPump;
		}
		else
		{
			return PC.idlePump;
        }
	}
}
