using System.Collections.Generic;

namespace CasualUtilities
{
	
/// <summary>
/// Keeps track of the boosters available to the player.
/// </summary>
public class BoostersManager {

    // DELEGATES AND EVENTS
    public delegate void BoosterEventHandler(Booster p_booster);

    public event BoosterEventHandler BoosterAdded;
    public event BoosterEventHandler BoosterRemoved;
    public event BoosterEventHandler BoosterActivated;
    public event BoosterEventHandler BoosterAborted;
    public event BoosterEventHandler BoosterEnded;
    public event BoosterEventHandler BoosterEndedOrAborted;

	// ATTRIBUTES
    protected List<Booster> m_boosters;
	
	/// <summary>
	/// Gets or sets the boosters.
	/// </summary>
	/// <value>
	/// The boosters.
	/// </value>
    public List<Booster> Boosters
    {
        // Returns a copy, so adding or removing through it leaves the managed list unchanged; the
        // setter takes the given list as is.
        get { return new List<Booster>(m_boosters); }
        set { m_boosters = value; }
    }

	/// <summary>
	/// Gets or sets the activated boosters.
	/// </summary>
	/// <value>
	/// The activated boosters.
	/// </value>
    public List<Booster> ActivatedBoosters { get; set; }

	// METHODS
    public BoostersManager()
    {
        m_boosters = new List<Booster>();
        ActivatedBoosters = new List<Booster>();
    }
	
	/// <summary>
	/// Raises the booster event.
	/// </summary>
	/// <param name="p_event">P_event.</param>
	/// <param name="p_booster">P_booster.</param>
    protected virtual void RaiseBoosterEvent(BoosterEventHandler p_event, Booster p_booster)
    {
        if (p_event != null)
        {
            p_event(p_booster);
        }
    }
	
	/* Listeners of all the boosters */
	private void BoosterActivationListener(Booster p_booster)
	{
        // Added on every activation event with no duplicate check; Remove takes out one occurrence
        // only.
        ActivatedBoosters.Add(p_booster);
        RaiseBoosterEvent(BoosterActivated, p_booster);
	}
	
	private void BoosterAbortionListener(Booster p_booster)
	{
        ActivatedBoosters.Remove(p_booster);
        RaiseBoosterEvent(BoosterAborted, p_booster);
        // Abort and End each raise their own event first, then BoosterEndedOrAborted.
        RaiseBoosterEvent(BoosterEndedOrAborted, p_booster);
	}

    private void BoosterEndListener(Booster p_booster)
    {
        ActivatedBoosters.Remove(p_booster);
        RaiseBoosterEvent(BoosterEnded, p_booster);
        RaiseBoosterEvent(BoosterEndedOrAborted, p_booster);
    }

	private void BoosterDisposedListener(Booster p_booster)
	{
		m_boosters.Remove(p_booster);
        RaiseBoosterEvent(BoosterRemoved, p_booster);
	}

    /// <summary>
    /// Applies all the passive boosters.
    /// </summary>
	public virtual void ApplyPassiveBoosters()
	{
		// Activate skips Inactive or already active boosters and refuses Locked or Used ones, so
		// this may apply none.
		foreach (Booster booster in m_boosters)
		{
			if (booster.Passive)
			{
				booster.Activate();
			}
		}
	}
	
	/// <summary>
	/// Locks all the boosters.
	/// </summary>
	public virtual void LockAll()
	{
		foreach (Booster booster in m_boosters)
		{
			// Locks every booster, contextual or not; boosters already active stay active.
			booster.Locked = true;
		}
	}
	
	/// <summary>
	/// Unlocks all the boosters.
	/// </summary>
	public virtual void UnlockAll()
	{
		foreach (Booster booster in m_boosters)
		{
			booster.Locked = false;
		}
	}

	/// <summary>
	/// Adds a booster and register its events.
	/// </summary>
	/// <param name='p_booster'>
	/// P_booster.
	/// </param>
    public virtual void AddBooster(Booster p_booster)
    {
        // Adding the same booster twice subscribes every listener twice, so each of its events is
        // handled twice.
        m_boosters.Add(p_booster);

        p_booster.OnActivation += BoosterActivationListener;
        p_booster.OnAbortion += BoosterAbortionListener;
        p_booster.OnEnd += BoosterEndListener;
        p_booster.OnDispose += BoosterDisposedListener;

        // Raised after the listeners are attached, so handlers such as BoosterListUI.AddBooster
        // get a fully wired booster.
        RaiseBoosterEvent(BoosterAdded, p_booster);
    }
}
}
