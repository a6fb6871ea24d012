/*
 * A question tile that carries a bonus effect. It starts out of reach and never offers theme
 * picking. A correct answer applies its effect, removes its child object and moves the player;
 * when SpecialUI exists, these steps wait until it has shown the result. Renewing its question
 * swaps this component for a plain QuestionMapTile on the same GameObject, so the effect is lost.
 */
using UnityEngine;

using TELVOVIO.Engine;
using System;

public class SpecialMapTile : QuestionMapTile
{
    public override TileType Type
    {
        get { return TileType.SPECIAL; }
    }

    public SpecialEffect Effect { get; private set; }

    public override bool PickableTheme { get { return false; } }


    protected override void Awake()
    {
        base.Awake();
        // NextState is set first because its setter ignores writes while State and NextState
        // differ, so setting State first could drop this write.
        NextState = TileState.OUTOFREACH;
        State = TileState.OUTOFREACH;
        SetDirty();
    }

    public override void OnClick()
    {
        if (MasterLock || Locked || !Reachable)
            return;

        if (Scored)
            GameManager.Instance.Player.MoveTo(this);
        else
            AskQuestion();
    }

    public void SetSpecialQuestion(SpecialEffect effect, QuestionTheme theme)
    {
        // Both values must be set, or the tile keeps its current question and effect.
        if (theme == QuestionTheme.NONE || effect == SpecialEffect.NONE)
            return;

        SetQuestion(theme);
        Effect = effect;
    }

    public override string ToString()
    {
        return string.Format("{0} {1} Tile (Bonus: {2})", Theme, Type, Effect);
    }

    public override void AskQuestion()
    {
        if (CurrentQuestion == null)
            return;

        Question.OnAnswered += OnQuestionAnswered;
        QuestionManager.Instance.UI.ShowQuestion(CurrentQuestion, true, Effect == SpecialEffect.LATE_NOTICE);

        if (LastFailed != null && LastFailed.Failed)
        {
            LastFailed.RenewQuestion();
            LastFailed = null;
        }
        LastAsked = this;
    }

    public override void OnQuestionAnswered(Question answered)
    {
        if (answered != CurrentQuestion)
            return;

        Question.OnAnswered -= OnQuestionAnswered;
        if (!answered.Failed)
        {
            if (QuestionManager.Instance.SpecialUI)
                QuestionManager.Instance.SpecialUI.ShowResult(Effect, Theme, delegate()
                {
                    ApplyEffect(Effect);
                    RemoveChildObject();
                    GameManager.Instance.Player.MoveTo(this);
                });
            else
            {
                ApplyEffect(Effect);
                RemoveChildObject();
                GameManager.Instance.Player.MoveTo(this);
            }
            // Cleared at once, before any deferred SpecialUI callback runs.
            LastFailed = null;
        }
        else
        {
            RemoveChildObject();
            LastFailed = this;
        }
        AnswerStateChanged = true;
    }

    public override void RenewQuestion()
    {
        AnswerStateChanged = true;

        // Order matters: the copy takes the question, states, relations and child object and
        // registers with the parent map at these coordinates before this component is destroyed.
        // InitFromCopy also moves LastFailed to the copy, so the copy's RenewQuestion renews the
        // shared question and clears LastFailed.
        QuestionMapTile question = gameObject.AddComponent<QuestionMapTile>();
        question.InitFromCopy(this);
        question.RenewQuestion();

        enabled = false;
        DestroyImmediate(this);
    }

    public void ApplyEffect(SpecialEffect effect)
    {
        switch (effect)
        {
            case SpecialEffect.LATE_NOTICE:
                GameManager.Instance.ChangePar(2);
                break;

            case SpecialEffect.SCORE_GOLD:
                // Each amount is passed with this tile; effects not listed, such as NONE, do
                // nothing.
                GameManager.Instance.AddBonus(1000, this);
                break;

            case SpecialEffect.SCORE_SILVER:
                GameManager.Instance.AddBonus(500, this);
                break;

            case SpecialEffect.SCORE_BRONZE:
                GameManager.Instance.AddBonus(100, this);
                break;
        }
    }
}
