/*
 * Drives one answer button under a QuestionUI. It finds its sprite and parent on Start and on
 * every enable, passes clicks to the parent's SelectAnswer unless locked, and lets the parent
 * recolour it either at once or through colour tweens. Locking switches the attached collider off,
 * so a locked button stops receiving clicks and is also ignored in OnClick. Reset brings back a
 * white sprite and the captured label colour and clears the text. Hide only zeroes the sprite
 * alpha, and nothing here raises it again.
 */
using UnityEngine;
using CasualUtilities;

public class QuestionButtonUI : MonoBehaviour
{
	//====================================================================================================
	// DATA
	//====================================================================================================

    private QuestionUI m_parentUI;
    private UISprite m_sprite;

    // Label
    public UILabel Label;
    private Color m_defaultLabelColor;
    private bool m_defaultLabelColorSet;

    // Button states
    private bool m_locked;
    public bool Locked
    {
        get
        {
            return m_locked;
        }
        set
        {
            // Only a real change reaches SetLockState, so setting the same value again does not
            // look up the collider.
            if (value != m_locked)
            {
                m_locked = value;
                SetLockState(value);
            }
        }
    }

    /// <summary>
    /// Seconds each colour tween in ChangeState takes when it is not immediate.
    /// </summary>
    public float TweenColorDuration = 0.2f;
	
	//====================================================================================================
	// BEHAVIOR
	//====================================================================================================

    protected void Start()
    {
        m_sprite = GetComponent<UISprite>();
        if (m_sprite == null)
        {
            LogExtension.DevLog("No valid sprite to be assigned as button.", LogExtension.Severity.ERROR);
        }
        if (Label == null)
        {
            LogExtension.DevLog("No label object for button.", LogExtension.Severity.ERROR);
        }
        else
        {
            // Start runs after the first OnEnable, so this takes the label colour again at that
            // point; later enables go through the flagged capture in OnEnable.
            m_defaultLabelColor = Label.color;
        }
        m_parentUI = GetComponentInParent<QuestionUI>();
        if (m_parentUI == null)
        {
            LogExtension.DevLog("No parent UI set.", LogExtension.Severity.ERROR);
        }
    }

    /// <summary>
    /// Runs the same lookups as Start on every enable, so the references stay current after the
    /// object is reactivated.
    /// </summary>
    protected void OnEnable()
    {
        m_sprite = GetComponent<UISprite>();
        if (m_sprite == null)
        {
            LogExtension.DevLog("No valid sprite to be assigned as button.", LogExtension.Severity.ERROR);
        }
        if (Label == null)
        {
            LogExtension.DevLog("No label object for button.", LogExtension.Severity.ERROR);
        }
        else
        {
            // The colour at the first enable becomes the one Reset restores, so a colour that a
            // tween has left on the label is not taken on a later enable.
            if (!m_defaultLabelColorSet)
            {
                m_defaultLabelColor = Label.color;
                m_defaultLabelColorSet = true;
            }
        }
        m_parentUI = GetComponentInParent<QuestionUI>();
        if (m_parentUI == null)
        {
            LogExtension.DevLog("No parent UI set.", LogExtension.Severity.ERROR);
        }
    }

    public void Hide()
    {
        if (m_sprite != null)
        {
            // Only the alpha changes and the lock state is kept, which is why
            // HideAndDisableButtons in QuestionUI also locks the button.
            m_sprite.alpha = 0f;
        }
    }

    public void Reset()
    {
        if (m_sprite != null)
        {
            // White leaves the sprite untinted, which undoes the correct or wrong colour that
            // ChangeState applied.
            m_sprite.color = Color.white;
        }
        if (Label != null)
        {
            Label.color = m_defaultLabelColor;
            // Empty text keeps the previous answer from showing until DisplayAnswers writes the
            // next one.
            Label.text = string.Empty;
        }
    }

    private void SetLockState(bool value)
    {
        Collider collider = GetComponent<Collider>();
        if (collider != null)
        {
            // With the collider off, NGUI no longer delivers clicks; the Locked check in OnClick
            // still covers a button that has no collider.
            collider.enabled = !value;
        }
    }

    public void ChangeState(Color buttonColor, Color labelColor, bool immediate = false)
    {
        if (immediate)
        {
            if (m_sprite != null)
            {
                m_sprite.color = buttonColor;
            }
            if (Label != null)
            {
                Label.color = labelColor;
            }
        }
        else
        {
            if (m_sprite != null)
            {
                // The sprite and the label fade separately from their current colours to the
                // targets over TweenColorDuration seconds.
                TweenColor.Begin(m_sprite.gameObject, TweenColorDuration, buttonColor);
            }
            if (Label != null)
            {
                TweenColor.Begin(Label.gameObject, TweenColorDuration, labelColor);
            }
        }
    }

    public void OnClick()
    {
        // A missing parent or a locked button drops the click, and SelectAnswer applies its own
        // lock on top of this.
        if (m_parentUI != null && !Locked)
        {
            m_parentUI.SelectAnswer(this);
        }
    }
}
