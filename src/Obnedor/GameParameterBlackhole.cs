/*
 * Blackhole mode parameters, with nothing added to the shared base.
 */
namespace Obnedor {
	public class GameParameterBlackhole : GameParameterBase {
		// allST用共通項目？
	}
}
