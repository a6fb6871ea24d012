using System;
using TELVOVIO.Engine;
using UnityEngine;
using CasualUtilities;

/// <summary>
/// Result popup that picks one of four panels and a matching sound.
/// </summary>
public class GameOverPopupUI : PopupUI
{
	[Space(5)]
	public GameOverResultUI m_inTime;
	public GameOverResultUI m_justInTime;
	public GameOverResultUI m_late;
	public GameOverResultUI m_expelled;

	private GameOverResultUI m_current;
	
	private void Awake()
	{
		m_current = null;
	}
	
	// -----------------------------
	// Public Methods
	// -----------------------------
	
	public void Show( GameOverResult result, System.Action closureCallback = null )
	{
		GameOverResultUI panel = null;
		switch( result )
		{
		case GameOverResult.IN_TIME:
			panel = m_inTime;
			SoundManager.Instance.Play("success_big");
			break;
		case GameOverResult.JUST_IN_TIME:
			panel = m_justInTime;
			SoundManager.Instance.Play("success_big");
			break;
		case GameOverResult.LATE:
			panel = m_late;
			SoundManager.Instance.Play("success_small");
			break;
		case GameOverResult.EXPELLED:
			panel = m_expelled;
			SoundManager.Instance.Play("closed_door");
			break;
		}
		
		// OpenPopup returns early when the popup is already active, but the chosen panel is still
		// shown and becomes current, in place of the one shown before.
		OpenPopup( closureCallback );
		if( m_current != null && m_current != panel )
		{
			m_current.Hide();
		}
		panel.Show();
		m_current = panel;
	}
	
	// -----------------------------
	// Inherited Methods
	// -----------------------------
	
	public override void ClosePopup( float delay = 0.0f )
	{
		base.ClosePopup(delay);
	}

	protected override void Deactivate()
	{
		// Hides the shown panel before base deactivation, so it is already hidden when the closure
		// callback runs.
		if( m_current != null )
		{
			m_current.Hide();
		}

		base.Deactivate();
	}
}
