/*
 * Draws one booster slot in the QR booster list. RegisterBooster points the icon sprite at the
 * booster's atlas and icon name and sizes it. Update shows the On background whenever the booster
 * is activated, used, locked or inactive, and the Off background otherwise. ShowBoosterPopup opens
 * the booster popup and pauses the game behind it.
 */
using CasualUtilities;
using TELVOVIO.Engine;
using UnityEngine;

public class QRBoosterUI : BoosterUI
{
	// visual components
    public UISprite Icon;
    public UISprite BackgroundOn;
    public UISprite BackgroundOff;
    public GameObject ShopButton;

	// callbacks
    public EventDelegate m_onBuyBooster;
    public EventDelegate m_onBoosterPopupClose;

    // -----------------------------
    // Inherited Methods
    // -----------------------------

    public override void RegisterBooster( Booster booster, int width, int height )
    {
        base.RegisterBooster(booster, width, height);
        
        // Without a booster or an atlas, the icon keeps its prefab look.
        if( booster != null && booster.m_atlas != null )
        {
            // align sprite with placeholder
            if (Icon != null)
            {
                // The icon sprite replaces the base class's booster sprite and is renamed Icon.
                m_boosterSprite = Icon;
                m_boosterSprite.name = "Icon";
                m_boosterSprite.atlas = booster.m_atlas;
                m_boosterSprite.spriteName = booster.m_iconName;
                m_boosterSprite.SetDimensions(width, height);

                var pos = m_boosterSprite.transform.position;
                pos.z = pos.z - 1;
                m_boosterSprite.transform.position = pos;
            }
        }
    }

    public override void Update()
    {
        // state handling
        if (BackgroundOn != null)
        {
            BackgroundOn.gameObject.SetActive(m_booster.Activated || m_booster.Used || m_booster.Locked || m_booster.Inactive);
        }
        
        if( BackgroundOff != null )
        {
            // This condition is the exact negation of the one above, so only one background is
            // active at a time.
            BackgroundOff.gameObject.SetActive(!m_booster.Activated && !m_booster.Used && !m_booster.Locked && !m_booster.Inactive);
        }

        if( ShopButton != null )
        {
            ShopButton.SetActive(m_booster.Inactive && AccountManager.Instance.gameStartedWithBoostersEnabled);
        }


        // If boosters were off when the game started, this overrides the state set above: every
        // slot shows the Off background with its icon faded to alpha 0.6, and the shop button
        // stays hidden.
        if (!AccountManager.Instance.gameStartedWithBoostersEnabled)
        {
            if (BackgroundOn != null)
                BackgroundOn.gameObject.SetActive(false);
            if (BackgroundOff != null)
                BackgroundOff.gameObject.SetActive(true); 
            if (Icon != null)
                Icon.color = new Color(1f, 1f, 1f, 0.6f);
        }
    }

    public override void ActivationListener( Booster p_booster )
    {

    }
    
    // -----------------------------
    // Public Methods
    // -----------------------------

    public void ShowBoosterPopup()
    {
	    // Pauses, without the pause popup, only when the popup opened. The pause still honours
	    // Locked, so it can be ignored.
	    if( PopupBooster.ShowBooster( m_booster.m_type, m_onBuyBooster, m_onBoosterPopupClose ) )
	    {
		    // async method to trigger UIWindow's ClosePopup
		    GameManager.Instance.pauseButton.ToggleAchatBoosters();
	    }
    }
}
