using CasualUtilities;

/// <summary>
/// Player account state, set in the scene.
/// </summary>
public class AccountManager : Singleton<AccountManager>
{
	public bool gameStartedWithBoostersEnabled = true;
}
