/*
 * Shows the GameManager score on a label and makes the label bounce when the value changes. Update
 * compares the score with the last value shown. When Hold is false and no tweener on this object
 * is enabled, it writes the new score and restarts the label's own tweeners. It also lifts the
 * label to a fixed depth and outlines it. BounceOver puts the saved depth back and removes the
 * outline.
 */
using System.Linq;
using UnityEngine;

using TELVOVIO.Engine;
using CasualUtilities;

public class ScoreUI : MonoBehaviour
{
	//====================================================================================================
	// DATA
	//====================================================================================================

    public UILabel      ScoreLabel;
    private int         m_displayedValue;
    /// <summary>
    /// Depth BounceOver restores when Start finds no label; otherwise Start replaces it with the
    /// label's own depth.
    /// </summary>
    private int         m_defaultDepth = 111;

    public bool         Hold;

	//====================================================================================================
	// BEHAVIOR
	//====================================================================================================

    private void Start()
    {
        if (ScoreLabel == null)
        {
            LogExtension.DevLog("Score label not initialized.", LogExtension.Severity.ERROR);
        }

        m_displayedValue = GameManager.Instance.Score;
        Hold = false;

        if (ScoreLabel != null)
            m_defaultDepth = ScoreLabel.depth;
    }

    private void Update()
    {
        // Don't update if told to do so.
        if (Hold)
        {
            return;
        }

        // Only tweeners on this object gate the update, not the ones on the label that Bounce
        // restarts. While any of them is enabled, the change waits for a later frame.
        UITweener[] tweeners = GetComponents<UITweener>();
        bool tweenerPlaying = (tweeners != null && tweeners.FirstOrDefault(t => t.enabled) != null);

        // Several score changes made while a tween runs appear as a single update to the latest
        // value.
        bool shouldChange = (m_displayedValue != GameManager.Instance.Score);

        if (!tweenerPlaying)
        {
            if (shouldChange)
            {
                if (ScoreLabel != null)
                {
                    ScoreLabel.text = GameManager.Instance.Score.ToString();
                    Bounce();

                    m_displayedValue = GameManager.Instance.Score;
                }
            }
        }
    }

    private void Bounce()
    {
        UITweener[] transientTweeners = ScoreLabel.GetComponents<UITweener>();
        for (int i = 0; i < transientTweeners.Length; ++i)
        {
            CasualUtilities.NGUITweenerUtilities.RestartTween(transientTweeners[i]);
        }
        
        // A fixed depth of 121 is used while bouncing, and BounceOver restores the saved depth.
        ScoreLabel.depth = 121;
        ScoreLabel.effectStyle = UILabel.Effect.Outline;
    }

    public void BounceOver()
    {
        ScoreLabel.depth = m_defaultDepth;
        ScoreLabel.effectStyle = UILabel.Effect.None;
    }
}
