/*
 * Interface for objects with a parameterless OnInit initialisation hook.
 */
namespace TELVOVIO.Engine
{
	public interface IInitiable {
		void OnInit();
	}
}
