/*
 * Fills debug labels for the tile puzzle: tile counts, deadlock state, the pressed tile's hint
 * info, and a depth filter that hides tiles above a chosen z level. It finds the scene in Start
 * and reads the manager and tile list through it. The On… methods update labels and tile flags
 * when called.
 */
using UnityEngine;
using System.Collections.Generic;
using ShanghaiLib;

namespace Obnedor
{
	public class ShanghaiDebugManager : MonoBehaviour
	{
		private ShanghaiSceneBase		sceneBase;
		
		[SerializeField] UILabel seltaroCountLabel;
		[SerializeField] UILabel selectSeltaroInfoLabel;
		[SerializeField] UILabel deadLockLabel;
		[SerializeField] UILabel seltaroDepthLabel;
		[SerializeField] UILabel debugHintLabel;
		
		bool enableReserveDebug = false;
		
		int seltaroDepth = -1;
		int seltaroDepthMax = -1;
		
		bool reserveDisplay = true;

		private ShanghaiManager	sm
		{
			get
			{
				return sceneBase.sm;
			}
		}
		
		private ShanghaiSceneManager ssm
		{
			get
			{
				return sceneBase as ShanghaiSceneManager;
			}
		}
		
		private List<SeltaroDisplayObject>	hdoList
		{
			get
			{
				return sceneBase.hdoList;
			}
		}
		
		// Use this for initialization
		void Start()
		{
			sceneBase = ShanghaiTools.FindObject<ShanghaiSceneBase>();
			if (sceneBase == null) { return; }

			debugHintLabel.text = "HintMax:Enable";
		}
		
		// Update is called once per frame
		void Update()
		{
		}

		void OnNewHDOList(List<SeltaroDisplayObject> hdoList)
		{
			ResetSeltaroDepth();
		}
		
		void OnSelectSeltaroBegin(SeltaroDisplayObject seltaro)
		{
		}
		
		bool OnPress(SeltaroDisplayObject seltaro)
		{
			string debugInfo = sm.hint.GetSeltaroDebugInfo(seltaro.seltaroObject);
			debugInfo += ":" + seltaro.seltaroObject.ToString();
			selectSeltaroInfoLabel.text = debugInfo;
			return true;
		}
		
		void OnSelectSeltaroEnd(SeltaroDisplayObject seltaro)
		{
			UpdateDebugInfo();
		}
		
		#region Debug info
		void UpdateDebugInfo()
		{
			// Shows the number of alive tiles over all display objects, as in 牌数:12 / 144.
			seltaroCountLabel.text = string.Format("牌数:{0} / {1}", sm.getAliveSeltaroCount(), hdoList.Count);
			
			// None gives a fixed message; any other result shows the hint's deadlock text in red,
			// with one trailing newline removed.
			DeadlockType deadlockType = sm.hint.DeadlockCheck();
			string deadlockMessage = string.Empty;
			if (deadlockType == DeadlockType.None)
			{
				deadlockMessage = "[4444ff]手詰まりではない[-]";
			}
			else
			{
				deadlockMessage = string.Format("[ff0000]{0}[-]", NormalizeMessage(sm.hint.deadlockMessage));
			}
			deadLockLabel.text = deadlockMessage;
		}
		
		string NormalizeMessage(string mes)
		{
			if(mes.EndsWith("\n"))
			{
				mes = mes.Substring(0, mes.Length-1);
			}
			return mes;
		}
		#endregion

		void OnRetryStage()
		{
			UpdateDebugInfo();
		}
		
		#region Seltaro depth
		void ResetSeltaroDepth()
		{
			// -1 means no filter. The maximum becomes the highest z among all tiles, or stays -1
			// when the list is empty.
			seltaroDepth = -1;
			seltaroDepthMax = -1;
			hdoList.ForEach(x => {
				if (x.seltaroObject.z > seltaroDepthMax)
				{
					seltaroDepthMax = x.seltaroObject.z;
				}
			});
			UpdateSeltaroDepth();
		}
		#endregion

		#region Debug menu
		public void OnShowReserveSeltaro()
		{
			enableReserveDebug = !enableReserveDebug;
			UpdateReserveSeltaro();
		}
		
		void UpdateReserveSeltaro()
		{
			hdoList.ForEach(x => {
				// Reserve marks need both enableReserveDebug and reserveDisplay; stacking marks
				// need only enableReserveDebug.
				x.isReserveSeltaro = enableReserveDebug && reserveDisplay && sm.hint.IsReserveSeltaro(x);
				x.isStackingSeltaro = enableReserveDebug && sm.hint.IsStackingSeltaro(x);
			});
		}
		
		public void OnUndo()
		{
			// Undo exists only on ShanghaiSceneManager, so other scene types ignore the request.
			if (ssm == null)
			{
				return;
			}
			ssm.Debug_Undo();
			UpdateDebugInfo();
			UpdateReserveSeltaro();
		}
		
		public void OnDepthControlUp()
		{
			seltaroDepth++;
			UpdateSeltaroDepth();
		}

		public void OnDepthControlDown()
		{
			seltaroDepth--;
			UpdateSeltaroDepth();
		}
		
		void UpdateSeltaroDepth()
		{
			// The depth is clamped to -1..seltaroDepthMax. At -1 every alive tile shows; otherwise
			// only tiles with z up to the depth show. Example with max 3: Up from 3 stays at 3,
			// and Down from -1 stays at -1. Tiles that are no longer alive are left untouched.
			seltaroDepth = Mathf.Clamp(seltaroDepth, -1, seltaroDepthMax);
			hdoList.ForEach(x => {
				if(x.seltaroObject.isAlive)
				{
					x.Debug_SetVisible(seltaroDepth == -1 || x.seltaroObject.z <= seltaroDepth);
				}
			});
			string label = seltaroDepth.ToString();
			if (seltaroDepth == -1)
			{
				label = "全て";
			}
			seltaroDepthLabel.text = label;
			
		}
		
		public void OnToggleReserveDisplay()
		{
			reserveDisplay = !reserveDisplay;
			UpdateReserveSeltaro();
		}
		
		public void OnToggleDebugHint()
		{
			bool isChange = sm.hint.ToggleDebugHint();
			// The label reads Disable when ToggleDebugHint returns true and Enable otherwise,
			// matching the Enable text set in Start.
			debugHintLabel.text = "HintMax:" + (isChange ? "Disable" : "Enable");
		}
		#endregion
	}
}
