using System.Collections.Generic;
using CasualUtilities;

/// <summary>
/// Booster types chosen before the game, set in the scene.
/// </summary>
public class BoosterManager : Singleton<BoosterManager>
{
	public List<string> SelectedBoosters = new List<string>();

	public bool IsSelected(string type)
	{
		return SelectedBoosters.Contains(type);
	}
}
