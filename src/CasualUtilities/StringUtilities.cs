/*
 * Extension method that upper-cases the first character and lower-cases the rest: "hELLO" becomes
 * "Hello".
 */
namespace CasualUtilities
{
	public static class StringUtilities
	{
		public static string CapitalizeFirstLetter(this string p_string)
		{
			return string.Format("{0}{1}",
			                     p_string.Substring(0, 1).ToUpper(),
			                     p_string.Substring(1).ToLower());
		}
	}
}
