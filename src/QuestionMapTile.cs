/*
 * Turns a walkable tile into a question gate. A click either hands the tile to a theme-picking
 * callback, moves the player if the question is already scored, or shows the question and waits
 * for the static Question.OnAnswered event. The answer result sets a one-render flag that forces a
 * redraw and chooses a sound in OnRendered. Two static fields track the last asked and last failed
 * tiles, and asking any question renews the last failed one if it is still failed.
 */
using UnityEngine;
using CasualUtilities;
using TELVOVIO.Engine;
using System;

public class QuestionMapTile : WalkableMapTile
{
    public Question CurrentQuestion { get; protected set; }

    public Action<QuestionMapTile> PickTheme { get; set; }
    public virtual bool PickableTheme { get { return (PickTheme != null); } }

    /// <summary>
    /// A tile with no question counts as failed, so it is also answered and unreachable.
    /// </summary>
    public bool Failed { get { return (CurrentQuestion == null || CurrentQuestion.Failed); } }
    public bool Scored { get { return (CurrentQuestion != null && CurrentQuestion.Scored); } }
    public bool Answered { get { return (Scored || Failed); } }
    public bool AnswerStateChanged { get; protected set; }
    public override bool StateChanged { get { return (base.StateChanged || AnswerStateChanged); } }

    public static QuestionMapTile LastAsked { get; protected set; }
    public static QuestionMapTile LastFailed { get; protected set; }

    public override TileType Type
    {
        get { return TileType.QUESTION; }
    }

    /// <summary>
    /// Getter for Theme of CurrentQuestion.
    /// </summary>
    public QuestionTheme Theme
    {
        get { return (CurrentQuestion != null) ? CurrentQuestion.Theme : QuestionTheme.NONE; }
    }

    public override bool Reachable
    {
        get { return (base.Reachable && !Failed); }
    }

    public override void OnClick()
    {
        // Clicks are ignored while MasterLock evaluates true, while the tile is locked (only
        // ACTIVE tiles stay unlocked after rendering) or while the player stands on it.
        if (MasterLock || Locked || !Reachable)
            return;

        if (PickableTheme)
            PickTheme(this);
        else if (Scored)
            GameManager.Instance.Player.MoveTo(this);
        else
            AskQuestion();
    }

    public void SetQuestion(QuestionTheme theme)
    {
        if (theme == QuestionTheme.NONE)
            return;

        CurrentQuestion = QuestionManager.Instance.GetRandomQuestionByTheme(theme);
    }

    public override string ToString()
    {
        return string.Format("{0} {1} Tile", Theme, Type);
    }

    public virtual void RenewQuestion()
    {
        CurrentQuestion.Renew();
        AnswerStateChanged = true;
        if (LastFailed == this)
            LastFailed = null;
    }

    public virtual void OnQuestionAnswered(Question answered)
    {
        // OnAnswered is a static event heard by every subscribed tile, so only the tile that owns
        // the answered question reacts and unsubscribes.
        if (answered != CurrentQuestion)
            return;

        Question.OnAnswered -= OnQuestionAnswered;
        if (!answered.Failed)
        {
            GameManager.Instance.Player.MoveTo(this);
            LastFailed = null;
        }
        else
        {
            LastFailed = this;
        }
        AnswerStateChanged = true;
    }

    public virtual void AskQuestion()
    {
        if (CurrentQuestion == null)
            return;

        Question.OnAnswered += OnQuestionAnswered;
        QuestionManager.Instance.UI.ShowQuestion(CurrentQuestion);

        // The last failed tile is renewed only once another question is asked, and clearing
        // LastFailed makes that happen once.
        if (LastFailed != null && LastFailed.Failed)
        {
            LastFailed.RenewQuestion();
            LastFailed = null;
        }
        LastAsked = this;
    }

    public override void OnRendered()
    {
        // State is read before base.OnRendered commits NextState, so the checks below see the
        // state the tile had before this render.
        TileState lastState = State;
        base.OnRendered();
        if (lastState != TileState.ACTIVE)
        {
            if (!Locked && !Answered && !AnswerStateChanged)
                SoundManager.Instance.Play("tile_unlock");
        }
        else if(AnswerStateChanged && Failed)
        {
            SoundManager.Instance.Play("failed");
        }
        // Cleared so an answer change drives only one render.
        AnswerStateChanged = false;
    }

    /// <summary>
    /// Init the properties of this tile with another tile.
    /// Used in inheritance.
    /// </summary>
    /// <param name="other">Other MapTile.</param>
    public new void InitFromCopy(QuestionMapTile other)
    {
        if (other == null) //nothing to do
            return;

        CurrentQuestion = other.CurrentQuestion;
        // A copy never inherits the theme-picking callback.
        PickTheme = null;
        AnswerStateChanged = other.AnswerStateChanged;

        if (LastAsked == other)
            LastAsked = this;

        if (LastFailed == other)
            LastFailed = this;

        base.InitFromCopy(other);
    }

    public static void PlayerMovedBack()
    {
        LastAsked = null;
    }
}
