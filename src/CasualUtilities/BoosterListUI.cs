/*
 * Lays out booster icons in one centred row or column under a widget. Once a BoostersManager is
 * linked, each booster added to it gets a BoosterUI from the subclass factory, is reparented under
 * that icon, and is appended to the list. Adding an icon or calling MarkAsChanged sets a flag, and
 * the next Update then repositions all icons and resizes the widget. BoosterUI binds one booster
 * to a sprite, tints it by state each frame, and on click either activates or aborts it.
 */
using System.Collections.Generic;

using UnityEngine;

namespace CasualUtilities
{

/// <summary>Controls of the listing part of the boosters use UI.</summary>
[ExecuteInEditMode]
public abstract class BoosterListUI : MonoBehaviour
{
    /// <summary>
    /// Cached by the Instance property after the first lookup.
    /// </summary>
    private static BoosterListUI _instance;
	protected List<GameObject> m_boosterIcons = new List<GameObject>();
	
	/// <summary>
	/// Layout only runs when this flag is set, so positions are recomputed at most once per frame,
	/// however many changes came in.
	/// </summary>
	protected bool m_markedAsChanged;
	
	// Must be initialized or link to the UIWidget attached to this gameobject
	protected UIWidget m_widgetComponent;
	
    public bool HorizontalList;

    public int ListItemWidth = 50;
    public int ListItemHeight = 50;
    public int ListItemSpacing = 15;

    protected abstract BoosterUI CreateBoosterUI();
    
    public static BoosterListUI Instance
    {
        get 
        {
            // Unity's overloaded != treats a destroyed component as null, so a destroyed cache
            // triggers a fresh Find by GameObject name.
            return _instance != null ? _instance : (_instance = GameObject.Find("BoosterListUI").GetComponent<BoosterListUI>());
        }
    }
		
	public virtual void Awake()
	{
		// Set here so the first Update lays out whatever icons already exist.
		m_markedAsChanged = true;
	}
	
	public virtual void Start()
	{	
		m_widgetComponent = gameObject.GetComponent<UIWidget>();
	}
	
	public void Update()
	{
		if (m_markedAsChanged)
        {
            if (! HorizontalList)
            {
                VerticalUpdateListUI();
            }
            else
            {
                HorizontalUpdateListUI();
            }

			// Cleared after layout so unchanged frames skip the work.
			m_markedAsChanged = false;
        }
	}

    public void LinkBoostersManager(BoostersManager p_manager)
    {
        // Only boosters added after linking get icons, because boosters already in the manager are
        // not replayed.
        p_manager.BoosterAdded += AddBooster;
    }

    public virtual void AddBooster(Booster booster)
    {
        BoosterUI boosterUI = CreateBoosterUI();

        // If the subclass returns no icon, the booster is left unparented and the layout is not
        // marked dirty.
        if (boosterUI == null)
        {
            return;
        }

        // The booster object moves under its icon and sits at the icon's origin.
        booster.transform.parent = boosterUI.transform;
        booster.transform.localPosition = Vector3.zero;

        boosterUI.RegisterBooster(booster, ListItemWidth, ListItemHeight);

		// List order is display order along the axis.
		m_boosterIcons.Add(boosterUI.gameObject);
        m_markedAsChanged = true;
    }

	protected void VerticalUpdateListUI()
	{		
		int totalHeight = GetListTotalHeight();
		// Worked example with 3 icons, height 50 and spacing 15: the total is 180 and the cursor
		// starts at 90, so the icons land at y -65, 0 and 65, centred on the widget.
		float boosterUIPosY = totalHeight * 0.5f;
		
		m_widgetComponent.width = ListItemWidth;
		m_widgetComponent.height = totalHeight;
		
		// With no icons the widget is sized to zero and nothing is placed.
		if (totalHeight > 0)
		{
			foreach (GameObject booster in m_boosterIcons)
			{
				booster.transform.localPosition = new Vector3(
					0f,
					ListItemHeight * 0.5f - boosterUIPosY,
					0f
				);

				boosterUIPosY -= ListItemHeight + ListItemSpacing;
			}
		}

        m_widgetComponent.MarkAsChanged();
	}

