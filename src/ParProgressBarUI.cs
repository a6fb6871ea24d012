using UnityEngine;
using TELVOVIO.Engine;
using CasualUtilities;

/// <summary>
/// Move bar from 0 to ExpelledPar. Green covers moves up to InTimePar and red covers moves from
/// LatePar on. The shown value eases toward GameManager.Moves.
/// </summary>
public class ParProgressBarUI : MonoBehaviour
{
	private int m_maxValue;

	private int m_firstFlag;

	private int m_secondFlag;

	private float m_currentValue;
	
	private float m_realValue;

	// progress bar instance
	public UIProgressBar m_progressBar;

	// components of the par progress bar
	[Space(5)]
	public UIWidget m_greenPart;
	public UIWidget m_yellowPart;
	public UIWidget m_redPart;

	// texts of the par progress bar
	[Space(5)]
	public UILabel m_step1;
	public UILabel m_step2;

	// the thumb on top of the progress bar representing current value
	public ParThumbUI m_parThumb;
	
	[Space(10)]
	// when giving moves earned with boosters, result might jump between two values
	// we limit the increment speed to keep it smooth and readable
	public float thumbStepTime = 0.3f;
	public float thumbAnimDelay = 0.5f;

	// don't update if true
	private bool m_holdAnim = false;

	// -----------------------------
	// Unity Methods
	// -----------------------------

	// Use this for initialization
	void Awake()
	{
		// initial value
		m_holdAnim = false;
	}

	// Update is called once per frame
	void Update()
	{
		// Only increases animate. A lower target never pulls the bar back; only Init resets it.
		bool increment = m_realValue > m_currentValue;

		if( increment && !m_holdAnim )
		{
			// Advances one move per thumbStepTime seconds; 0.3 gives about 3.3 moves per second.
			m_currentValue = Mathf.MoveTowards( m_currentValue, m_realValue, Time.deltaTime/thumbStepTime );
			
			if( m_progressBar != null )
			{
				// The value is the fraction of ExpelledPar, e.g. 12 moves of 40 gives 0.3.
				m_progressBar.value = m_currentValue / m_maxValue;
			}
		}
	}

	// -----------------------------
	// Public Methods
	// -----------------------------

	public void Init()
	{
		m_currentValue = 0.0f;
		m_realValue = 0.0f;
		m_holdAnim = false;

		UpdateVisuals();
	}

	public void UpdateVisuals( bool animated = false)
	{
		// Update divides by this cached value, so Init or UpdateVisuals must run first.
		m_maxValue = GameManager.Instance.ExpelledPar;
		m_firstFlag = GameManager.Instance.InTimePar;
		m_secondFlag = GameManager.Instance.LatePar;


		if( m_progressBar != null )
		{
			// Green Part
			UIWidget widget = m_progressBar.GetComponent<UIWidget>();
			
			if( widget != null && 
			   m_greenPart!= null && 
			   m_yellowPart!= null && 
			   m_redPart!= null 
			   )
			{
				int progressBarWidth = widget.width;
				
				// Example: width 400 and ExpelledPar 40 give 10 px per move. InTimePar 15 makes
				// green 150 px, and LatePar 30 makes red 100 px.
				float ratio = (float)progressBarWidth / m_maxValue;
				
				float greenSize = ratio * m_firstFlag;
				
				// Red Part
				float redSize = ratio * (m_maxValue - m_secondFlag);
				
				m_greenPart.width = Mathf.RoundToInt( greenSize );
				m_redPart.width = Mathf.RoundToInt( redSize );
			}
			
			// texts
			if( m_step1 != null && m_step2 != null )
			{
				m_step1.text = m_firstFlag.ToString();

				if (!GameManager.Instance.cantBeLate)
				{
					m_step2.text = m_secondFlag.ToString(); 
					m_step2.gameObject.SetActive(true);
				}
				else
				{
					// When the player cannot be late, the second threshold label is hidden.
					m_step2.gameObject.SetActive(false);
				}
			}

			m_progressBar.value = m_currentValue / m_maxValue;
		}
	}
	
	public void UpdateValue()
	{
		if( GameManager.Instance.CurrentMap != null &&
		    GameManager.Instance.CurrentMap.Valid )
		{
			if (GameManager.Instance.cantBeLate)
			{
				m_step2.gameObject.SetActive(false);
			}
			// Only reacts when Moves has changed since the last call.
			if (m_realValue != GameManager.Instance.Moves)
			{
				m_realValue = GameManager.Instance.Moves;

				// check for special case:
				//trigger anim in case where result goes from lower than second flag to higher/euqal than it
				if (GameManager.Instance.cantBeLate)
				{
					if (m_realValue >= m_secondFlag )
					{
						// When the player cannot be late, reaching the second threshold freezes
						// the bar and refreshes the thumb label. Only RemoveHoldAnim or Init
						// clears this hold.
						m_holdAnim = true;
						m_parThumb.UpdateValue();
					}
				}
			}
		}
	}

	/// <summary>
	/// Restarts the tweens of one group (inactive children included) and holds the bar still while
	/// the panel moves. Returns the number of tweens restarted.
	/// </summary>
	public int Switch( int p_directionGroup, bool showing )
	{
		// play tweens belonging to the right direction group
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		int tweenCount = 0;
		
		foreach (UITweener tween in tweens)
		{
			if( tween.tweenGroup == p_directionGroup )
			{
				++tweenCount;
				tween.RestartTween();
			}
		}
		
		// prevent progresss-bar to update during its panel moves
		m_holdAnim = true;
		
		return tweenCount;
	}

	public void SwitchComplete(bool showing)
	{
		// reset variables when we close this panel : indeed, we can only go forward, par system
		// is created for a first time player, there is no way to go right before the first move

		if( showing )
		{
			// Invoked by method name, so renaming RemoveHoldAnim stops this silently. After
			// hiding, the hold stays until the next show or Init.
			Invoke( "RemoveHoldAnim", thumbAnimDelay );
		}
	}

	private void RemoveHoldAnim()
	{
		m_holdAnim = false;
	}
}
