using CasualUtilities;

/// <summary>
/// Represents a booster that is valid during a segment of the game
/// (i.e. during a round, during a question)
/// </summary>
public abstract class ContextualBooster : Booster
{
    /// <summary>
    /// Context where this booster may be used
    /// </summary>
    public QRBoosterContext Context;

    /// <summary>
    /// Exact match only, so a booster belongs to a single context.
    /// </summary>
    public bool IsInContext(QRBoosterContext context)
    {
        return Context == context;
    }
}
