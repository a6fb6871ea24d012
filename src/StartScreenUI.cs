/*
 * Start screen popup. ShowButton sets the play button's default colour to white, restarts its
 * alpha tween if it has one, and stores the callback in PopupUI's m_closureCallback without
 * opening the popup itself.
 */
using System;
using UnityEngine;
using CasualUtilities;

public class StartScreenUI : PopupUI
{
    //====================================================================================================
    // DATA
    //====================================================================================================
    public UIButton PlayButton;

    //====================================================================================================
    // BEHAVIOR
    //====================================================================================================
    public void ShowButton(Action closureCallback)
    {
        if (PlayButton != null)
        {
            PlayButton.defaultColor = Color.white;

            TweenAlpha tween = PlayButton.GetComponent<TweenAlpha>();
            if (tween != null)
            {
                NGUITweenerUtilities.RestartTween(tween);
            }
        }
        m_closureCallback = closureCallback;
    }
}
