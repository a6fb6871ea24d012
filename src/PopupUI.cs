using System;
using TELVOVIO.Engine;
using CasualUtilities;
using UnityEngine;

/// <summary>
/// Base popup. It opens and closes through tween groups and locks the map and booster buttons while
/// open. It deactivates once every closing tween has reported back.
/// </summary>
public class PopupUI : MonoBehaviour
{
	private int m_tweenCounter;

	[Space(5)]
	public UITexture Overlay;

	protected System.Action m_closureCallback;

	// customizable
	[Space(5)]
	public int OpeningTweensGroup = 10;
	public int ClosingTweensGroup  = 20;
	
	// -----------------------------
	// Public Methods
	// -----------------------------

	public virtual void OpenPopup( System.Action closureCallback = null )
	{
		// Opening an already active popup is ignored, and the earlier callback is kept.
		if( gameObject.activeInHierarchy )
		{
			return;
		}

		m_tweenCounter = 0;
		m_closureCallback = closureCallback;
		gameObject.SetActive(true);

		// lock game and inbox
		MapTile.MasterLock.RequireLock( this, false );
		
		// lock all boosters button
		GameManager.Instance.BoostersManager.LockAllInContext();
		
		// tween elements
		UITweener[] tweens = GetComponentsInChildren<UITweener>(false);
		// Only active children are included; inactive objects are skipped.
		foreach (UITweener tween in tweens)
		{
			if( tween.tweenGroup == OpeningTweensGroup )
			{
				tween.RestartTween();
			}
		}
		
		// tween optional overlay
		if( Overlay != null )
		{
			// set in front of other panels except this one
			

			UIWidget thisWidget = GetComponent<UIWidget>();
			if( thisWidget != null )
			{
				// One below the popup's own depth, so the overlay covers other panels but not this
				// one.
				Overlay.depth = thisWidget.depth - 1;
			}

			Overlay.enabled = true;
			
			UITweener[] overlayTweens = Overlay.GetComponents<UITweener>();
			foreach (UITweener tween in overlayTweens)
			{
				if( tween.tweenGroup == OpeningTweensGroup )
				{
					tween.RestartTween();
				}
			}
		}
	}

	public virtual void ClosePopup( float delay = 0.0f )
	{
		if( !gameObject.activeInHierarchy )
		{
			return;
		}

		// tween elements
		UITweener[] tweens = GetComponentsInChildren<UITweener>(false);
		// Counts the closing tweens. OnClosureComplete must be called once for each of them before
		// deactivation.
		m_tweenCounter = 0;
		foreach (UITweener tween in tweens)
		{
			if( tween.tweenGroup == ClosingTweensGroup )
			{
				++m_tweenCounter;

				if( delay > 0.0f )
				{
					// The extra delay is removed by a one-shot handler when the tween finishes, so
					// the next close starts from the original delay.
					tween.delay += delay;

					void RemoveExtraDelay()
					{
						tween.delay -= delay;
					}

					EventDelegate.Add( tween.onFinished, RemoveExtraDelay, true );
				}
	
				tween.RestartTween();
			}
		}
		
		// tween optional overlay
		if( Overlay != null )
		{
			UITweener[] overlayTweens = Overlay.GetComponents<UITweener>();
			foreach (UITweener tween in overlayTweens)
			{
				if( tween.tweenGroup == ClosingTweensGroup )
				{
					tween.RestartTween();
				}
			}
		}

		// With no closing tweens, the popup deactivates at once.
		if( m_tweenCounter <= 0 )
		{
			Deactivate();
		}
	}

	// called by end-of-timeline event
	public void OnClosureComplete()
	{
		--m_tweenCounter;
		if( m_tweenCounter <= 0 )
		{
			Deactivate();
		}
	}

	protected virtual void Deactivate()
	{
		// Guards against deactivating twice through ClosePopup and OnClosureComplete.
		if( !gameObject.activeInHierarchy )
		{
			return;
		}

		System.Action closureCallback = m_closureCallback;

		gameObject.SetActive(false);

		// unlock game and inbox
		MapTile.MasterLock.ReleaseLock(this);

		// unlock all boosters button
		GameManager.Instance.BoostersManager.UnlockAllInContext();

		// disable overlay
		if( Overlay != null )
		{
			Overlay.enabled = false;
		}

		if( closureCallback != null )
		{
			// Runs once this popup is closed and unlocked, so the callback may open a popup, this
			// one too, that keeps its locks.
			closureCallback();
		}
	}
}
