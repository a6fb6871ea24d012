using UnityEngine;


namespace CasualUtilities
{
/// <summary>
/// Controls of the interactive part of the boosters using them
/// </summary>
public abstract class Booster : MonoBehaviour {
	
	// DELEGATES & EVENTS ------------------------------
	public delegate void BoosterEventsHandler(Booster p_booster);
	
	public event BoosterEventsHandler OnActivation;
	public event BoosterEventsHandler OnAbortion;
	public event BoosterEventsHandler OnEnd;
	public event BoosterEventsHandler OnDispose;
	
	// ATTRIBUTES --------------------------------------
	/// <summary>
	/// Is this Booster a passive one ?
	/// </summary>
	public bool m_passive;
	
	/// <summary>
	/// The atlas containing the booster icon
	/// </summary>
	public UIAtlas m_atlas;
	
	/// <summary>
	/// Name of the sprite inside the Atlas of the display booster icon
	/// </summary>
	public string m_iconName;
	
	/// <summary>
	/// The type of this booster
	/// </summary>
	public string m_type;
	
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="CasualUtilities.Booster"/> is inactive.
	/// An inactive booster cannot be used.
	/// </summary>
	/// <value>
	/// <c>true</c> if inactive; otherwise, <c>false</c>.
	/// </value>
	public bool Inactive { get; set; }
	
	/// <summary>
	/// Gets or sets a value indicating whether this <see cref="CasualUtilities.Booster"/> is locked.
	/// A Locked booster can be pressed but will not trigger
	/// </summary>
	/// <value>
	/// <c>true</c> if locked; otherwise, <c>false</c>.
	/// </value>
	public bool Locked { get; set; }
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="CasualUtilities.Booster"/> is activated.
	/// An activated booster is currently used.
	/// </summary>
	/// <value>
	/// <c>true</c> if activated; otherwise, <c>false</c>.
	/// </value>
	public bool Activated { get; protected set; }
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="CasualUtilities.Booster"/> is passive.
	/// A Passive Booster directly applies an effect, no activation needed.
	/// </summary>
	/// <value>
	/// <c>true</c> if passive; otherwise, <c>false</c>.
	/// </value>
	public bool Passive { get; protected set; }
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="CasualUtilities.Booster"/> is used.
	/// A used booster is over and cannot be used anymore for the duration of the game
	/// </summary>
	/// <value>
	/// <c>true</c> if used; otherwise, <c>false</c>.
	/// </value>
	public bool Used { get; protected set; }
	
	/// <summary>
	/// Gets a value indicating whether this <see cref="CasualUtilities.Booster"/> should be updated even when Inactive.
	/// </summary>
	public bool ForceUpdateWhenInactive { get; protected set; }
	
	// METHODS -----------------------------------------
	private void SafeEventCallback(BoosterEventsHandler p_event)
	{
		if (p_event != null)
		{
			p_event(this);
		}
	}

	/// <summary>Tries to activate this booster.</summary>
	/// <returns><c>true</c> if this instance is activated; otherwise, <c>false</c>.</returns>
	public bool Activate()
	{
		// Does nothing for an active or Inactive booster; Locked or Used make it return false
		// without raising events.
		if (Activated || Inactive)
		{
			return false;
		}
		
		// Written even on failure: a Locked booster gets Activated = false here.
		Activated = ! Locked && ! Used;
		
		if (Activated)
		{
			// OnActivation is raised before ActivateBooster, so listeners see the booster active
			// even if ActivateBooster ends or aborts it at once.
			SafeEventCallback(OnActivation);
			ActivateBooster();
		}
		
		return Activated;
	}
	
	/// <summary>
	/// Activates this booster without feedback.
	/// </summary>
    public void ActivateWithoutFeedback()
    {
        Activate();
    }
	
	/// <summary>Disposes this booster.</summary>
	public void Dispose()
	{
		// Leaves Activated and Used unchanged; only runs the override and raises OnDispose.
		DisposeBooster();
		
		SafeEventCallback(OnDispose);
	}
	
	/// <summary>Tries to abort this booster.</summary>
	/// <returns><c>true</c> if this instance is successfully aborted; otherwise, <c>false</c>.</returns>
	public bool Abort()
	{
		if (! Activated)
		{
			return false;
		}
		
		bool wasActivated = Activated;
		AbortBooster();
		
		// Success means the override cleared Activated; a passive booster or an override that
		// returns early stays active, and no OnAbortion is raised.
		if (wasActivated && ! Activated)
		{
			SafeEventCallback(OnAbortion);
			return true;
		}
		
		return false;
	}

    /// <summary>Ends this booster.</summary>
    public void End()
    {
		// A second End, or End after Abort, changes nothing.
		if (! Activated)
		{
			return;
		}
		
        // Cleared before OnEnd so listeners see it inactive; EndBooster then marks it Used.
        Activated = false;
		
        SafeEventCallback(OnEnd);
        EndBooster();
    }
	
	private void Update()
	{
		// Updates run only while active unless ForceUpdateWhenInactive is set; the Inactive flag
		// is not consulted.
		if (Activated || ForceUpdateWhenInactive)
		{
			UpdateBooster();
		}
	}
	
	protected virtual void Awake()
	{
		// Copied from the serialized field once; changing m_passive later has no effect.
		Passive = m_passive;
		ForceUpdateWhenInactive = false;
		Inactive = false;
		InitializeBooster();
	}

	/// <summary>Ends this booster.</summary>
    protected virtual void EndBooster()
    {
        // Only End reaches this, so an aborted booster keeps Used false and can be activated
        // again.
        Used = true; // Can't be used anymore
    }
	
	/// <summary>Aborts this booster.</summary>
    protected virtual void AbortBooster()
    {
		// Passive boosters stay Activated on abort, so Abort on them returns false.
		if (! Passive)
		{
        	Activated = false;
		}
    }

	/// <summary>Initializes this booster.</summary>
	protected abstract void InitializeBooster();
	
	/// <summary>Activates the booster.</summary>
	protected abstract void ActivateBooster();
	
	/// <summary>Updates the booster.</summary>
	protected abstract void UpdateBooster();
	
	/// <summary>Disposes the booster.</summary>
	protected abstract void DisposeBooster();
}
}
