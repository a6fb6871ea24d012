/*
 * Drives one theme button under a ThemeSelectorUI. It holds the theme it stands for, finds its
 * parent on Start and on every enable, and reports clicks to ThemePicked unless locked. Locking
 * switches the attached collider, but only when the value actually changes. Unlike the answer
 * button, it captures the label colour on every enable, so Reset restores the colour from the most
 * recent enable; it never touches alpha or text.
 */
using UnityEngine;
using CasualUtilities;

public class ThemeSelectButtonUI : MonoBehaviour
{
	//====================================================================================================
	// DATA
	//====================================================================================================

    private ThemeSelectorUI     m_parentUI;

    /// <summary>
    /// Value handed to the selector's callback when this button is picked.
    /// </summary>
    public QuestionTheme        Theme;

    [Space(5)]

    public UISprite             Background;
    public UILabel              Label;

    private bool                m_locked;

    private Color               m_defaultLabelColor;

    // Button states
    public bool Locked
    {
        get
        {
            return m_locked;
        }
        set
        {
            if(value != m_locked)
            {
                m_locked = value;
                SetLockState(value);
            }
        }
    }

    [Space(5)]

    public float            TweenColorDuration = 0.2f;
	
	//====================================================================================================
	// BEHAVIOR
	//====================================================================================================
	
    protected void Start()
    {
        if (Background == null)
        {
            LogExtension.DevLog("No valid sprite to be assigned as button.", LogExtension.Severity.ERROR);
        }
        if (Label == null)
        {
            LogExtension.DevLog("No label object for button.", LogExtension.Severity.ERROR);
        }
        else
        {
            m_defaultLabelColor = Label.color;
        }

        m_parentUI = GetComponentInParent<ThemeSelectorUI>();
        if (m_parentUI == null)
        {
            LogExtension.DevLog("No parent UI set.", LogExtension.Severity.ERROR);
        }
    }

    protected void OnEnable()
    {
        if (Background == null)
        {
            LogExtension.DevLog("No valid sprite to be assigned as button.", LogExtension.Severity.ERROR);
        }
        if (Label == null)
        {
            LogExtension.DevLog("No label object for button.", LogExtension.Severity.ERROR);
        }
        else
        {
            // Taken on every enable, so a colour that ChangeState left before the object was
            // disabled becomes the new default.
            m_defaultLabelColor = Label.color;
        }

        m_parentUI = GetComponentInParent<ThemeSelectorUI>();
        if (m_parentUI == null)
        {
            LogExtension.DevLog("No parent UI set.", LogExtension.Severity.ERROR);
        }
    }

    public void Reset()
    {
        if (Background != null)
        {
            Background.color        = Color.white;
        }
        if (Label != null)
        {
            Label.color     = m_defaultLabelColor;
        }
    }

    private void SetLockState(bool value)
    {
	    // With the collider off, no click reaches OnClick; OnClick also checks Locked for a button
	    // that has no collider.
	    Collider collider = GetComponent<Collider>();
        if (collider != null)
        {
            collider.enabled = !value;
        }
    }

    public void ChangeState(Color buttonColor, Color labelColor, bool immediate = false)
    {
        if (immediate)
        {
            if (Background != null)
            {
                Background.color    = buttonColor;
            }
            if (Label != null)
            {
                Label.color         = labelColor;
            }
        }
        else
        {
            if (Background != null)
            {
                // Non-immediate changes fade over TweenColorDuration seconds from the current
                // colours.
                TweenColor.Begin(Background.gameObject, TweenColorDuration, buttonColor);
            }
            if (Label != null)
            {
                TweenColor.Begin(Label.gameObject, TweenColorDuration, labelColor);
            }
        }
    }

    public void OnClick()
    {
        if (m_parentUI != null && !Locked)
        {
            // The selector decides what happens next, including locking this button.
            m_parentUI.ThemePicked(this);
        }
    }
}
