// NGUI replacement: UIButton, written from the game's calls. The host delivers a tap as the
// messages OnPress(true), OnPress(false), OnClick.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	public enum State { Normal, Hover, Pressed, Disabled }

	/// <summary>The object whose look follows the button's state (this object when left empty).</summary>
	public GameObject tweenTarget;
	public float duration = 0.2f;
	public List<EventDelegate> onClick = new List<EventDelegate>();

	protected State mState = State.Normal;
	Color mDefaultColor = Color.white;
	bool mInitDone;

	/// <summary>The colour of the target's widget in the Normal state; setting it applies it.</summary>
	public Color defaultColor
	{
		get { Init(); return mDefaultColor; }
		set
		{
			Init();
			mDefaultColor = value;
			UIWidget w = tweenTarget != null ? tweenTarget.GetComponent<UIWidget>() : null;
			if (w != null && mState == State.Normal) w.color = value;
		}
	}

	/// <summary>Runs once, before the first state change (at Start at the latest).</summary>
	protected virtual void OnInit()
	{
		mInitDone = true;
		if (tweenTarget == null) tweenTarget = gameObject;
		UIWidget w = tweenTarget.GetComponent<UIWidget>();
		if (w != null) mDefaultColor = w.color;
	}

	void Init() { if (!mInitDone) OnInit(); }

	protected void Start() { Init(); }

	public virtual void SetState(State state, bool instant)
	{
		Init();
		mState = state;
	}

	protected void OnPress(bool isPressed)
	{
		if (!enabled) return;
		Init();
		SetState(isPressed ? State.Pressed : State.Normal, false);
	}

	protected void OnClick()
	{
		if (enabled) EventDelegate.Execute(onClick);
	}
}
