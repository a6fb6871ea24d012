/*
 * Static string constants for the app bundle identifier and store ID.
 */
namespace TELVOVIO.Engine {
	public static class RalverexConst {

		public const string bundleID = "com.ralverex.djinnhouse";

		public const string itunesStoreID = "YOUR_ITUNES_STORE_ID";
	}
}
