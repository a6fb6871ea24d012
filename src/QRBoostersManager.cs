/*
 * Locks and unlocks boosters by a current context. SetContext locks every contextual booster whose
 * Context differs, unlocks the matching ones, and stores the context. UnlockAllInContext later
 * unlocks only boosters matching that stored context, while LockAllInContext locks every booster
 * regardless of context.
 */
using CasualUtilities;

public class QRBoostersManager : BoostersManager
{
    private QRBoosterContext m_currentContext;

    public void SetContext(QRBoosterContext context)
    {
        foreach (Booster booster in m_boosters)
        {
            ContextualBooster contexBooster = booster as ContextualBooster;

            if (contexBooster != null)
            {
                // Boosters that are not in context gets locked (i.e. cannot be used)
                contexBooster.Locked = !contexBooster.IsInContext(context);
            }
        }

        m_currentContext = context;
    }

    public void LockAllInContext()
    {
        LockAll();
    }

    public void UnlockAllInContext()
    {
        foreach (Booster booster in m_boosters)
        {
            ContextualBooster contexBooster = booster as ContextualBooster;

            if (contexBooster != null && contexBooster.IsInContext(m_currentContext))
            {
                contexBooster.Locked = false;
            }
        }
    }
}
