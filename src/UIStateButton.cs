/*
 * Button subclass that scales its tween target as its state changes: the pressed state tweens to
 * PressedScale, and any other state tweens back to the scale captured in OnInit. SetState runs the
 * scale update only on a real change of state, and does so before the base state update.
 */
using UnityEngine;

public class UIStateButton : UIButton {

	public Vector3 PressedScale;
	private Vector3 m_defaultScale = Vector3.one;

	//==========================================================//
	// OVERRIDES                                                //
	//==========================================================//

	protected override void OnInit() {
		base.OnInit();

		// Taken after base init, so releasing restores the tween target's scene scale rather than
		// Vector3.one.
		m_defaultScale = tweenTarget.transform.localScale;
	}

	public override void SetState(State state, bool instant) {
		// Check for state change.
		if(mState != state) UpdateScale(state, instant);

		// Base.
		base.SetState(state, instant);
	}

	//==========================================================//

	//==========================================================//
	// UPDATE SCALE                                             //
	//==========================================================//

	public void UpdateScale(State state, bool instant) {
		if (tweenTarget == null) return;
		TweenScale tween;
		switch(state) {
			case State.Pressed:
				tween = TweenScale.Begin(tweenTarget, duration, PressedScale);
				// Pressing is forced to be instant, so the button snaps to PressedScale; other
				// states tween over duration unless the caller asked for instant.
				instant = true;
				break;
			default:
				tween = TweenScale.Begin(tweenTarget, duration, m_defaultScale);
				break;
		}

		if(instant && tween != null) {
			// In the instant case the value jumps to the end value and the tween is disabled, so
			// it does not animate.
			tween.value = tween.to;
			tween.enabled = false;
		}
	}

	//==========================================================//
}
