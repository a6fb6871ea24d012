namespace CasualUtilities
{
	public static class NGUITweenerUtilities
	{
		/// <summary>
		/// Puts the tween back at its beginning and plays it forward. Callable as tween.RestartTween().
		/// </summary>
		public static void RestartTween(this UITweener tween)
		{
			tween.ResetToBeginning();
			tween.PlayForward();
		}
	}
}
