/*
 * Names the values one scene leaves in CommonManager.nextSceneParm for the scene it loads next.
 */
namespace Obnedor
{
	/// <summary>
	/// 次のシーンへ渡すパラメータのキー (CommonManager.nextSceneParm).
	/// </summary>
	public enum NextSceneParamKey
	{
		/// <summary>遊ぶステージ(StageDataColumn)</summary>
		StageLevelParam,
		/// <summary>そのステージのサーバ情報(StageInfo.StageData)、または未同期を示すtrue</summary>
		StageData,
		UsePiece,
		Tips,
		/// <summary>クリア済みステージを遊び直したときのステージ(StageDataColumn)</summary>
		ClearedStageData,
		NextScene,
		MyPageBackScene,
		FriendListBackScene,
		BlackholeBackScene,
		BlackholeSelectShowPopup,
		OnLoadBlackholeResource,
		ShowPresentList,
		EventData,
		EventStatus,
		SpeedShanghaiStageDataIndex,
		/// <summary>
		/// The time attack scene accepts either a tile count or its index in
		/// EVENT_TIME_ATTACK_TILES_NUM here.
		/// </summary>
		SpeedShanghaiStageDataTilesNum,
		SpeedShanghaiPlayDate,
	}
}
