using System.Collections.Generic;

using TELVOVIO.Engine;
using CasualUtilities;

public class RollersBooster : ContextualBooster
{
	public int MovementRange = 2;

	private bool m_lockAbort;
	private int m_baseMvmtRange = 1;
	
	protected override void ActivateBooster()
	{
		// Saves the range before overriding it so UnequipRollers can restore it.
		m_baseMvmtRange = GameManager.Instance.Player.MovementRange;
		
		GameManager.Instance.Player.MovementRange = MovementRange;
		
		Question.OnAnswered += QuestionAnswered;
		PlayerAvatar.OnPlayerMoveStart += PlayerStartedMoving;
        // The first question asked after activation sets m_lockAbort, after which AbortBooster
        // does nothing.
        Question.OnAsked += PreventAbortion;
		m_lockAbort = false;
		
		SoundManager.Instance.Play("boosters", false);
	}

    protected override void InitializeBooster() { }
    protected override void UpdateBooster() { }
    protected override void DisposeBooster() { }

    /// <summary>
    /// Aborting this booster is prevented when a Question has been asked.
    /// </summary>
    protected override void AbortBooster()
    {
        // While locked, Activated stays true, so Booster.Abort returns false and raises no
        // OnAbortion.
        if (m_lockAbort)
        {
            return;
        }

        Question.OnAsked -= PreventAbortion;

        UnequipRollers();
        base.AbortBooster();
    }

    /// <summary>
    /// Restores the behaviour of the PlayerAvatar before the booster was used.
    /// </summary>
    private void UnequipRollers()
    {
        m_lockAbort = false;
        Question.OnAsked -= PreventAbortion;
        Question.OnAnswered -= QuestionAnswered;
        PlayerAvatar.OnPlayerMoveStart -= PlayerStartedMoving;
        GameManager.Instance.Player.MovementRange = m_baseMvmtRange;
    }

    /// <summary>
    /// Upon moving, hides common neighbors.
    /// </summary>
    private void PlayerStartedMoving(WalkableMapTile from, WalkableMapTile to)
    {
        // Unsubscribes before hiding tiles, so this handler runs for one move only, and the base
        // range is back in place.
        UnequipRollers();

        List<WalkableMapTile> notVisible = from.GetCommonNeighbors(
            to,
            MovementRange,
            m_baseMvmtRange
        );

        from.HideNeighbors(notVisible, MovementRange);
		
        End();
    }

    /// <summary>
    /// Aborts the booster upon failing the Question.
    /// </summary>
    private void QuestionAnswered(Question p_question)
    {
        // Only a failed answer ends the booster here; after a success it stays active until the
        // player moves.
        if (p_question.Failed)
        {
            UnequipRollers();
            End();
        }
    }

    /// <summary>
    /// Disables aborting of the booster.
    /// </summary>
    private void PreventAbortion(Question p_question)
    {
        // Unsubscribes itself so only the first question asked sets the lock.
        Question.OnAsked -= PreventAbortion;

        m_lockAbort = true;
    }
}