    protected void HorizontalUpdateListUI()
    {
        int totalWidth = GetListTotalWidth();
		float boosterUIPosX = totalWidth * 0.5f;
		
		m_widgetComponent.height = ListItemHeight;
		m_widgetComponent.width = totalWidth;
		
		if (totalWidth > 0)
		{
			foreach (GameObject booster in m_boosterIcons)
			{
				booster.transform.localPosition = new Vector3(
					ListItemWidth * 0.5f - boosterUIPosX,
					0f,
					0f
				);

				boosterUIPosX -= ListItemWidth + ListItemSpacing;
			}
		}
    }
	
	private int GetListTotalHeight()
	{	
		if (m_boosterIcons.Count <= 0)
		{
			return 0;	
		}
		
		// n items plus n-1 gaps, for example 3*50 + 2*15 = 180.
		return (m_boosterIcons.Count - 1) * ListItemSpacing + m_boosterIcons.Count * ListItemHeight;
	}

    private int GetListTotalWidth()
    {
        if (m_boosterIcons.Count <= 0)
		{
			return 0;	
		}
		
		return (m_boosterIcons.Count - 1) * ListItemSpacing + m_boosterIcons.Count * ListItemWidth;
    }

    public void MarkAsChanged()
	{
        m_markedAsChanged = true;
	}
}

public class BoosterUI : MonoBehaviour
{
    protected Booster m_booster;
    protected UISprite m_boosterSprite;

    public string boosterType 
    {
        // Empty until RegisterBooster has stored a booster.
        get { return m_booster != null ? m_booster.m_type : string.Empty; }
    }

    public virtual void BoosterClicked()
    {
        // An idle booster is asked to activate, which still refuses if it is locked, used or
        // inactive. An active booster is aborted instead; for a passive one, the base AbortBooster
        // leaves it activated, so nothing changes.
        if (! m_booster.Activated)
        {
            m_booster.ActivateWithoutFeedback();
        }
        else
        {
            m_booster.Abort();
        }
    }
    
    public virtual void Update()
    {
        UpdateColor();
    }
    
    protected void UpdateColor()
    {
        // m_boosterSprite stays null when the booster had no atlas or no UISprite was found, so no
        // tint is applied.
        if (m_boosterSprite == null)
        {
            return;
        }
        
        // Priority is passive, then locked, then used, else green; a used booster that is also
        // locked shows grey.
        if (m_booster.Passive)
        {
            m_boosterSprite.color = Color.blue;
        }
        else if (m_booster.Locked)
        {
            m_boosterSprite.color = Color.grey;
        }
        else if (m_booster.Used)
        {
            m_boosterSprite.color = Color.red;
        }
        else
        {
            m_boosterSprite.color = Color.green;
        }
    }
    
    /// <summary>
    /// Empty hooks for subclasses; RegisterBooster wires them to the booster's activation, abort
    /// and end events.
    /// </summary>
    public virtual void ActivationListener(Booster p_booster)
    {
    }

    public virtual void EndOrAbortListener(Booster p_booster)
    {
    }

    public virtual void RegisterBooster(Booster booster, int width, int height)
    {
        if (booster == null)
        {
            return;
        }

        m_booster = booster;
        m_booster.OnActivation += ActivationListener;
        m_booster.OnAbortion += EndOrAbortListener;
        m_booster.OnEnd += EndOrAbortListener;

        // The sprite is only configured when an atlas is set, and it is sized to the list item
        // size passed in by the list.
        if (m_booster.m_atlas != null)
        {
            m_boosterSprite = gameObject.GetComponent<UISprite>();
            if (m_boosterSprite)
            {
                m_boosterSprite.atlas = m_booster.m_atlas;
                m_boosterSprite.spriteName = m_booster.m_iconName;
                m_boosterSprite.width = width;
                m_boosterSprite.height = height;
                m_boosterSprite.type = UIBasicSprite.Type.Simple;
                m_boosterSprite.flip = UIBasicSprite.Flip.Nothing;
                m_boosterSprite.color = Color.white;
            }
        }
    }

	public virtual void OnClick()
	{
		// Routes clicks through the overridable BoosterClicked.
		BoosterClicked();
	}
}
}
