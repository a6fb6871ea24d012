/*
 * Enum of six direction values, with None as the zero default.
 */
namespace CasualUtilities
{
	public enum Direction {
		None = 0,
		Center = 1,
		Up = 2,
		Down = 3,
		Left = 4,
		Right = 5
	}
}
