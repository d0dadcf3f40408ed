/*
 * Survival mode parameters, with nothing added to the shared base.
 */
namespace Obnedor {
	public class GameParameterSurvival : GameParameterBase {
		// サバイバルゲームパラメータ
	}
}
