/*
 * Resolves the current question through its UI if one exists, plays the booster sound, and ends at
 * once, marking the booster used.
 */
using TELVOVIO.Engine;
using CasualUtilities;
using UnityEngine;

public class CheatBooster : ContextualBooster
{
    protected override void ActivateBooster()
    {
        if (QuestionManager.Instance.UI != null)
        {
            QuestionManager.Instance.UI.Resolve();
        }
		
		SoundManager.Instance.Play("boosters", false);
		
        End();
    }

    protected override void InitializeBooster() { }
    protected override void UpdateBooster() { }
    protected override void DisposeBooster() { }
}
