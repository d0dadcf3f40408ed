using UnityEngine;
using FyberPlugin;

namespace TapjoyUnity {
namespace Mediation {
// TapjoyFyberInitializerクラス
// 概要：TapjoyFyberInitializerクラス
// 詳細：Fyberのライブラリを使用する処理
public class TapjoyFyberInitializer : MonoBehaviour {

	// 概要：初期化
	// 詳細：Fyberを初期化する
	// 引数：appId FyberのアプリID
	// 引数：securityToken 開発者のトークン
	// 引数：userId 端末識別子
	// 引数：debugging Fyberログを有効にするか？
	// 戻り：無し
	public static void Init (string appId, string securityToken, string userId, bool debugging = false)
	{
		// The security token is left out of the log.
		Debug.Log("Initializing Fyber with TapjoyInitializer using: appId: " + appId + ", userId: " + userId);

		// Logging is set before Start so startup output follows the flag.
		FyberLogger.EnableLogging(debugging);
		// global:: resolves the name from the root namespace, not from inside
		// TapjoyUnity.Mediation.
		global::FyberPlugin.Fyber.With(appId).WithSecurityToken(securityToken).WithUserId(userId).Start();
	}
}
} // namespace Mediation
} // namespace TapjoyUnity
