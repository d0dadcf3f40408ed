/*
 * Static global status: a phase string with a time accumulator, round and tutorial counters, the
 * selected stage and areas, and rank limits. Setting phase zeroes delta and floatState and calls
 * ResetChecker. delta then grows by frame time through AddDeltaTime until the next phase change.
 * Round start reads CurrentAreaHard when in hard mode and CurrentArea otherwise.
 */
using UnityEngine;

namespace Obnedor
{
	public static class ShStatus
	{
		static public string phase {
			set { 	_state = value;
					Debug.Log (">> value = " + value + " <<");
					Debug.Log (">> _state = " + _state + " <<");
					delta = floatState = 0;
					ResetChecker();
					Debug.Log( "phase==>" + _state);
			}
			get {	return _state;	}
		}
		static public string _state;
		static public float floatState;
		static public float delta=0.0f;

		// フェーズの間の時間
		static public void	AddDeltaTime() {
			// delta holds the time accumulated since the phase was last set.
			delta+=BaseGameScene.deltaTime;	// 前回からの差分
		}


		// フェーズに変更があったときにリセットするもの（決して変数）
		static public void ResetChecker()
		{
		}


		///////////////////////////////////////////////////////////////////////////////////////////

		static public void ResetPlay()
		{
			// ResetPlay resets only the tutorial step. The round count and areas are left
			// unchanged.
			currentTutorialStep = 0;
		}
		///////////////////////////////////////////////////////////////////////////////////////////
		static public int forceTutorialRoundMax = 10;

		static public int roundCount = 1;		// 現在のラウンド数

		static public int sRandomSeedKey = 0;	// ランダムシードを設定するキー

		static public STAGE_SELECT stage_select = STAGE_SELECT.NUM;

		static public SELECTED_AREA CurrentArea = SELECTED_AREA.U0;		// High area

		static public SELECTED_AREA CurrentAreaHard = SELECTED_AREA.U0;		// Hard area

		static public int currentTutorialStep = 0;	// 現在のチュートリアルステップ数

		static public bool isChallengeSongPlayable = false;		//他曲解放フラグ

		///////////////////////////////////////////////////////////////////////////////////////////

		static public int highestTutorialStepCleared = (int) TutorialStep.CLEARED;

		static public int MaxRank = 3;
	}
}
