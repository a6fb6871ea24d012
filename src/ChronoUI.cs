using TELVOVIO.Engine;
using UnityEngine;
using CasualUtilities;

/// <summary>
/// Shows the countdown. In the last WarningRemainingTime seconds the label turns to warningColor
/// and the icon shakes. The fade tweens replay each time the timer starts running.
/// </summary>
public class ChronoUI : MonoBehaviour
{

    public UILabel  m_chronoDefaultLabel;
    public UILabel  m_chronoLabel;

	[Space(5)] 
	public Color defaultColor = Color.black;
	public Color warningColor = Color.red;

	[Space(10)]
	public UISprite m_chronoIcon;

	public float m_chronoShakeSpeed = 10.0f;
	public float m_chronoShakeDuration = 0.75f;
	public float m_chronoShakePauseDuration = 1.0f;

	[Space(10)]

	public static int WarningRemainingTime = 5;

	private bool wasRunning;

	// Use this for initialization
	void Start ()
	{
		wasRunning = false;
	}
	
	void FixedUpdate ()
	{
		if( Timer.Running )
		{
			// update Label text
			if( m_chronoLabel != null )
			{
				m_chronoLabel.text = Timer.RemainingTimeAsInt.ToString();

				// change chrono color if needed
				float alpha = m_chronoLabel.color.a;
				// The test uses the integer remaining time, so with the default of 5 the warning
				// begins when the label shows 5.
				if( Timer.RemainingTimeAsInt <= WarningRemainingTime )
				{
					// Keeps the label's current alpha so the colour change does not override its
					// fade tween.
					Color warningColorWithAlpha = warningColor;
					warningColorWithAlpha.a = alpha;
					
					// change text color to warning color
					if( warningColorWithAlpha != m_chronoLabel.color )
					{
						// Only starts when the colour differs; TweenToColor keeps a tween already
						// running to it.
						TweenToColor( warningColorWithAlpha, 0.15f );
					}
				}
				else
				{
					// set text to default color
					Color defaultColorWithAlpha = defaultColor;
					defaultColorWithAlpha.a = alpha;
					m_chronoLabel.color = defaultColorWithAlpha;
				}
			}
			
			// Shake icon if needed
			if( m_chronoIcon != null && Timer.RemainingTimeAsInt <= WarningRemainingTime )
			{
				// cancel icon rotation
				m_chronoIcon.transform.rotation = Quaternion.identity;

				// compute shake time
				float shakeTime = WarningRemainingTime - Timer.RemainingTime;
				// Folds elapsed warning time into one shake-plus-pause cycle. With 0.75 + 1.0 =
				// 1.75, a remaining time of 2.2 gives 2.8, then 1.05. That is past 0.75, so the
				// icon rests.
				while( shakeTime >= (m_chronoShakeDuration + m_chronoShakePauseDuration) )
				{
					shakeTime -= (m_chronoShakeDuration + m_chronoShakePauseDuration);
				}

				// shake icon if needed
				if( shakeTime < m_chronoShakeDuration )
				{
					float ratio = shakeTime / m_chronoShakeDuration;

					Vector3 eulerRotations = Vector3.zero;
					// The angle is sin(speed * 2π * ratio) * 30 degrees. With speed 10 the icon
					// makes ten full swings of ±30° within one shake.
					eulerRotations.z = Mathf.Sin( m_chronoShakeSpeed * (ratio * 6.28318530718f) ) * 30.0f;

					m_chronoIcon.transform.Rotate( eulerRotations );
				}
			}

			// on start
			if( !wasRunning )
			{
				// Reached only on the first fixed step after Timer starts running.
				if( m_chronoDefaultLabel != null )
				{
					TweenAlpha tween = m_chronoDefaultLabel.GetComponent<TweenAlpha>();
					if( tween != null )
					{
						tween.RestartTween();
					}
				}
				if( m_chronoLabel != null )
				{
					TweenAlpha tween = m_chronoLabel.GetComponent<TweenAlpha>();
					if( tween != null )
					{
						tween.RestartTween();
					}
				}
			}
		}

		// Recorded after the body so the start transition is handled once.
		wasRunning = Timer.Running;
	}

	public void TweenToColor( Color p_color, float p_tweenDuration, float p_delay = 0.0f )
	{
		if( m_chronoLabel != null )
		{
			TweenColor tColor = m_chronoLabel.gameObject.GetComponent<TweenColor>();
			if( tColor == null )
			{
				tColor = m_chronoLabel.gameObject.AddComponent<TweenColor>();
			}
			// A tween already running to this colour is left to finish.
			else if( tColor.enabled && tColor.to == p_color )
			{
				return;
			}

			tColor.SetStartToCurrentValue();
			tColor.to = p_color;
			tColor.duration = p_tweenDuration;
			tColor.delay = p_delay;
			tColor.method = UITweener.Method.EaseInOut;
			tColor.RestartTween();
		}
	}

	/// <summary>
	/// Adds a new TweenRotation on each call. The one-shot onFinished delegate destroys it when it
	/// ends.
	/// </summary>
	private void RotateChronoIconBack()
	{
		if( m_chronoIcon != null )
		{
			TweenRotation tRot = m_chronoIcon.gameObject.AddComponent<TweenRotation>();
			tRot.SetStartToCurrentValue();
			tRot.to = Vector3.zero;
			tRot.duration = 0.2f;
			tRot.method = UITweener.Method.EaseOut;
			
			EventDelegate.Add( tRot.onFinished, () => { GameObject.Destroy( tRot ); }, true );
		}
	}

	/// <summary>
	/// When showing, the countdown label is hidden (alpha 0) and the default label is shown.
	/// Returns how many tweens in the group were restarted, including those on inactive children.
	/// </summary>
	public int Switch( int p_directionGroup, bool showing )
	{
		if( showing )
		{
			// reset color to default color
			if( m_chronoLabel != null )
			{
				m_chronoLabel.color = defaultColor;
				m_chronoLabel.alpha = 0.0f;
			}
			
			// set default label to visible
			if( m_chronoDefaultLabel != null )
			{
				m_chronoDefaultLabel.alpha = 1.0f;
			}
		}
		else
		{
			RotateChronoIconBack();
		}
		
		// play tweens belonging to the right direction group
		UITweener[] tweens = GetComponentsInChildren<UITweener>( true );
		int tweenCount = 0;
		
		foreach (UITweener tween in tweens)
		{
			if( tween.tweenGroup == p_directionGroup )
			{
				++tweenCount;
				tween.RestartTween();
			}
		}

		return tweenCount;
	}
}
