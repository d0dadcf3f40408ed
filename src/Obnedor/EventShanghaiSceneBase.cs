using System;
using System.Collections.Generic;
using System.Linq;
using Obnedor.UniLib;
using UnityEngine;

namespace Obnedor
{
	/// <summary>
	/// イベントモード（無限、サバイバル、タイムアタック）のシーンに共通の処理.
	/// 中断時の保存、BGM、タッチブロッカー、牌の外のタップ、ヒントと伏せ牌の表示、続きデータの読み込み。
	/// </summary>
	public abstract class EventShanghaiSceneBase : ShanghaiSceneBase
	{
		[SerializeField]
		private GameObject touchBlocker;

		public void EnableTouchBlocker(bool isEnabled)
		{
			if (this.touchBlocker != null)
			{
				this.touchBlocker.SetActive(isEnabled);
			}
		}

		public override void PlayBGM(bool checkPlaying = false)
		{
			if (this.IsDeadlocked)
			{
				return;
			}
			if (!checkPlaying || !this.bgmManager.IsPlaying(BGMManager.BGMType.Game_noarml))
			{
				this.bgmManager.StartBGM(BGMManager.BGMType.Game_noarml, true, true);
			}
		}

		protected override void OnApplicationPause(bool pause)
		{
			base.OnApplicationPause(pause);
			if (pause)
			{
				SaveContinueData();
			}
		}

		private void OutSideClick()
		{
			if (this.selectedSeltaroObject != null)
			{
				this.selectedSeltaroObject.SetSelect(false);
				this.selectedSeltaroObject = null;
			}
		}

		protected void ClearHint()
		{
			this.hdoList.ForEach(obj => { obj.isHint = false; });
			this.lastHintData = null;
			this.priorHintData = null;
		}

		/// <summary>
		/// 取れる牌は表に、ふさがれた伏せ牌は裏に戻す
		/// </summary>
		protected void RefreshFuseHais()
		{
			foreach (var hdo in this.hdoList)
			{
				if (hdo.seltaroObject.isSelectable)
				{
					hdo.OnFree();
				}
				else if (hdo.seltaroObject.isFuse)
				{
					hdo.OnReset();
				}
			}
		}

		protected void ResumeFromDeadlock()
		{
			this.IsDeadlocked = false;
			this.GameOverFadeOut.gameObject.SetActive(false);
			this.isSeltaroSelectable = true;
			UpdateButtonLabel();
			PlayBGM(true);
		}

		/// <summary>
		/// ラウンドの牌配置。現在のエリアのステージを順に使う。
		/// </summary>
		protected StageDataColumn CreateRoundStageData(int round)
		{
			List<StageDataColumn> list = this.dataManager.GetCurrentZodiacStageDataList(false);
			StageDataColumn data = list[round % list.Count].Clone() as StageDataColumn;
			data.Mode = 0;
			return data;
		}

		protected static IEnumerable<int> SplitValues(object text)
		{
			return text.ToString().Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).Select(s => ObnedorTools.ToInt(s, 0));
		}
	}
}
