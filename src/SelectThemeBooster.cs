/*
 * Lets the player choose the theme of a question tile in range before that tile's question is
 * asked. Activation collects the in-range QUESTION tiles, hooks ShowThemePicker into the
 * reachable, unscored ones, and can swap their sprite. Picking such a tile opens the popup,
 * ThemePicked stores the choice, and OpenQuestion re-themes the tile, asks its question, and ends
 * the booster. A different question being asked, or the target becoming unreachable or locked,
 * aborts the booster, and Clean then unhooks the tiles and the listener.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using TELVOVIO.Engine;

using CasualUtilities;
using UnityEngine;

public class SelectThemeBooster : ContextualBooster
{
	public string tileSpriteID;
	
	private ThemeSelectorUI m_ui;
    private List<QuestionMapTile> m_elligible = new List<QuestionMapTile>();

    private QuestionMapTile m_target;
    private QuestionTheme m_themePicked;
	
	protected override void ActivateBooster()
	{
		// Subscribed before the early abort below, because Clean always removes it.
		Question.OnAsked += CheckMovedElseWhere;
		PlayerAvatar player = GameManager.Instance.Player;
		WalkableMapTile[] tiles = player.GetTilesInRange();
		
		m_elligible = tiles.Where(t => t is QuestionMapTile && t.Type == TileType.QUESTION)
					  	 .Cast<QuestionMapTile>()
					  	 .ToList(); 
		
		if (m_elligible.Count <= 0)
		{
			// The abort clears Activated, so Activate reports false to its caller.
			Abort();
			return;
		}
		
        foreach (QuestionMapTile tile in m_elligible)
        {
            // Only these tiles get the picker, but Clean resets every eligible tile.
            if (tile.Reachable && !tile.Scored)
            {
                tile.PickTheme = ShowThemePicker;
				
				if (! string.IsNullOrEmpty(tileSpriteID))
				{
					UISprite tileSprite = tile.GetComponent<UISprite>();
					tileSprite.spriteName = tileSpriteID;
				}
            }
        }
		
		SoundManager.Instance.Play("boosters", false);
	}
	
	protected override void InitializeBooster()
	{
		UIRoot uiRoot = UIRoot.list[0];
		
		if (uiRoot == null)
		{
			return;
		}

        // Passing true includes inactive children, so a hidden popup is still found.
        ThemeSelectorUI[] uis = uiRoot.GetComponentsInChildren<ThemeSelectorUI>(true);

        if (uis == null || uis.Length <= 0)
        {
            return;
        }
		
		m_ui = uis[0];
		m_ui.Init(ThemePicked);
		m_ui.ClosePopup(0.5f);
	}

    protected override void UpdateBooster() 
	{        
		if (m_target != null)
		{
			// Runs each frame only while the booster is activated, through the base Update.
			if (!m_target.Reachable || m_target.Locked)
			{
				Abort();
			}
		}
	}
    protected override void DisposeBooster()
	{
		m_ui.ClosePopup(0.5f);
	}
    protected override void EndBooster()
    {
		Clean();
		base.EndBooster();
    }
    protected override void AbortBooster() 
    {
		if (m_ui != null)
			m_ui.ClosePopup(0.5f);
		Clean();
		base.AbortBooster(); 
    }
	
	public void ShowThemePicker(QuestionMapTile targetTile)
	{
		if (targetTile == null || m_ui == null)
		{
			return;
		}
		
		m_target = targetTile;
		// OpenQuestion is passed as the popup callback; it asks only once a theme other than NONE
		// was picked.
		m_ui.OpenPopup(OpenQuestion);
	}

    private void ThemePicked(QuestionTheme theme)
    {
        m_themePicked = theme;
		m_ui.ClosePopup(0.5f);
    }
	
	private void OpenQuestion()
	{
        // Skips the question if the booster was already ended or aborted, no tile was chosen, or
        // the theme is NONE.
        if (Activated && m_target != null && m_themePicked != QuestionTheme.NONE)
		{
			// Change the question theme
			m_target.SetQuestion(m_themePicked);
	        m_target.AskQuestion();
			
			End();
		}
	}
	
	private void Clean()
	{
		foreach (QuestionMapTile tile in m_elligible)
		{
			tile.PickTheme = null;
			tile.SetDirty();
		}
		
		m_elligible.Clear();
		m_target = null;
		
		Question.OnAsked -= CheckMovedElseWhere;
	}
	
	private void CheckMovedElseWhere(Question p_asked)
	{
		// Any question other than the chosen tile's, including one asked before a tile was picked,
		// cancels the booster.
		if (m_target == null || p_asked != m_target.CurrentQuestion)
		{
			Abort();
		}
	}
}
