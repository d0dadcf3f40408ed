/*
 * Builds a new mat from dat data and rebuilds its on-screen seltaro objects. LoadNewMat tries mat
 * generation up to 600 times with the caller's rate and stack count, using the generator that fits
 * the current mode. It then makes one last attempt with a seed and parameters taken from the stage
 * data. On success it replaces every display object, passes the new list to FittingSeltaroPanel
 * and the scene's onNewHDOList hook, and sorts the auto-play list against it.
 */
using System;
using System.Collections.Generic;
using ShanghaiLib;
using UnityEngine;
using Sound;

namespace Obnedor
{
	public class GameControllerLoadNewMat : GameControllerBase
	{
		protected StageDataColumn stageData
		{
			get
			{
				return this.gameParameter.CurrentStageData;
			}
		}

		protected UIAtlas seltaroAtlas
		{
			get
			{
				return this.gameParameter.SeltaroAtlas;
			}
		}

		protected List<SeltaroObject> AutoPlayList
		{
			get
			{
				return this.gameParameter.AutoPlayList;
			}
			set
			{
				this.gameParameter.AutoPlayList = value;
			}
		}

		protected List<SeltaroObject> AutoPlayListSorted
		{
			get
			{
				return this.gameParameter.AutoPlayListSorted;
			}
			set
			{
				this.gameParameter.AutoPlayListSorted = value;
			}
		}

		protected AutoPlayManager autoPlayManager
		{
			get
			{
				return this.gameParameter.AutoPlayManager;
			}
		}

		/// <summary>
		/// When set, a mat that was built anyway is treated as failed; LoadNewMat clears it at the
		/// start and after reading it.
		/// </summary>
		[SerializeField]
		private bool failureLoadSeltaroFlg;

		public bool LoadNewMat(byte[] ta, float set2_rate, int stack_num, bool easy)
		{
			this.failureLoadSeltaroFlg = false;
			this.sm.loadDatFile(ta);
			bool flag = false;
			int retry = 0;
			// Constellation and Speed use matMake with the stage level, with Speed always passing
			// easy as false and two fixed true flags; Blackhole and Survival use matMakeEX. In any
			// other mode, flag stays false and every attempt falls through.
			for (retry = 0; retry < 600; retry++)
			{
				if (IsConstellationScene)
				{
					flag = this.sm.matMake(this.stageData.StageLevel, set2_rate, stack_num, easy, this.commonManager.IsHard, false, this.AutoPlayList);
				}
				else if (IsBlackholeScene)
				{
					flag = this.sm.matMakeEX(set2_rate, stack_num, easy, this.AutoPlayList);
				}
				else if (IsSpeedScene)
				{
					flag = this.sm.matMake(this.stageData.StageLevel, set2_rate, stack_num, false, true, true, this.AutoPlayList);
				}
				else if (IsSurvivalScene)
				{
					flag = this.sm.matMakeEX(set2_rate, stack_num, easy, this.AutoPlayList);
				}
				if (flag)
				{
					Debug.Log("Success : " + retry + " Stack : " + this.sm.StakingNum);
					break;
				}
				Debug.Log("Failed : " + this.sm.errorMessage);
			}
			if (!flag)
			{
				// The last try reseeds from the stage's RandomNum. Except in Survival, it uses the
				// stage's Set24Rate and StackingCount in place of the caller's values.
				this.sm.SetRandomSeed(this.stageData.RandomNum);
				if (IsConstellationScene)
				{
					flag = this.sm.matMake(this.stageData.StageLevel, this.stageData.Set24Rate, this.stageData.StackingCount, easy, this.commonManager.IsHard, false, this.AutoPlayList);
				}
				else if (IsBlackholeScene)
				{
					flag = this.sm.matMakeEX(this.stageData.Set24Rate, this.stageData.StackingCount, easy, this.AutoPlayList);
				}
				else if (IsSpeedScene)
				{
					flag = this.sm.matMake(this.stageData.StageLevel, this.stageData.Set24Rate, this.stageData.StackingCount, false, true, true, this.AutoPlayList);
				}
				else if (IsSurvivalScene)
				{
					flag = this.sm.matMakeEX(set2_rate, stack_num, easy, this.AutoPlayList);
				}
			}
			if (this.failureLoadSeltaroFlg)
			{
				this.failureLoadSeltaroFlg = false;
				flag = false;
			}
			if (flag)
			{
				// Old display objects are destroyed before new ones are made from sm.seltaroList;
				// each new one starts fully transparent and routes presses to the scene.
				this.hdoList.ForEach(delegate(SeltaroDisplayObject x)
				{
					UnityEngine.Object.Destroy(x.gameObject);
				});
				this.hdoList.Clear();
				this.hdoList.AddRange(SeltaroDisplayObject.MatViewMake(this.gameParameter.SeltaroRootPanel, this.sm.seltaroList.ToArray(), this.seltaroAtlas, IsSpeedScene));
				this.hdoList.ForEach(delegate(SeltaroDisplayObject obj)
				{
					obj.onPress = this.sceneBase.OnSelectSeltaro;
					obj.alpha = 0f;
				});
				if (this.sceneBase.onNewHDOList != null)
				{
					this.sceneBase.onNewHDOList(this.hdoList);
				}
			}
			else
			{
				Debug.LogWarning("MatMake Failed");
				// On failure the previous display list is left in place and no sorting happens.
				return false;
			}
			FittingSeltaroPanel.SetSeltaroList(this.hdoList);
			// Sorting needs both the auto-play list and the new display list, so it runs after both.
			this.AutoPlayListSorted = AutoPlaySortManager.SortPlayList(this.AutoPlayList, this.hdoList, false);
			if (this.autoPlayManager != null)
			{
				this.autoPlayManager.SetAutoPlayList(this.AutoPlayList, this.AutoPlayListSorted);
			}
			Debug.Log(string.Format("loadDatFile:{0}\n retry:{1}\n set2rate:{2}\n stacknum:{3}\n", new object[]
			{
				this.stageData.DatFile.name,
				retry,
				set2_rate,
				stack_num
			}));
			return true;
		}
	}
}
