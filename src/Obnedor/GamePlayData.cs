/*
 * Groups per-mode play counters: one StagePlayData record each for normal and hard constellation
 * play, and a SurvivalPlayData record holding a best floor. Each class converts itself to and from
 * a string-keyed dictionary for saving. GamePlayData nests the two constellation dictionaries
 * under their own keys.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using MiniJSON;
using Obnedor.UniLib;
using ShanghaiLib;

namespace Obnedor
{
	[Serializable]
	public class GamePlayData
	{
		[SerializeField]
		StagePlayData _constellation = null;
		[SerializeField]
		StagePlayData _constellationHard = null;
		[SerializeField]
		SurvivalPlayData _survival = null;

		public StagePlayData Constellation{ get { return _constellation; } }
		public StagePlayData ConstellationHard { get { return _constellationHard; } }
		public SurvivalPlayData Survival { get { return _survival; } }

		public GamePlayData()
		{
			_constellation = new StagePlayData();
			_constellationHard = new StagePlayData();
			_survival = new SurvivalPlayData ();
		}
			
		public Dictionary<string, object> GetDictionary()
		{
			return new Dictionary<string, object>
			{
				{ "Constellation" , Constellation.GetDictionary() },
				{ "ConstellationHard" , ConstellationHard.GetDictionary() },
			};
		}
		/// <summary>
		/// Returns false for null or empty input; a missing key throws inside the try, is logged
		/// and also returns false. Constellation may already be updated when the hard entry fails,
		/// so a false result can mean a partial load.
		/// </summary>
		public bool SetDictionary(Dictionary<string, object> dic)
		{
			if (dic == null || dic.Count == 0)
			{
				return false;
			}
				
			var result = true;
			try
			{
				result &= Constellation.SetDictionary(dic["Constellation"].ToSimpleDictionary());
				result &= ConstellationHard.SetDictionary(dic["ConstellationHard"].ToSimpleDictionary());
			}
			catch(Exception exception)
			{				
				Debug.LogError(exception.Message);
				result = false;
			}
			return result;
		}

		[Serializable]
		public class StagePlayData
		{
			public int DeadlockGiveUpAndNoUseItemCount;	// 広告表示のために必要なのもで保存するデータ
			public int RetryCount;

			public StagePlayData()
			{
				Reset();
			}
			/// <summary>
			/// Called by the constructor, so a new record starts with both counters at 0.
			/// </summary>
			public void Reset()
			{
				DeadlockGiveUpAndNoUseItemCount = 0;
				RetryCount = 0;
			}

			public Dictionary<string, object> GetDictionary()
			{
				return new Dictionary<string, object>
				{
					{ "DeadlockGiveUpAndNoUseItemCount" , DeadlockGiveUpAndNoUseItemCount },
					{ "RetryCount" , RetryCount },
				};
			}
			/// <summary>
			/// Needs the DeadlockGiveUpAndNoUseItemCount key; when it is missing, the error is
			/// logged, false is returned and the field keeps its value.
			/// </summary>
			public bool SetDictionary(Dictionary<string, object> dic)
			{
				if (dic == null || dic.Count == 0)
				{
					return false;
				}
					
				try
				{
					DeadlockGiveUpAndNoUseItemCount = dic["DeadlockGiveUpAndNoUseItemCount"].ToInt(0);
				}
				catch(Exception exception)
				{
					Debug.LogError(exception.Message);
					return false;
				}
				return true;
			}
		}

		[Serializable]
		public class SurvivalPlayData
		{
			public int BestFloor;

			public SurvivalPlayData()
			{
				Reset();
			}
			public void Reset()
			{
				// Reset is also called by the constructor and sets the starting value of 15.
				BestFloor = 15;
			}

			public Dictionary<string, object> GetDictionary()
			{
				return new Dictionary<string, object>
				{
					{ "BestFloor" , BestFloor },
				};
			}
			/// <summary>
			/// Follows the same contract as StagePlayData.SetDictionary, keyed by BestFloor.
			/// </summary>
			public bool SetDictionary(Dictionary<string, object> dic)
			{
				if (dic == null || dic.Count == 0)
				{
					return false;
				}

				try
				{
					BestFloor = dic["BestFloor"].ToInt(0);
				}
				catch(Exception exception)
				{
					Debug.LogError(exception.Message);
					return false;
				}
				return true;
			}
		}
	}

}
