/*
 * Enum of three slot background states: inactive, active and done.
 */
namespace TELVOVIO.Engine {
	public enum SlotBG {
		inactive = 0,
		active = 1,
		done = 2
	}
}
