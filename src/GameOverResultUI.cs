/*
 * Shows one game-over result panel. Show fills the score label from the game's current score and
 * restarts every tween except the two score-scale groups. MultiplyScore then has Update count the
 * label up to the final score over ScoreAnimDuration seconds, with a scale-up tween at the start
 * and a scale-down at the end. Hide disables the OK button's collider before deactivating the
 * panel, and ActivateButton turns it back on.
 */
using TELVOVIO.Engine;
using CasualUtilities;
using UnityEngine;

public class GameOverResultUI : MonoBehaviour
{
	// where to display final score
	public UILabel ScoreValueLabel;
	
	// button to close popup
	public BoxCollider OkButton;

	// used for animating score
	private TweenScale m_scoreScaleUp;
	private TweenScale m_scoreScaleDown;

	private bool m_animateScore;
	private float m_scoreDelta;
	private float m_elpased;

	// customizable
	[Space(10)]
	public float ScoreAnimDuration = 3.0f;
	public int ScoreScaleUpGroup = 10;
	public int ScoreScaleDownGroup = 20;
	
	// -----------------------------
	// Unity Methods
	// -----------------------------
	
	private void Awake()
	{
		m_scoreScaleUp = null;
		m_scoreScaleDown = null;
		if( ScoreValueLabel != null )
		{
			TweenScale[] scales = ScoreValueLabel.GetComponents<TweenScale>();
			foreach (TweenScale scale in scales)
			{
				// When several TweenScale components share a group, the last one found wins; if
				// none matches, the field stays null and that tween is skipped later.
				m_scoreScaleUp = (scale.tweenGroup != ScoreScaleUpGroup ? m_scoreScaleUp : scale);
				m_scoreScaleDown = (scale.tweenGroup != ScoreScaleDownGroup ? m_scoreScaleDown : scale);
			}
		}

		m_animateScore = false;
		m_elpased = 0.0f;
		// A negative duration becomes zero, which makes Update finish the count on its first
		// frame.
		ScoreAnimDuration = Mathf.Max(0.0f, ScoreAnimDuration);
	}
	
	public void Update()
	{
		if( !m_animateScore || ScoreValueLabel == null ) { return; }
		
		m_elpased += Time.deltaTime;
		// The score rises linearly at m_scoreDelta points per second; frame steps can overshoot or
		// fall short, so only the snap below sets the exact target.
		m_currentScore += m_scoreDelta * Time.deltaTime;
		
		if( m_elpased >= ScoreAnimDuration )
		{
			m_currentScore = m_targetScore;
			m_animateScore = false;

			if( m_scoreScaleDown != null )
			{
				m_scoreScaleDown.RestartTween();
			}
		}

		if( ScoreValueLabel != null )
		{
			ScoreValueLabel.text = m_currentScore.ToString("F0");
		}
	}

	// -----------------------------
	// Public Methods
	// -----------------------------
	
	public void Show()
	{
		m_currentScore = GameManager.Instance.Score;
		if( ScoreValueLabel != null )
		{
			ScoreValueLabel.text = m_currentScore.ToString("F0");
		}
		
		// activate go
		gameObject.SetActive(true);
		
		// tween elements
		UITweener[] tweens = GetComponentsInChildren<UITweener>(true);
		foreach (UITweener tween in tweens)
		{
			// These groups are left for MultiplyScore and Update to play.
			if( tween.tweenGroup == ScoreScaleUpGroup ||
			    tween.tweenGroup == ScoreScaleDownGroup )
			{
				continue;
			}

			tween.RestartTween();
		}
	}
	
	public void Hide()
	{
		if( OkButton != null )
		{
			OkButton.enabled = false;
		}
		
		gameObject.SetActive(false);
	}

	// -----------------------------
	// UI Methods
	// -----------------------------
	
	public void ActivateButton()
	{
		if( OkButton != null )
		{
			OkButton.enabled = true;
		}
	}

	private float m_currentScore = -1.0f;
	private int m_targetScore = -1;
	
	public void MultiplyScore()
	{
		m_currentScore = GameManager.Instance.Score;
		m_targetScore = GameManager.Instance.FinalScore;

		// compute delta_score/seconds
		m_scoreDelta = (m_targetScore - m_currentScore) / (ScoreAnimDuration > 0.0f ? ScoreAnimDuration : 1.0f);

		// animate score text if needed
		m_animateScore = (m_scoreDelta > 1.0f);
		// Example: score 100, final 400 and duration 3 give 100 per second, counted up over three
		// seconds; a final of 102 gives about 0.67 per second, so there is no count and no scale
		// tween, and a lower final score also shows at once.
		if( m_animateScore )
		{
			m_elpased = 0.0f;

			if( m_scoreScaleUp != null )
			{
				m_scoreScaleUp.RestartTween();
			}
		}
		else if( ScoreValueLabel != null )
		{
			// Too small a rise to count up: the final score shows at once.
			ScoreValueLabel.text = m_targetScore.ToString("F0");
		}
	}
}
