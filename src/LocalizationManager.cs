using UnityEngine;
using CasualUtilities;

/// <summary>
/// Game language, set in the scene. Question files are looked up by Language first, then by
/// DefaultLanguage's name.
/// </summary>
public class LocalizationManager : Singleton<LocalizationManager>
{
	public SystemLanguage DefaultLanguage = SystemLanguage.English;
	public string Language;
}
