/*
 * Exit tile of the map: it starts out of reach, asks a question when a reachable and unlocked tile
 * is clicked, moves the player onto itself on a correct answer or renews the question on a wrong
 * one, and calls EndGame once the player enters.
 */
using UnityEngine;
using TELVOVIO.Engine;
public class ExitMapTile : QuestionMapTile
{
    public ExitMapTile()
        : base()
    {
    }

    public override TileType Type
    {
        get
        {
            return TileType.EXIT;
        }
    }

    public override bool PickableTheme 
    {
        get 
        { 
            return false;
        }
    }

    public override bool StateChanged
    {
        get
        {
            return m_state != m_nextState;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        // Setting both to OUTOFREACH makes StateChanged false until NextState is changed
        // elsewhere.
        NextState = TileState.OUTOFREACH;
        State = TileState.OUTOFREACH;
        SetDirty();
    }

    public override void OnPlayerMovedIn(PlayerAvatar player, WalkableMapTile from)
    {
        base.OnPlayerMovedIn(player, from);
        GameManager.Instance.EndGame(1.5f);
    }

    /// <summary>
    /// Left empty, so leaving the exit skips the base class handling.
    /// </summary>
    public override void OnPlayerMovedOut(PlayerAvatar player, WalkableMapTile to)
    {
    }

    public override void OnClick()
    {
        if (MasterLock || Locked || !Reachable)
            return;

        AskQuestion();
    }

    public override void OnQuestionAnswered(Question answered)
    {
        // Answers to questions other than this tile's current one are ignored.
        if (answered != CurrentQuestion)
            return;

        // Unsubscribes before acting, so later answers no longer reach this tile.
        Question.OnAnswered -= OnQuestionAnswered;

        if (!answered.Failed)
        {
            GameManager.Instance.Player.MoveTo(this);
            LastFailed = null;
        }
        else 
        {
            RenewQuestion();
        }
    }

}
