/*
 * Builds and runs the stage-select map for the current area. Init deletes the continue file.
 * CreateMap then makes one sphere per stage, swapping in the invisible variant whose StageNum
 * matches, places each sphere from a position prefab and links consecutive spheres with
 * StageLines. UpdateSphereView assigns stage data, lights the lines and places the guide arrow,
 * and InitSphereDirection starts the clear animation when the current stage has just been cleared.
 * Later steps read StageSphereList, linkSpriteList, clearCount and isSphereDirection, all filled
 * by CreateMap, so that order matters. After the animation, or two seconds after Init, Update
 * hides spheres and lines outside the camera view.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Obnedor
{
	public class StageSelectMap : UIBase
	{
		//----------------------------------
		// Constant
		//----------------------------------
		const float DISABLE_OBJECT_ALPHA = 0.3f;
		
		//----------------------------------
		// Field
		//----------------------------------

		[SerializeField]
		UIPanel panel;

		[SerializeField]
		private TouchBlocker touchBlocker;
		
		[SerializeField]
		private GameObject[] constellationRoots;
		[SerializeField]
		private GameObject stagePositionRoot;
		[SerializeField]
		private StageSelectMapArrow goTouchHere;
		
		protected DataManager _dataManager;
		protected DataManager dataManager
		{
			get
			{
				if (_dataManager == null)
				{
					_dataManager = CommonManager.GetInstance().GetOptionManager<DataManager>();
				}
				return _dataManager;
			}
		}
		
		[SerializeField]
		private Camera cam;
		private GameObject targetPanel;
		/// <summary>
		/// The x starts at int.MaxValue and the size at -1, so the first culling pass never matches
		/// and always runs.
		/// </summary>
		private Vector3 prevCamPos = new Vector3(int.MaxValue, 0, 0);
		private float prevOrthSize = -1;
		/// <summary>
		/// One line per stage after the first, in creation order, so line i starts at sphere i;
		/// OnCulling relies on this indexing.
		/// </summary>
		private List<StageLine> linkSpriteList = new List<StageLine>();
		
		/// <summary>
		/// Scratch list of visible sphere indexes, filled and cleared within each culling pass.
		/// </summary>
		private System.Collections.Generic.List<int> showList = new List<int>();
		
		public Dictionary<int, StageSphereBase> StageSphereList
		{
			get;
			private set;
		}

		private ClearStageSphereDirection sphereDirection;

		public GameObject CurrentStageSphere
		{
			get;
			private set;
		}

		/// <summary>
		/// Number of cleared stages, counted in CreateMap; clearCount + 1 selects the constellation
		/// index.
		/// </summary>
		private int clearCount;
		private bool isSphereDirection;
		private bool isInitFinish = false;
		private bool isCulling = false;
		
		/// <summary>
		/// 演出中かどうか
		/// </summary>
		public bool IsFade
		{
			get;
			private set;
		}
		
		public void Init()
		{
			var commonManager = CommonManager.GetInstance();
			var csvManager = UserDataUtil.GetDataManager();
			var status = UserDataUtil.GetShanghaiStatus();
			bool isHard = commonManager.IsHard;
			
			this.m_uirect = panel;
			this.targetPanel = this.gameObject;
			StageSphereList = new Dictionary<int, StageSphereBase>();
			sphereDirection = gameObject.GetComponent<ClearStageSphereDirection>();
			var currentArea = isHard ? status.CurrentAreaHard : status.CurrentArea;
			
			//コンティニューしている可能性があるので、ファイルを削除する
			if (isHard)
			{
				csvManager.DeleteContinueHardFile();
			}
			else
			{
				csvManager.DeleteContinueFile();
			}
			
			// Order matters: UpdateSphereView and InitSphereDirection read the spheres, lines and
			// flags that CreateMap fills.
			CreateMap();
			UpdateSphereView();
			InitSphereDirection();
			
			if (commonManager.GetCurrentStageCleared(isHard))
			{
				this.goTouchHere.gameObject.SetActive(false);
			}
			
			Debug.Log("currentArea = " + currentArea);
			Debug.Log("statusMaxStage = " + status.MaxStage);
			isInitFinish = true;
			
			if (!isSphereDirection)
			{
				// Without the clear animation, culling starts after two seconds; otherwise the
				// animation's OnFinish starts it.
				Invoke("SetCullingStart", 2.0f);
			}
		}
		
		private void CreateMap()
		{
			var commonManager = CommonManager.GetInstance();
			var csvManager = UserDataUtil.GetDataManager();
			var isHard = commonManager.IsHard;
			var clearedStageData = commonManager.GetNextSceneParam<StageDataColumn>(NextSceneParamKey.ClearedStageData, true);
			SwfEmptyObjectChildrenDictionay resultStagePosition = this.CreateStagePositionObject().GetComponent<SwfEmptyObjectChildrenDictionay>();
			
			int sphereCount = 0;

			var currentArea = isHard ? csvManager.ShStatus.CurrentAreaHard : csvManager.ShStatus.CurrentArea;
			var limitStage = isHard ? csvManager.CurrentHardStage : csvManager.CurrentStage;

			GameObject preObj = null;

			// The clear animation plays only when the current stage was cleared and the area is
			// not fully cleared (limit stage -1).
			isSphereDirection = commonManager.GetCurrentStageCleared(isHard) && !IsAreaClear(isHard);
			
			var originalStageDataList = csvManager.GetCurrentZodiacStageDataList(false);
			var invisibleStageDataList = csvManager.GetCurrentZodiacStageDataList(true);
			
			foreach (var stageData in originalStageDataList)
			{
				var targetStageData = stageData;
				
				// The inner scan keeps the last invisible entry with a matching StageNum, if any.
				if(invisibleStageDataList != null && invisibleStageDataList.Count > 0)
				{
					StageDataColumn tmp = null;
					foreach(var invisibleStageData in invisibleStageDataList)
					{
						if (invisibleStageData.StageNum == stageData.StageNum)
						{
							tmp = invisibleStageData;
						}
					}
					
					if(tmp != null)
						targetStageData = tmp;
				}

				// ステージを星座で分ける
				var constellationIndex = StageDataUtil.CalcConstellationIndex(currentArea, targetStageData.StageNum);

				// ステージ作る
				var sphere = StageDataUtil.CreateStageSphere(targetStageData, constellationRoots[constellationIndex]);
				// Keyed by StageNum, so a duplicate StageNum makes Dictionary.Add throw.
				StageSphereList.Add(stageData.StageNum, sphere);

				// A cleared-stage parameter, when present, decides the current sphere; otherwise
				// the limit stage decides it.
				if (clearedStageData == null)
				{
					if (limitStage == targetStageData.StageNum)
					{
						CurrentStageSphere = sphere.gameObject;
					}
				}
				else
				{
					if (clearedStageData.StageNum == targetStageData.StageNum)
					{
						CurrentStageSphere = sphere.gameObject;
					}
				}
				StageLine link = null;
				// ステージをつなぐスプライトを作る
				if (preObj != null)
				{
					link = ShanghaiTools.CreateFromResourcePrefabInParent<StageLine>("Prefabs/UI/StageSelect/StageLine",
						constellationRoots[constellationIndex]);
					link.From = preObj.transform;
					link.To = sphere.gameObject.transform;
					linkSpriteList.Add(link);
				}

				if (isSphereDirection)
				{
					// Example: with limit stage 12, sphere 11 becomes From (null if it is not a
					// ClearStageSphere) and sphere 12 becomes To, with the line that ends at it.
					if (limitStage - 1 == targetStageData.StageNum)
					{
						sphereDirection.From = sphere as ClearStageSphere;
					}
					
					if (limitStage == targetStageData.StageNum)
					{
						sphereDirection.To = sphere;
						sphereDirection.Line = link;
					}
				}

				sphereCount++;

				// The 1-based count is padded to four digits, so the third sphere reads
				// stage_select_number_0003.
				sphere.transform.position = resultStagePosition.Get("stage_select_number_" + sphereCount.ToString("D4")).transform.position;
				preObj = sphere.gameObject;

				// Counts by the original row's isCleared, not by the invisible variant's.
				if (stageData.isCleared)
				{
					clearCount++;
				}
			}

			// The position prefab is only a lookup source and is removed once the spheres are
			// placed.
			Destroy(resultStagePosition.gameObject);
			CalculateFriendIconPosition();
			panel.Refresh();
		}

		/// <summary>
		/// Gets two candidate icon spots from each sphere's neighbours and keeps the one farther
		/// from every other sphere; on a tie, the second candidate is kept.
		/// </summary>
		public void CalculateFriendIconPosition()
		{
			if (StageSphereList == null || StageSphereList.Count == 0)
			{
				return;
			}

			foreach (var data in StageSphereList)
			{
				var stageSphere = data.Value;

				GameObject prev = null;
				GameObject next = null;
				var currentStageNum = stageSphere.StageData.StageNum;

				if (StageSphereList.ContainsKey(currentStageNum - 1))
				{
					prev = StageSphereList[currentStageNum - 1].gameObject;
				}

				if (StageSphereList.ContainsKey(currentStageNum + 1))
				{
					next = StageSphereList[currentStageNum + 1].gameObject;
				}

				var iconPositions = AvatarSpriteManager.CalculateIconPosition(prev, stageSphere.gameObject, next);

				var firstDistance = CalculateMostNearIconDistance(iconPositions[0], stageSphere);
				var secondDistance = CalculateMostNearIconDistance(iconPositions[1], stageSphere);

				var target = firstDistance > secondDistance ? iconPositions[0] : iconPositions[1];

				stageSphere.SetFriendIconPosition(target);
			}
		}

		/// <summary>
		/// 指定位置から一番近いアイコンまでの距離を求める
		/// </summary>
		/// <param name="orient"></param>
		/// <param name="without">除去オブジェクト</param>
		/// <returns></returns>
		protected float CalculateMostNearIconDistance(Vector3 orient, StageSphereBase without)
		{
			// Returns 0 when there are no spheres, and float.MaxValue when only the excluded
			// sphere exists.
			if (StageSphereList == null || StageSphereList.Count == 0)
			{
				return 0;
			}

			var distance = float.MaxValue;
			foreach (var data in StageSphereList)
			{
				if (data.Value.Equals(without))
				{
					continue;
				}

				var result = Vector3.Distance(orient, data.Value.transform.position);
				//もし最小になったら
				if (result < distance)
				{
					distance = result;
				}
			}

			return distance;
		}

		public void MakeFriendIcons(bool isHard)
		{
			var csvManager = CommonManager.GetInstance().GetOptionManager<DataManager>();
			// Without a friend list, this fetches one and calls itself again on success; a failure
			// is only logged.
			if (csvManager.FriendList == null)
			{
				csvManager.UpdateAllFriendInfo(() =>
				{
					MakeFriendIcons(isHard);
				},
					(MFResponseCode code) =>
				{
					DeviceConsole.Log("-SH-:UpdateAllFriendInfo Failed:" + code);
				});
				return;
			}
			
			var areaList = csvManager.FriendList.list;
			
			foreach (var friendData in areaList)
			{
				if (friendData == null)
				{
					continue;
				}
				
				// max_area is compared as 1-based against the zero-based constellation index of
				// the current area.
				if (StageDataUtil.GetConstellationIndex(csvManager.ShStatus.CurrentArea) == friendData.max_area - 1 &&
				    StageSphereList.ContainsKey(friendData.max_stage)
				   )
				{
					StageSphereList[friendData.max_stage].AddFriendIcon(friendData, this.gameObject);
				}
			}
		}

		/// <summary>
		/// ステージ表示位置を格納するObjectを生成
		/// </summary>
		/// <returns></returns>
		private GameObject CreateStagePositionObject()
		{
			var playerStatus = UserDataUtil.GetShanghaiStatus();
			var isHard = CommonManager.GetInstance().IsHard;

			var area = isHard ? playerStatus.CurrentAreaHard : playerStatus.CurrentArea;
			var constellationIndex = StageDataUtil.GetConstellationIndex(area);
			// Example: constellation index 0 loads stage_position_area01.
			var prefabPath = string.Format("Prefabs/UI/StageSelect/stage_position_area{0:D2}", constellationIndex + 1);

			return ShanghaiTools.CreateFromResourcePrefabInParent(prefabPath, stagePositionRoot);
		}

		/// <summary>
		/// ステージ表示状況を更新
		/// </summary>
		private void UpdateSphereView()
		{
			var commonManager = CommonManager.GetInstance();
			var csvManager = UserDataUtil.GetDataManager();
			var isHard = commonManager.IsHard;

			// Refreshed before IsAreaClear reads the current stage values.
			csvManager.UpdateCurrentStage();
			var isAreaClear = IsAreaClear(isHard);

			var originalStageList = csvManager.GetCurrentZodiacStageDataList(false);
			var invisibleStageList = csvManager.GetCurrentZodiacStageDataList(true);
			
			foreach (var stageData in originalStageList)
			{
				var targetStageData = stageData;
				
				if(invisibleStageList != null && invisibleStageList.Count > 0)
				{
					StageDataColumn tmp = null;
					foreach(var invisibleStageData in invisibleStageList)
					{
						if (invisibleStageData.StageNum == stageData.StageNum)
						{
							tmp = invisibleStageData;
						}
					}
					
					if(tmp != null)
						targetStageData = tmp;
				}
				
				// The target's StageNum equals the original's, because the swap requires a match.
				StageSphereList[targetStageData.StageNum].StageData = targetStageData;

				if (targetStageData.isCurrent && !isAreaClear)
				{
					this.goTouchHere.SetPosition(StageSphereList[targetStageData.StageNum].transform.localPosition);
					this.goTouchHere.gameObject.SetActive(true);
					// Example: stages 1 and 2 show the Touch sprite, and stage 3 onward shows
					// Arrow.
					this.goTouchHere.ChangeSprite(targetStageData.StageNum < 3 ? StageSelectMapArrow.ArrowMode.Touch : StageSelectMapArrow.ArrowMode.Arrow);
				}
			}

			foreach (var l in linkSpriteList)
			{
				var sphere = l.From.GetComponent<StageSphereBase>();
				if (sphere == null)
				{
					continue;
				}

				// A line is lit when the stage it starts from is cleared.
				if (sphere.StageData.isCleared)
				{
					l.EnableLight();
				}
				else
				{
					l.DisableLight();
				}
			}
			
			var status = UserDataUtil.GetShanghaiStatus();
			//完全エリアクリアしていてかつ次エリアが開放されていないときだけ表示する
			if (IsAreaClear(isHard) && status.CurrentArea != StageDataUtil.GetLatestArea())
			{
				// Last() takes the final enumerated entry, which is placed at the last sphere
				// created.
				this.goTouchHere.SetPosition(StageSphereList.Last().Value.transform.localPosition);
				this.goTouchHere.gameObject.SetActive(true);
				this.goTouchHere.ChangeSprite(StageSelectMapArrow.ArrowMode.NextArea);
			}
		}

		/// <summary>
		/// 星座演出
		/// </summary>
		private void InitSphereDirection()
		{
			// Example: with 10 stages cleared, the index is taken for stage 11.
			int currentConstellationIndex = StageDataUtil.GetConstellationIndex(clearCount + 1);
			
			if (isSphereDirection)
			{
				sphereDirection.Init();
				sphereDirection.Play();
				this.touchBlocker.SetEnable(true);
				
				//星座移動演出だったら
				if (IsConstellationDirection())
				{
					InitNextConstellationSphereDirection(currentConstellationIndex);
				}
			}
			
			// OnFinish is assigned even when no animation was played.
			sphereDirection.OnFinish = () =>
			{
				FinishSphereDirection(currentConstellationIndex);
				SetCullingStart();
			};
		}
		
		/// <summary>
		/// 再生前に次の星座の演出用に星座のアルファ値無
		/// </summary>
		/// <param name="currentConstellationIndex"></param>
		private void InitNextConstellationSphereDirection(int currentConstellationIndex)
		{
			sphereDirection.SetBeforeToSphereAlpha(DISABLE_OBJECT_ALPHA);
			var mapManager = NGUITools.FindInParents<StageSelectMapManager>(this.gameObject);
			mapManager.InitNextConstellationBgAnimation(currentConstellationIndex);
		}

		/// <summary>
		/// すべての星座演出が終わったらの演出
		/// </summary>
		/// <param name="currentConstellationIndex"></param>
		private void FinishSphereDirection(int currentConstellationIndex)
		{
			this.touchBlocker.SetEnable(false);
			this.goTouchHere.gameObject.SetActive(true);

			bool isFinishTutorial = PlayerPrefsManager.IsFinishTutorial(PlayerPrefsManager.TutorialType.Cleared);
			if (!isFinishTutorial)
			{
				var t = this.GetComponent<TutorialCleared>();
				t.DisableCollider();
			}
			
			if (IsConstellationDirection())
			{
				var mapManager = NGUITools.FindInParents<StageSelectMapManager>(this.gameObject);
				mapManager.PlayConstellationBgAnimation(currentConstellationIndex);
				var tweenAlpha = this.constellationRoots[currentConstellationIndex].GetComponent<TweenAlpha>();
				tweenAlpha.enabled = true;
			}
		}

		/// <summary>
		/// 進行状況にあわせて星座の背景の色を変更
		/// </summary>
		/// <param name="constellationIndex"></param>
		private void ChangeConstellationColor(int constellationIndex)
		{
			for (int i = 0; i < this.constellationRoots.Length; i++)
			{
				// Only constellations after the given index are dimmed. Example: index 2 with six
				// roots sets roots 3, 4 and 5 to alpha 0.3.
				if (constellationIndex >= i)
				{
					continue;
				}

				var sprite = constellationRoots[i].GetComponent<UISprite>();
				sprite.alpha = DISABLE_OBJECT_ALPHA;
			}
			var mapManager = NGUITools.FindInParents<StageSelectMapManager>(this.gameObject);
			mapManager.SetInvisibleBorder(constellationIndex, IsConstellationDirection());
		}

		public void Fade(bool isHard, bool isIn, bool isFade = true)
		{
			IsFade = isFade;
			int constellationIndex = StageDataUtil.GetConstellationIndex(clearCount + 1);
			
			if(isFade)
			{
				// IsFade is reset in the fade's completion callback; without a fade, alpha is set
				// at once and IsFade stays false.
				this.Fade(isIn ? 1.0f : 0.0f, 1.0f, 0.0f, () =>
				          {
					IsFade = false;	
				});
			}
			else
			{
				alpha = isIn ? 1.0f : 0.0f;
			}
			
			//フェードインするタイミングだったら
			if (isIn)
			{
				ChangeConstellationColor(constellationIndex);
			}
		}
		
		private bool IsAreaClear(bool isHard)
		{
			var dataManager = UserDataUtil.GetDataManager();

			//ステージ演出を動かすかどうかは密結合でユーザーデータにこの場合はMAXにしている
			var limitStage = isHard ? dataManager.CurrentHardStage : dataManager.CurrentStage;
			// A limit stage of -1 marks the whole area as cleared.
			var isAreaClear = limitStage == -1;

			return isAreaClear;
		}
		
		/// <summary>
		///エリア終わり、星座移動演出再生中
		/// </summary>
		private bool IsConstellationDirection()
		{
			int currentConstellationIndex = StageDataUtil.GetConstellationIndex(clearCount + 1);
			// True only while the clear animation runs, clearCount marks a boss stage and the
			// index is not 5.
			return isSphereDirection && 
				StageDataUtil.IsBossStage(clearCount) && 
				currentConstellationIndex != 5;
		}
		
		private void OnCulling()
		{
			var camPos = cam.transform.localPosition;
			// Skips the pass when neither camera position nor orthographic size has changed.
			if (VectorExtension.Equal(camPos, this.prevCamPos, false) && this.prevOrthSize == this.cam.orthographicSize)
			{
				return;
			}
			
			// The view box is 1280 by 720 scaled by orthographic size, padded 256 on each side and
			// shifted by the panel. Example: size 1 with the camera and panel at the origin gives
			// x from -896 to 896 and y from -616 to 616.
			var height = 720 * this.cam.orthographicSize;
			var width = 1280 * this.cam.orthographicSize;
			var parentPos = this.targetPanel.transform.localPosition;

			float view = 256;

			var autoLeft    = camPos.x - width * 0.5f - view - parentPos.x;
			var autoRight   = camPos.x + width * 0.5f + view - parentPos.x;
			var autoUp      = camPos.y + height * 0.5f + view - parentPos.y;
			var autoDown    = camPos.y - height * 0.5f - view - parentPos.y;
			int displayCount = 0;

			foreach (var s in StageSphereList.Values)
			{
				var pos = s.transform.localPosition;
				if (pos.x >= autoLeft && pos.x <= autoRight && pos.y >= autoDown && pos.y <= autoUp)
				{
					s.gameObject.SetActive(true);
					// The index of each visible sphere is stored, so the loop below shows line i
					// exactly when its starting sphere i is visible.
					showList.Add(displayCount);
				}
				else
				{
					s.gameObject.SetActive(false);
				}

				displayCount++;
			}

			for (int i = 0; i < linkSpriteList.Count; i++)
			{
				if (showList.Contains(i))
				{
					linkSpriteList[i].gameObject.SetActive(true);
				}
				else
				{
					linkSpriteList[i].gameObject.SetActive(false);
				}
 			}
			showList.Clear();
			this.prevCamPos = camPos;
			this.prevOrthSize = this.cam.orthographicSize;
		}

		private void Update()
		{
			if (isInitFinish && isCulling)
			{
				OnCulling();
			}
		}
		
		private void SetCullingStart()
		{
			isCulling = true;
		}
	}
}
