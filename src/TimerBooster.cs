/*
 * Assigns AdditionalTime to Timer.AdditionalTime and ends immediately, so one activation uses the
 * booster up.
 */
using TELVOVIO.Engine;

public class TimerBooster : ContextualBooster
{
	public int AdditionalTime = 5;
	
	protected override void ActivateBooster()
	{
		Timer.AdditionalTime = AdditionalTime;
		End();
	}

    protected override void InitializeBooster() { }
    protected override void UpdateBooster() { }
    protected override void DisposeBooster() { }
}
