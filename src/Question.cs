/*
 * Question handed out during play, copied from a descriptor. It records whether the latest answer
 * failed or scored and how many answers were given. Asking and answering raise static events
 * shared by all questions.
 */
using UnityEngine;

public class Question : QuestionDescriptor 
{
    public delegate void QuestionEventHandler(Question p_question);
    public static event QuestionEventHandler OnAsked;
    public static event QuestionEventHandler OnAnswered;

    public bool Failed { get; private set; }
    public bool Scored { get; private set; }
    public int Attempts { get; private set; }

    public Question(QuestionDescriptor desc)
        : base(desc)
    {
        Failed = false;
        Scored = false;
        Attempts = 0;
    }

    #region Handling the events
    public void RaiseQuestionEvent(QuestionEventHandler p_handler)
    {
        if(p_handler != null)
            p_handler(this);
    }

    public static void ResetEvents()
    {
        OnAsked = null;
        OnAnswered = null;
    }
    #endregion

    public void Ask()
    {
        RaiseQuestionEvent(OnAsked);        
    }

    public bool IsCorrectAnswer(string answer)
    {
        // Comparison ignores case. A null or empty answer is always wrong, and a non-empty one
        // never matches the empty CorrectAnswer of a descriptor without a valid index.
        return (!string.IsNullOrEmpty(answer)) && string.Compare(answer, CorrectAnswer, ignoreCase: true) == 0;
    }

    public void ValidateAnswer(string answer)
    {
        // After every validation exactly one of Failed and Scored is true.
        Failed = !IsCorrectAnswer(answer);
        Scored = !Failed;

        // Renew clears only the flags, so Attempts keeps counting across renewals.
        Attempts += 1;

        RaiseQuestionEvent(OnAnswered);
    }

    public void Renew()
    {
        Failed = false;
        Scored = false;
    }
}
