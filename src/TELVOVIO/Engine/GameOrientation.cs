/*
 * Orientation enum; Landscape is 3, not 1, and Portrait is 0.
 */
namespace TELVOVIO.Engine
{
	public enum GameOrientation {
		Portrait = 0,
		Landscape = 3
	}
}
