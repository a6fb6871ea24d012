using UnityEngine;
using TELVOVIO.Engine;
using CasualUtilities;

/// <summary>
/// Pause toggle, also bound to the Android back key. It shows a dimming overlay rather than
/// stopping the game.
/// </summary>
public class PauseButton : MonoBehaviour
{
	private float m_timeLastClick;

	public bool Locked { get; set; }

	// to fake pause : set an overlay object to visible, to create an impression on pausing
	public UITexture	Overlay;

	[Space(5)]
	// visual components changing state of button

	public GameObject	On;
	public GameObject   Off;

	protected void Awake()
	{
		Locked = false;
	}
	
	// ----------------------------------
	// Unity Methods
	// ----------------------------------
	
	public void Start()
	{
		// Registered for the back key here and removed in OnDestroy; these two calls must stay
		// paired.
		AndroidKeysManager.PushMethod( ToggleGamePause );
	}
	
	public void OnDestroy()
	{
		AndroidKeysManager.RemoveMethod(ToggleGamePause);
	}

	/// <summary>
	/// On and Off are always opposite. Locked shows the paused look even while the game runs.
	/// </summary>
	public void Update()
	{
		// On state appearance
		On.SetActive( GameManager.Instance.GamePaused || Locked );

		// Off state appearance
		Off.SetActive( !GameManager.Instance.GamePaused && !Locked );
	}

	// manage state of the button : either in running state ("Off" state, preventing easier mistake) or in paused state ("On" state, showing intent to unpause)
	public void ToggleGamePause()
	{
		// While locked, both clicks and the back key are ignored.
		if( Locked )
		{
			return;
		}
		
		// hard-coded anti-spam : don't let the user click twice in 0.7 second
		if( Time.time - m_timeLastClick >= 0.7f )
		{
			// change game state "on" : pause / "off" : play state
			GameManager.Instance.GamePaused = !GameManager.Instance.GamePaused;
			
			// config the simulated-pause overlay object
			if( Overlay != null )
			{
				Overlay.depth = 200;
				Overlay.enabled = GameManager.Instance.GamePaused;
			}

			// Stamped only on an accepted toggle. Because it starts at 0, clicks in the first 0.7
			// s after startup are ignored.
			m_timeLastClick = Time.time;

			if( GameManager.Instance.GamePaused )
			{
				// Opens the pause popup only when pausing, and hands it this method so the popup
				// can unpause.
				PopupPause.Toggle( ToggleGamePause );
			}
		}
	}

	/// <summary>
	/// Pauses without the popup. The timestamp makes a toggle within the next 0.7 s ignored.
	/// </summary>
	public void ToggleAchatBoosters()
	{
		if( Locked )
		{
			return;
		}

		// config the simulated-pause overlay object
		GameManager.Instance.GamePaused = true;
		if( Overlay != null )
		{
			Overlay.depth = 200;
			Overlay.enabled = true;
		}
		
		m_timeLastClick = Time.time;
	}

	public void Resume()
	{
		// change game state "on" : pause / "off" : play state
		GameManager.Instance.GamePaused = false;
		
		// config the simulated-pause overlay object
		if( Overlay != null )
		{
			Overlay.depth = 200;
			Overlay.enabled = false;
		}
		
		// Skips both the Locked check and the 0.7 s check, but still restarts that window.
		m_timeLastClick = Time.time;
	}

	// ----------------------------------
	// Public Methods
	// ----------------------------------

	public void PrepareStartAnim()
	{
		// Only tweens on this object, not on its children.
		UITweener[] tweens = GetComponents<UITweener>();
		
		foreach (UITweener tween in tweens)
		{
			// flag to reset anim state on next frame
			tween.RestartTween();
			
			// disable to run later
			tween.enabled = false;
		}
	}
	
	/// <summary>
	/// Re-enables every tween prepared above and returns how many there are.
	/// </summary>
	public int TriggerStartAnim()
	{
		int tweenCount = 0;
		
		// enable and execute every tween component
		UITweener[] tweens = GetComponents<UITweener>();
		
		foreach (UITweener tween in tweens)
		{
			++tweenCount;
			tween.enabled = true;
		}
		
		return tweenCount;
	}
}
