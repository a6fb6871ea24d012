// Stand-in for the cloud SDK types that the game's delegate signatures name (CloudBuilderUnity
// error code and match, ClanOfTheCloud end-game multiplier); no served package holds them.
namespace CloudBuilderUnity
{
	public enum eErrorCode
	{
	}

	public class CMatch
	{
	}
}

namespace ClanOfTheCloud.CloudBuilder_BatchObjects
{
	public class EndGameMultiplierJson
	{
	}
}
