/*
 * Popup listing theme buttons. Init stores the selection callback, and OpenPopup unlocks every
 * button unless the popup is already active. A click passes the button's theme to the callback,
 * locks all buttons and tints the picked one. Deactivate locks and resets every button before the
 * base popup closes, and returns early if the popup is already inactive.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using CasualUtilities;

public class ThemeSelectorUI : PopupUI
{
	//====================================================================================================
	// DATA
	//====================================================================================================
	private System.Action<QuestionTheme>    m_selectionCallback;

    public Color                            SelectedColor;

    public List<ThemeSelectButtonUI>        Buttons = new List<ThemeSelectButtonUI>();

	//====================================================================================================
	// BEHAVIOR
	//====================================================================================================

    private void Start()
    {
        // An empty list is only logged, and the popup then offers nothing to pick.
        if (Buttons.Count <= 0)
        {
            CasualUtilities.LogExtension.DevLog("No buttons.", LogExtension.Severity.ERROR);
        }
    }

    public void Init(System.Action<QuestionTheme> selectionCallback)
    {
        m_selectionCallback = selectionCallback;
    }

    public void ThemePicked(ThemeSelectButtonUI pressedButton)
    {
        // Before Init the callback is null, so clicks do nothing and the buttons stay unlocked.
        if (m_selectionCallback != null && pressedButton != null)
        {
            // The callback runs before the buttons are locked and the pick is tinted, so at that
            // moment the buttons are still unlocked.
            m_selectionCallback(pressedButton.Theme);

            foreach (ThemeSelectButtonUI button in Buttons)
            {
                if (button != null)
                {
                    button.Locked = true;
                }
            }

            pressedButton.ChangeState(SelectedColor, Color.white);
        }
    }

    public override void OpenPopup(System.Action closureCallback)
    {
        // A second open while already active is ignored, so base.OpenPopup and the unlocking run
        // only once per opening.
        if (gameObject.activeInHierarchy)
        {
            return;
        }
        
        base.OpenPopup(closureCallback);

        foreach (ThemeSelectButtonUI button in Buttons)
        {
            if (button != null)
            {
                button.Locked = false;
            }
        }
    }

    protected override void Deactivate()
    {
        if (!gameObject.activeInHierarchy)
        {
            return;
        }

        foreach (ThemeSelectButtonUI button in Buttons)
        {
            if (button != null)
            {
                button.Locked = true;
                // Reset restores the white background and the default label colour, which undoes
                // the SelectedColor tint before the popup closes.
                button.Reset();
            }
        }
        
        base.Deactivate();
    }
}
