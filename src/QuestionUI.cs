/*
 * Runs one question on screen as a chain of tween stages that share one counter. ShowQuestion sets
 * the static Current question, picks the book or teacher art, hides and locks the buttons, and
 * restarts the opening tweens while counting them. StartWarmup, DisplayAnswers, QuestionDisplayed,
 * Hide() and Deactivate each decrement that counter and act only on the call that takes it to zero
 * or below, then recount for the next group. SelectAnswer or TimeOut ends the answering window;
 * Hide(true) restarts the closing tweens, and Deactivate hands the kept answer to
 * Current.ValidateAnswer and turns the panel off. m_lockAnswers is cleared only in
 * QuestionDisplayed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using TELVOVIO.Engine;
using CasualUtilities;

public class QuestionUI : MonoBehaviour
{
	//====================================================================================================
	// EXPOSED CLASSES
	//====================================================================================================
	
	[System.Serializable]
	public class UITextureByTheme
    {
        public QuestionTheme    Theme;
        public UITexture        TextureObj;
    }
	
    /// <summary>
    /// Holds the teacher art per theme plus the janitor texture; SpecialResultUI reuses the same
    /// struct.
    /// </summary>
    [System.Serializable]
    public struct Teachers
    {
        public List<UITextureByTheme>     SpecialThemeTextures;
        public UITexture                  Janitor;

        public void DeactivateAll()
        {
            // DeactivateAll expects Janitor and the texture of every list entry to be assigned,
            // since none of them is null-checked here.
            Janitor.gameObject.SetActive(false);
            foreach (UITextureByTheme textureByTheme in SpecialThemeTextures)
            {
                textureByTheme.TextureObj.gameObject.SetActive(false);
            }
        }

        public UITexture GetTeacherByTheme(QuestionTheme theme)
        {
            // FirstOrDefault takes the first entry for the theme, so a later duplicate is never
            // used. A missing theme, or a match on an entry whose theme is NONE, returns null.
            UITextureByTheme textureByTheme = SpecialThemeTextures.FirstOrDefault(x => x.Theme == theme);
            return (textureByTheme != null && textureByTheme.Theme != QuestionTheme.NONE) ? textureByTheme.TextureObj : null;
        }
    }

    [System.Serializable]
    public struct ThemeTexturesWrapper
    {
        public List<UITextureByTheme>                       QuestionThemeTextures;
        
        public void DeactivateAll()
        {
            foreach (UITextureByTheme textureByTheme in QuestionThemeTextures)
            {
                textureByTheme.TextureObj.gameObject.SetActive(false);
            }
        }

        public UITexture GetBookByTheme(QuestionTheme theme)
        {
            // Same lookup rule as GetTeacherByTheme, applied to the book list.
            UITextureByTheme textureByTheme = QuestionThemeTextures.FirstOrDefault(x => x.Theme == theme);
            return (textureByTheme != null && textureByTheme.Theme != QuestionTheme.NONE) ? textureByTheme.TextureObj : null;
        }
    }
	
	//====================================================================================================
	// INTERFACE
	//====================================================================================================
	
    /// <summary>
    /// Gets the current question.
    /// </summary>
    public static Question Current { get; private set; }

	//====================================================================================================
	// DATA
	//====================================================================================================

    // Question Properties

    private string                              m_selectedAnswer;

    // UI references

    public UILabel                              StatementLabel;
    /// <summary>
    /// Moved to the clicked button and played only on a correct answer.
    /// </summary>
    public ParticleSystem                       Emitter;

    [Space(10)]

    public List<QuestionButtonUI>               AnswerButtons;
    public GameObject                           CorrectAnswerEffect;
    [Space(5)]
    public Color                                CorrectAnswerColor = new Color(0f, 1f, 0f, 1f);
    public GameObject                           WrongAnswerEffect;
    public Color                                WrongAnswerColor = new Color(1f, 0f, 0f, 1f);

    [Space(10)]

    public Teachers                             TeachersTextures;
    [ContainerWrapper]
    public ThemeTexturesWrapper                 BooksTextures;

    /// <summary>
    /// Each stage restarts only the tweens whose tweenGroup equals its number below, so the tweens
    /// in the prefab must carry matching group values.
    /// </summary>
    [Space(10)]

    // Animation Properties

    public int                                  OpeningTweensGroup = 100;
    public int                                  WarmupTweensGroup = 125;
    public int                                  AnswerTweensGroup = 150;
    public int                                  ClosingTweensGroup = 200;

    public int                                  ResultTweensGroup = 500;

    /// <summary>
    /// Seconds between successive warm-up tweens on the buttons. With 0.15 and one warm-up tween on
    /// each of four buttons, the delays are 0, 0.15, 0.30 and 0.45 s. A negative value is clamped
    /// to 0.
    /// </summary>
    [Space(5)]

    public float                                ButtonPopInDelay = 0.15f;

    /// <summary>
    /// Number of stage calls still expected before the current stage may act; -1 until the first
    /// ShowQuestion.
    /// </summary>
    private int                                 m_tweenCounter = -1;

    // Control

    private bool                                m_lockAnswers;

	//====================================================================================================
	// BEHAVIOR
	//====================================================================================================

    public void ShowQuestion(Question question, bool asSpecial = false, bool isJanitor = false)
    {
        // A null question leaves the panel, Current and the locks untouched.
        if (question == null)
        {
            return;
        }

        // Answers stay locked through the opening and warm-up stages until QuestionDisplayed
        // clears this.
        m_lockAnswers = true;
        m_selectedAnswer = null;

        Current = question;
        Current.Ask();
        // Boosters stay locked while the question opens and are unlocked again in
        // QuestionDisplayed.
        GameManager.Instance.BoostersManager.LockAllInContext();

        gameObject.SetActive(true);

        // A normal question shows only the book for its theme. A special one shows no book: it
        // shows the janitor when asked and assigned, and otherwise the teacher for the theme.
        if (!asSpecial)
        {
            TeachersTextures.DeactivateAll();
            BooksTextures.DeactivateAll();

            UITexture bookTex = BooksTextures.GetBookByTheme(question.Theme);
            if (bookTex != null)
            {
                bookTex.gameObject.SetActive(true);
            }
        }
        else
        {
            TeachersTextures.DeactivateAll();
            BooksTextures.DeactivateAll();

            if (isJanitor && TeachersTextures.Janitor != null)
            {
                TeachersTextures.Janitor.gameObject.SetActive(true);
            }
            else
            {
                UITexture specialTeacher = TeachersTextures.GetTeacherByTheme(question.Theme);
                if (specialTeacher != null)
                {
                    specialTeacher.gameObject.SetActive(true);
                }
            }
        }

        // Buttons are reset, hidden and locked before the opening tweens run, so no previous
        // answer, colour or click carries over.
        HideAndDisableButtons();

        // includeInactive is false, so only tweens on active children count; the art switched on
        // above is included and the hidden textures are not.
        UITweener[] opTweens = GetComponentsInChildren<UITweener>(false);

        // The counter becomes the number of opening tweens restarted, and StartWarmup consumes one
        // per call.
        m_tweenCounter = 0;

        for (int i = 0; i < opTweens.Length; ++i)
        {
            if (opTweens[i].tweenGroup == OpeningTweensGroup)
            {
                ++m_tweenCounter;
                NGUITweenerUtilities.RestartTween(opTweens[i]);
            }
        }

        // The statement starts invisible, and its text is filled in only in StartWarmup.
        StatementLabel.alpha = 0f;
    }

    /// <summary>
    /// Earlier calls only decrement; the call that reaches zero starts the warm-up. With three
    /// opening tweens, the first two calls leave 2 and 1, and the third reaches 0.
    /// </summary>
    public void StartWarmup()
    {
        --m_tweenCounter;
        if (m_tweenCounter <= 0)
        {
            StatementLabel.text = Current.Statement;

            // Recounted from zero over the warm-up tweens of the statement and of the buttons, so
            // DisplayAnswers waits for all of them.
            m_tweenCounter = 0;

            UITweener[] texTweens = StatementLabel.GetComponentsInChildren<UITweener>(true);
            for (int i = 0; i < texTweens.Length; ++i)
            {
                if (texTweens[i].tweenGroup == WarmupTweensGroup)
                {
                    ++m_tweenCounter;
                    NGUITweenerUtilities.RestartTween(texTweens[i]);
                }
            }

            float delay         = Mathf.Max(0f, ButtonPopInDelay);
            int   delayCounter  = 0;

            // Animate the buttons popping in in randomised order
            List<QuestionButtonUI> btnsRandomOrder = Randomizer.Randomize(AnswerButtons).ToList();
            // The shuffled order decides which button gets which delay. delayCounter grows with
            // each matching tween rather than each button, so with a delay of 0.15 the third tween
            // found starts after 0.30 s.
            foreach (QuestionButtonUI button in btnsRandomOrder)
            {
                texTweens = button.GetComponentsInChildren<UITweener>(true);
                for (int i = 0; i < texTweens.Length; ++i)
                {
                    if (texTweens[i].tweenGroup == WarmupTweensGroup)
                    {
                        ++m_tweenCounter;
                        texTweens[i].delay = delayCounter * delay;

                        ++delayCounter;
                        NGUITweenerUtilities.RestartTween(texTweens[i]);
                    }
                }
            }
        }
    }

    /// <summary>
    /// On the last warm-up call, fills the labels with shuffled answers and then counts and
    /// restarts every answer-group tween under each label.
    /// </summary>
    public void DisplayAnswers()
    {
        --m_tweenCounter;
        if (m_tweenCounter <= 0)
        {
            // The loop stops at the smaller of AnswersCount and the button count. With two answers
            // and four buttons, the last two labels keep the empty text set by Reset.
            string[] answersRandomOrder = Randomizer.Randomize(Current.Answers);
            int i;
            for (i = 0; i < Current.AnswersCount && i < AnswerButtons.Count; ++i)
            {
                AnswerButtons[i].Label.text = answersRandomOrder[i];
            }

            foreach (QuestionButtonUI button in AnswerButtons)
            {
                if (button != null && button.Label != null)
                {
                    UITweener[] texTweens = button.Label.GetComponentsInChildren<UITweener>(true);
                    for (i = 0; i < texTweens.Length; ++i)
                    {
                        if (texTweens[i].tweenGroup == AnswerTweensGroup)
                        {
                            ++m_tweenCounter;
                            NGUITweenerUtilities.RestartTween(texTweens[i]);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Final opening stage: on the last call it unlocks every button, starts the countdown with
    /// TimeOut as its callback, unlocks the boosters and opens the answer window.
    /// </summary>
    public void QuestionDisplayed()
    {
        --m_tweenCounter;
        if (m_tweenCounter <= 0)
        {
            foreach (QuestionButtonUI button in AnswerButtons)
            {
                if (button != null)
                {
                    button.Locked = false;
                }
            }

            Timer.StartCountDown(GameManager.Instance.ChronoDefaultTime, TimeOut);

            GameManager.Instance.BoostersManager.UnlockAllInContext();

            m_lockAnswers = false;
        }
    }

    /// <summary>
    /// Judges the clicked label text against Current, colours the button, plays the matching effect
    /// and sounds, and then locks every button until the panel closes.
    /// </summary>
    public void SelectAnswer(QuestionButtonUI selectedButton)
    {
        // Blocks clicks during the opening stages and after the first selection, so only one
        // answer is taken per question.
        if (m_lockAnswers)
        {
            return;
        }
        if (selectedButton == null || selectedButton.Label == null)
        {
            return;
        }

        GameObject effectObj = null;

        // Correctness comes from the label text alone, so two buttons with the same text are
        // judged alike.
        if (Current.IsCorrectAnswer(selectedButton.Label.text))
        {
            // Correct
            selectedButton.ChangeState(CorrectAnswerColor, Color.white);
            effectObj = CorrectAnswerEffect;

            if (Emitter != null)
            {
                Emitter.transform.position = selectedButton.transform.position;
                Emitter.Play();
            }

            SoundManager.Instance.Play("good_answer");
            SoundManager.Instance.Play("success_small");
        }
        else
        {
            // Wrong
            selectedButton.ChangeState(WrongAnswerColor, Color.white);
            effectObj = WrongAnswerEffect;

            SoundManager.Instance.Play("bad_answer");
        }

        UITweener[] btnReactionTween = selectedButton.GetComponentsInChildren<UITweener>(true);
        for (int i = 0; i < btnReactionTween.Length; ++i)
        {
            if (btnReactionTween[i].tweenGroup == ResultTweensGroup)
            {
                ++m_tweenCounter;
                NGUITweenerUtilities.RestartTween(btnReactionTween[i]);
            }
        }

        m_tweenCounter = 0;

        effectObj.SetActive(true);
        btnReactionTween = effectObj.GetComponentsInChildren<UITweener>();
        for (int i = 0; i < btnReactionTween.Length; ++i)
        {
            if (btnReactionTween[i].tweenGroup == ResultTweensGroup)
            {
                ++m_tweenCounter;

                // A position tween on the effect keeps its authored offset but starts from the
                // clicked button. A tween authored from (0,0,0) to (0,50,0), on a button at
                // (120,-40,0), runs from (120,-40,0) to (120,10,0).
                if (btnReactionTween[i] is TweenPosition)
                {
                    TweenPosition pos = btnReactionTween[i] as TweenPosition;
                    Vector3 diff = pos.to - pos.from;
                    pos.from = selectedButton.transform.localPosition;
                    pos.to = pos.from + diff;
                }

                NGUITweenerUtilities.RestartTween(btnReactionTween[i]);
            }
        }

        // Kept for Deactivate, which passes it to ValidateAnswer.
        m_selectedAnswer = selectedButton.Label.text;

        // The timer is only paused here; Deactivate stops it.
        Timer.Paused = true;
        foreach (QuestionButtonUI button in AnswerButtons)
        {
            button.Locked = true;
        }
        m_lockAnswers = true;
    }

    public void TimeOut()
    {
        // A null selection means the answer passed to ValidateAnswer in Deactivate is treated as
        // no answer. The answers lock as after a click, so none is taken while the screen closes.
        m_selectedAnswer = null;
        foreach (QuestionButtonUI button in AnswerButtons)
        {
            button.Locked = true;
        }
        m_lockAnswers = true;
        // Closes at once and skips the counter check in Hide.
        Hide(true);
    }

    /// <summary>
    /// With immediate, it pauses the timer, hides both effects and restarts the closing tweens,
    /// recounting them for Deactivate. Without it, the call counts as one more stage call and
    /// closes only when the counter reaches zero or below.
    /// </summary>
    public void Hide(bool immediate = false)
    {
        if (immediate)
        {
            Timer.Paused = true;

            if (CorrectAnswerEffect != null)
            {
                CorrectAnswerEffect.SetActive(false);
            }
            if (WrongAnswerEffect != null)
            {
                WrongAnswerEffect.SetActive(false);
            }

            // Only tweens on active children are counted, so the effects hidden just above add no
            // closing tweens.
            UITweener[] opTweens = GetComponentsInChildren<UITweener>(false);

            m_tweenCounter = 0;

            for (int i = 0; i < opTweens.Length; ++i)
            {
                if (opTweens[i].tweenGroup == ClosingTweensGroup)
                {
                    ++m_tweenCounter;
                    NGUITweenerUtilities.RestartTween(opTweens[i]);
                }
            }
        }
        else
        {
            --m_tweenCounter;
            if (m_tweenCounter <= 0)
            {
                Hide(true);
            }
        }
    }

    /// <summary>
    /// On the last closing call, stops the timer and validates the kept answer, which is null after
    /// TimeOut. It then clears Current and the selection, resets and locks the buttons, and
    /// deactivates the panel.
    /// </summary>
    public void Deactivate()
    {
        --m_tweenCounter;
        if (m_tweenCounter <= 0)
        {
            Timer.Stop();
            Current.ValidateAnswer(m_selectedAnswer);
            // Current is static, so other code can see the question until this point and sees null
            // afterwards.
            Current = null;
            m_selectedAnswer = null;
            HideAndDisableButtons();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Selects the button holding the correct text as if it had been clicked, so the call does
    /// nothing while answers are locked or when no label matches.
    /// </summary>
    public void Resolve()
    {   
        if (Current == null)
        {
            return;
        }

        QuestionButtonUI correctAnswerButton = AnswerButtons.FirstOrDefault(button => button != null && button.Label != null && Current.IsCorrectAnswer(button.Label.text));
        if (correctAnswerButton != null)
        {
            SelectAnswer(correctAnswerButton);
        }
    }
    
    /// <summary>
    /// Reset clears colour and text, Hide zeroes the alpha, and Locked switches the collider off,
    /// leaving each button blank and unclickable.
    /// </summary>
    private void HideAndDisableButtons()
    {
        foreach (QuestionButtonUI button in AnswerButtons)
        {
            if (button != null)
            {
                button.Reset();
                button.Hide();
                button.Locked = true;
            }
        }
    }
}
