using UnityEngine;

namespace CasualUtilities
{
	public static class LogExtension
	{
		public enum Severity
		{
			ERROR
		}

		/// <summary>
		/// Writes to the Unity log: errors through Debug.LogError, anything else through Debug.Log.
		/// </summary>
		public static void DevLog(string message, Severity severity)
		{
			if (severity == Severity.ERROR)
				Debug.LogError(message);
			else
				Debug.Log(message);
		}
	}
}
