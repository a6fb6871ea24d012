// NGUI replacement: UITweener and its tweens (alpha, colour, position, scale, rotation), written
// from the game's calls.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// An enabled tween waits out its delay, then moves its factor from 0 to 1 (or back) over its
/// duration in Update. A Once tween that reaches its end disables itself and runs onFinished.
/// </summary>
public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseIn, EaseOut, EaseInOut }
	public enum Style { Once, Loop, PingPong }

	public Method method = Method.Linear;
	public Style style = Style.Once;
	public AnimationCurve animationCurve = new AnimationCurve(new Keyframe(0f, 0f, 1f, 1f), new Keyframe(1f, 1f, 1f, 1f));
	public bool ignoreTimeScale = true;
	public float delay;
	public float duration = 1f;
	public int tweenGroup;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	bool mStarted;      // false until the delay has been taken, after a reset
	float mWait;        // delay left
	float mFactor;      // 0 at "from", 1 at "to"
	float mDir = 1f;    // +1 forward, -1 reverse

	public float tweenFactor { get { return mFactor; } set { mFactor = Mathf.Clamp01(value); } }

	protected void Update()
	{
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!mStarted) { mStarted = true; mWait = delay; }
		if (mWait > 0f)
		{
			mWait -= dt;
			if (mWait > 0f) return;
			dt = -mWait;
			mWait = 0f;
		}

		mFactor += duration > 0f ? mDir * dt / duration : mDir;
		if (style == Style.Loop) mFactor -= Mathf.Floor(mFactor);
		else if (style == Style.PingPong && (mFactor > 1f || mFactor < 0f))
		{
			mFactor = mFactor > 1f ? 2f - mFactor : -mFactor;
			mDir = -mDir;
		}

		// A small margin absorbs the rounding of summed frame times.
		if (style == Style.Once && (mDir > 0f ? mFactor >= 1f - 1e-5f : mFactor <= 1e-5f))
		{
			mFactor = mDir > 0f ? 1f : 0f;
			Sample(mFactor, true);
			enabled = false;
			EventDelegate.Execute(onFinished);
		}
		else Sample(mFactor, false);
	}

	/// <summary>Applies the value at this factor, through the easing method and the curve.</summary>
	public void Sample(float factor, bool isFinished)
	{
		float f = Mathf.Clamp01(factor);
		switch (method)
		{
			case Method.EaseIn: f = 1f - Mathf.Cos(f * Mathf.PI * 0.5f); break;
			case Method.EaseOut: f = Mathf.Sin(f * Mathf.PI * 0.5f); break;
			case Method.EaseInOut: f = 0.5f - 0.5f * Mathf.Cos(f * Mathf.PI); break;
		}
		if (animationCurve != null) f = animationCurve.Evaluate(f);
		OnUpdate(f, isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	/// <summary>Plays from the current factor towards the end (forward) or the start.</summary>
	public void Play(bool forward)
	{
		mDir = forward ? 1f : -1f;
		enabled = true;
	}
	public void PlayForward() { Play(true); }
	public void PlayReverse() { Play(false); }

	/// <summary>Back to the start of the current direction; the delay applies again.</summary>
	public void ResetToBeginning()
	{
		mStarted = false;
		mFactor = mDir > 0f ? 0f : 1f;
		Sample(mFactor, false);
	}

	public void AddOnFinished(EventDelegate.Callback callback) { EventDelegate.Add(onFinished, callback); }
	public void AddOnFinished(EventDelegate del) { EventDelegate.Add(onFinished, del); }

	public abstract void SetStartToCurrentValue();
	public abstract void SetEndToCurrentValue();

	/// <summary>Reuses the object's tween of type T in group 0 (or adds one) and plays it forward
	/// from the start.</summary>
	protected static T Begin<T>(GameObject go, float duration) where T : UITweener
	{
		T tween = null;
		foreach (T t in go.GetComponents<T>()) if (t.tweenGroup == 0) { tween = t; break; }
		if (tween == null) tween = go.AddComponent<T>();
		tween.duration = duration;
		tween.style = Style.Once;
		tween.mStarted = false;
		tween.mFactor = 0f;
		tween.mDir = 1f;
		tween.enabled = true;
		return tween;
	}

	protected static T Finish<T>(T tween) where T : UITweener
	{
		if (tween.duration <= 0f) { tween.Sample(1f, true); tween.enabled = false; }
		return tween;
	}
}

/// <summary>Fades the alpha of the UIWidget on the same object.</summary>
public class TweenAlpha : UITweener
{
	public float from = 1f;
	public float to = 1f;

	public float value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.alpha : 1f; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.alpha = value; }
	}

	protected override void OnUpdate(float f, bool isFinished) { value = from + (to - from) * f; }
	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }
}

/// <summary>Changes the colour of the UIWidget on the same object.</summary>
public class TweenColor : UITweener
{
	public Color from = Color.white;
	public Color to = Color.white;

	public Color value
	{
		get { UIWidget w = GetComponent<UIWidget>(); return w != null ? w.color : Color.white; }
		set { UIWidget w = GetComponent<UIWidget>(); if (w != null) w.color = value; }
	}

	protected override void OnUpdate(float f, bool isFinished) { value = from + (to - from) * f; }
	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }

	public static TweenColor Begin(GameObject go, float duration, Color color)
	{
		TweenColor t = Begin<TweenColor>(go, duration);
		t.from = t.value;
		t.to = color;
		return Finish(t);
	}
}

/// <summary>Moves the local position.</summary>
public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Vector3 value { get { return transform.localPosition; } set { transform.localPosition = value; } }

	protected override void OnUpdate(float f, bool isFinished) { value = from + (to - from) * f; }
	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }
}

/// <summary>Changes the local scale.</summary>
public class TweenScale : UITweener
{
	public Vector3 from = Vector3.one;
	public Vector3 to = Vector3.one;

	public Vector3 value { get { return transform.localScale; } set { transform.localScale = value; } }

	protected override void OnUpdate(float f, bool isFinished) { value = from + (to - from) * f; }
	public override void SetStartToCurrentValue() { from = value; }
	public override void SetEndToCurrentValue() { to = value; }

	public static TweenScale Begin(GameObject go, float duration, Vector3 scale)
	{
		TweenScale t = Begin<TweenScale>(go, duration);
		t.from = t.value;
		t.to = scale;
		return Finish(t);
	}
}

/// <summary>Turns the local rotation between two sets of Euler angles.</summary>
public class TweenRotation : UITweener
{
	public Vector3 from;
	public Vector3 to;

	public Quaternion value { get { return transform.localRotation; } set { transform.localRotation = value; } }

	protected override void OnUpdate(float f, bool isFinished) { value = Quaternion.Euler(from + (to - from) * f); }
	// Angles in (-180, 180], so a turn back to zero takes the short way.
	public override void SetStartToCurrentValue() { from = Wrap(value.eulerAngles); }
	public override void SetEndToCurrentValue() { to = Wrap(value.eulerAngles); }
	static Vector3 Wrap(Vector3 e) { return new Vector3(Wrap(e.x), Wrap(e.y), Wrap(e.z)); }
	static float Wrap(float a) { a %= 360f; return a > 180f ? a - 360f : a <= -180f ? a + 360f : a; }
}
