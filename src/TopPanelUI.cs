using UnityEngine;
using CasualUtilities;

/// <summary>
/// Swaps the top panel between par bar and timer. m_tweenCounter holds how many tweens of the
/// running transition have not yet reported completion.
/// </summary>
public class TopPanelUI : Singleton<TopPanelUI> {

	public ChronoUI Chrono;
	public ParProgressBarUI ParBar;
	public ScoreUI Score;
	private int m_tweenCounter;

	[Space(10)]
	public int StartAnimTweenGroup = 500;
	public int ToTimerTweenGroup = 1500;
	public int ToParTweenGroup = 2000;

	//==========================================================//
	// EXISTING FUNCTIONS                                       //
	//==========================================================//

	private void Start() {
		m_tweenCounter = 0;                 // no prepared tweens

		// disable chrono if it's active. it's just in the editor for scene setup, it's
		// initial enable state should be false.
		if (Chrono == null) return;
		Chrono.gameObject.SetActive(false);
	}

	public void EnableTimer(bool p_enableState) {
		if (p_enableState) SwitchToTimer();
		else SwitchToPar();
	}
	//==========================================================//

	//==========================================================//
	// TRANSITION CODE - HUD TO HOME                            //
	//==========================================================//

	/// <summary>
	/// Switch to timer mode.
	/// </summary>
	private void SwitchToTimer() {
		// Transition par bar to timer.
		if (ParBar != null) {
			// Start a reverse tween.
			m_tweenCounter = ParBar.Switch(ToTimerTweenGroup, false);
			// Check there are any valid tweens.
			if (m_tweenCounter <= 0) ToTimerSwitchStep();
		}
		// Without a par bar the chrono comes in at once.
		else ContinueTimerSwitch();

		// Score must be acitve for tutorial.
		if (Score != null) Score.Hold = true;
	}

	//==========================================================//

	//==========================================================//
	// TRANSITION HANDLING FOR TO-TIMER/TO-PAR SWITCH           //
	//==========================================================//

	/// <summary>
	/// Step graph of To Timer transition.
	/// v3 Notes:
	/// Unlike last time, it's possible that you may have no ParBar. That means we don't
	/// want to check for successful tweens -- cause we didn't give it any.
	/// </summary>
	public void ToTimerSwitchStep() {
		// If we are at 0, move on.
		m_tweenCounter--;
		// Each finished tween calls this once. If Switch returned 3, the third call brings the
		// counter to zero and starts the chrono half. A direct call at zero goes to -1 and is
		// clamped back to 0.
		if (m_tweenCounter <= 0) {
			m_tweenCounter = 0;
			ContinueTimerSwitch();
		}
	}

	private void ContinueTimerSwitch() {
		// Tag in Chrono tweens and activate it.
		if (Chrono != null) {
			// The counter is reset to the chrono's tween count before it is activated, so its
			// completion calls count down this new total.
			m_tweenCounter = Chrono.Switch(ToTimerTweenGroup, true);
			Chrono.gameObject.SetActive(true);
		}

		// disable par bar so that it's no longer
		// selectable.
		if(ParBar != null) {
			// Disable the ParBar and make sure it is set to deactivese
			// when its transition completes.
			ParBar.SwitchComplete(false);
			ParBar.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Informs the panel that one of the many stage transitions has been completed.
	/// </summary>
	public void ToTimerSwitchComplete() {
		// If we are at 0, move on.
		m_tweenCounter--;
		// This only settles the counter; nothing further follows the timer transition.
		if(m_tweenCounter <= 0) {
			m_tweenCounter = 0;
		}
	}

	//==========================================================//

	//==========================================================//
	// TRANSITION CODE - HOME TO HUD                            //
	//==========================================================//

	/// <summary>
	/// switch to par mode.
	/// </summary>
	private void SwitchToPar() {
		// Transition Chrono to par bar.
		if (Chrono != null) {
			// Tag in tweens.
			m_tweenCounter = Chrono.Switch(ToParTweenGroup, false);
			// Check there are any valid tweens.
			if (m_tweenCounter <= 0) ToParSwitchStep();
		}
	}

	//==========================================================//

	//==========================================================//
	// TRANSITION HANDLING FOR TO-TIMER/TO-PAR SWITCH           //
	//==========================================================//

	/// <summary>
	/// Step graph of To Par transition.
	/// </summary>
	public void ToParSwitchStep() {
		// If we are at 0, move on.
		m_tweenCounter--;
		// Same counting as the timer step; at zero the par bar takes over.
		if (m_tweenCounter <= 0) {
			m_tweenCounter = 0;
			ContinueParSwitch();
		}
	}

	/// <summary>
	/// Continue par transition
	/// </summary>
	private void ContinueParSwitch() {
		// Tag in ParBar switch transition.
		if (ParBar != null) {
			// Start tween.
			m_tweenCounter = ParBar.Switch(ToParTweenGroup, true);
			// Activate ParBar so it's transition can run.
			ParBar.gameObject.SetActive(true);
		}
		// Without a par bar the switch completes at once, releasing the score.
		else ToParSwitchComplete();

		// Disable Chrono transition so it is not available for interaction.
		if (Chrono != null) Chrono.gameObject.SetActive(false);               
	}

	/// <summary>
	/// Informs the panel that one of the many stage transitions has been completed.
	/// </summary>
	public void ToParSwitchComplete() {
		// If we are at 0, move on.
		m_tweenCounter--;
		// Runs when the last par tween finishes. It marks the bar done and releases the score hold
		// that was set when switching to the timer.
		if (m_tweenCounter <= 0) {
			// Inform ParBar that the switch is complete.
			if (ParBar != null) ParBar.SwitchComplete(true);

			// Score component must be active all the time for tutorial.
			if (Score != null) Score.Hold = false;

			m_tweenCounter = 0;
		}
	}

	//==========================================================//
	// ANIMATION CODE                                           //
	//==========================================================//                                       

	/// <summary>
	/// Prepares the start animation effect.
	/// </summary>
	public void PrepareStartAnim() {
		// Find all tweeners.
		UITweener[] tweeners = GetComponentsInChildren<UITweener>(true);
		// Inactive children are included, so tweens under hidden objects are reset too.
		foreach (UITweener tween in tweeners) {
			if(tween.tweenGroup == StartAnimTweenGroup) {
				// Reset transition.
				NGUITweenerUtilities.RestartTween(tween);
				// Disable the tweener so it doesn't run before being told to.
				tween.enabled = false;
			}
		}
	}

	/// <summary>
	/// Triggers the start animation transition.
	/// </summary>
	public int TriggerStartAnim() {
		// Returns how many tweens were enabled, so the caller can wait for that many completions.
		// Zero means nothing runs.
		int count = 0;
		// Find all tweeners.
		UITweener[] tweeners = GetComponentsInChildren<UITweener>(true);
		foreach (UITweener tween in tweeners) {
			if (tween.tweenGroup == StartAnimTweenGroup) {
				count++;
				// Enable the tweener so it runs.
				tween.enabled = true;
			}
		}

		return count;
	}

	//==========================================================//
}
