/*
 * When activated, either adds AdditionalMove to both LatePar and ExpelledPar or, if InfiniteMove
 * is set, sets cantBeLate instead. lateBonus is set in both cases, and End is never called.
 */
using TELVOVIO.Engine;
using CasualUtilities;

public class ExcuseScript : ContextualBooster
{
	public bool InfiniteMove;
	public int AdditionalMove = 10;
	
	protected override void ActivateBooster()
	{
        if (!InfiniteMove)
        {
		    GameManager.Instance.LatePar += AdditionalMove;
		    GameManager.Instance.ExpelledPar += AdditionalMove;
        }
        else
        {
		    GameManager.Instance.cantBeLate = true;   
        }

        GameManager.Instance.lateBonus = true;
	}

    protected override void InitializeBooster() { }
    protected override void UpdateBooster() { }
    protected override void DisposeBooster() { }
}
