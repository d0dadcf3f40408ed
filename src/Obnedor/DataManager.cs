/*
 * Holds the game's loaded save data and its server-fetched state behind one manager that is
 * reached through CommonManager. OnInit checks the persistent data folder, builds the stage data
 * manager, loads SaveDataInfo and copies its seed and play sections into working objects; the
 * Write methods copy those objects back before each section is serialized. Stage queries are
 * passed on to StageDataManager, and the constellation continue members pick the hard or normal
 * slot from CommonManager.IsHard at each call. The Send and Update methods show an indicator with
 * a timeout retry, call a CommunicationUtil endpoint, replace a cached object when parsing
 * succeeds, and route failures through PopupUtil error popups.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.IO;

namespace Obnedor
{
	public class DataManager : ManagerBase 
	{
		/// <summary>
		/// Starts with a slash because IsExistOldSaveFile appends it directly to
		/// Application.persistentDataPath, giving persistentDataPath + "/savedata.dat".
		/// </summary>
		public const string	OldSaveDataPath				= "/savedata.dat";
		public const string StageDataScriptableObjectRootPath = "Param/";

		/// <summary>
		/// OnInit replaces this with a new GamePlayData filled from the loaded save, so any value
		/// assigned in the inspector is overwritten at init.
		/// </summary>
		[SerializeField] private GamePlayData _playData;

		/// <summary>
		/// Filled lazily by the commonManager property; read that property rather than this field,
		/// which is null until the first access.
		/// </summary>
		private CommonManager _commonManager;

		/// <summary>
		/// プロパティ.セーブファイルのパスとハンドラ辞書
		/// </summary>
		public readonly Dictionary<SELECTED_AREA, string> dataName = new Dictionary<SELECTED_AREA, string>
		{
			{ SELECTED_AREA.MOUSE,		"AreaData1" },
			{ SELECTED_AREA.COW,		"AreaData2" },
			{ SELECTED_AREA.TIGER,		"AreaData3" },
			{ SELECTED_AREA.RABBIT,		"AreaData4" },
			{ SELECTED_AREA.DRAGON,		"AreaData5" },
			{ SELECTED_AREA.SNAKE,		"AreaData6" },
			{ SELECTED_AREA.HORSE,		"AreaData7" },
			{ SELECTED_AREA.SHEEP,		"AreaData8" },
			{ SELECTED_AREA.MONKEY,		"AreaData9" },
			{ SELECTED_AREA.CHICKEN,	"AreaData10" },
			{ SELECTED_AREA.DOG,		"AreaData11" },
			{ SELECTED_AREA.WILDBOAR,	"AreaData12" },
			{ SELECTED_AREA.ARGO,		"AreaData13" },
			{ SELECTED_AREA.NEW_DRAGON,	"AreaData14" }
		};

		/// <summary>
		/// Covers the same fourteen areas as dataName, in the same order, mapped to boss save names
		/// numbered 1 to 14.
		/// </summary>
		public readonly Dictionary<SELECTED_AREA, string> dataNameBoss = new Dictionary<SELECTED_AREA, string>
		{
			{ SELECTED_AREA.MOUSE,		"BossData1" },
			{ SELECTED_AREA.COW,		"BossData2" },
			{ SELECTED_AREA.TIGER,		"BossData3" },
			{ SELECTED_AREA.RABBIT,		"BossData4" },
			{ SELECTED_AREA.DRAGON,		"BossData5" },
			{ SELECTED_AREA.SNAKE,		"BossData6" },
			{ SELECTED_AREA.HORSE,		"BossData7" },
			{ SELECTED_AREA.SHEEP,		"BossData8" },
			{ SELECTED_AREA.MONKEY,		"BossData9" },
			{ SELECTED_AREA.CHICKEN,	"BossData10" },
			{ SELECTED_AREA.DOG,		"BossData11" },
			{ SELECTED_AREA.WILDBOAR,	"BossData12" },
			{ SELECTED_AREA.ARGO,		"BossData13" },
			{ SELECTED_AREA.NEW_DRAGON,	"BossData14" }
		};

		/// <summary>
		/// プロパティ.セーブファイルのパスとハンドラ辞書Speed
		/// </summary>
		public readonly string[] dataNameSpeedSH =
			new string[]{ "speedsh_map_mini", "speedsh_map_normal", "speedsh_map_max" };

		/// <summary>
		/// Nothing is set up here; the stage manager, save data and working copies are all created
		/// in OnInit.
		/// </summary>
		public DataManager()
		{
		}

		/// <summary>
		/// The getter returns true, so every SerializeAndWriteSaveDataInfo call in this class
		/// passes true.
		/// </summary>
		public static bool IsSaveDataJamming
		{
			get
			{
				return true;
			}
			set
			{
			}
		}

		/// <summary>
		/// プロパティ.現在選択しているステージ
		/// </summary>
		public int CurrentStage
		{
			get
			{
				// Reads through stageDataManager, which exists only after OnInit has run; reading
				// this earlier throws NullReferenceException.
				return this.stageDataManager.CurrentStage;
			}
		}

		public int CurrentHardStage
		{
			get
			{
				// Same dependency on OnInit as CurrentStage, but reads the hard-mode stage.
				return this.stageDataManager.CurrentHardStage;
			}
		}

		// BGMのボリューム
		public float BgmVolume { get; private set; }

		// SEのボリューム
		public float SeVolume { get; private set; }

		/// <summary>
		/// プロパティ.ステージデータ
		/// </summary>
		public Dictionary<string, StageData> StageDatas
		{
			get
			{
				return this.stageDataManager.StageDatas;
			}
		}

		/// <summary>
		/// Created once in the first OnInit from this manager and ShStatus; the null check there
		/// keeps the same instance if OnInit runs again.
		/// </summary>
		public StageDataManager stageDataManager { get; private set; }

		/// <summary>
		/// アップセル向けデータ
		/// </summary>
		/// <value>The payment data.</value>
		public UnlockItemDataObject PaymentData{ get; private set; }

		/// <summary>
		/// シャンハイステータス
		/// </summary>
		/// <value>The sh status.</value>
		public ShanghaiStatus ShStatus{ get; private set; }

		/// <summary>
		/// 目立たせたいメインの情報
		/// </summary>
		/// <value>The main news.</value>
		public MainNews MainNews{ get; set; }

		/// <summary>
		/// セーブデータ
		/// </summary>
		/// <value>The save data.</value>
		public SaveDataInfo SaveData{ get; private set; }

		public Dictionary<string, object> ContinueJson
		{
			get
			{
				// The slot is chosen from IsHard at each access, so a value stored while IsHard is
				// true is read back only while IsHard is still true; switching modes shows the
				// other slot's data.
				return commonManager.IsHard ? SaveData.ContinueConstellationHard.Data : SaveData.ContinueConstellation.Data;
			}
			set
			{
				if(commonManager.IsHard)
				{
					SaveData.ContinueConstellationHard.Data = value;
				}
				else
				{
					SaveData.ContinueConstellation.Data = value;
				}
			}
		}

		/// <summary>
		/// Unlike ContinueJson, the blackhole, survival and speed continue properties each map to
		/// one fixed save slot, whatever the mode.
		/// </summary>
		public Dictionary<string, object> ContinueBHJson
		{
			get
			{
				return SaveData.ContinueBlackhole.Data;
			}
			set
			{
				SaveData.ContinueBlackhole.Data = value;
			}
		}

		public Dictionary<string, object> ContinueSurvivalJson
		{
			get
			{
				return SaveData.ContinueSurvival.Data;
			}
			set
			{
				SaveData.ContinueSurvival.Data = value;
			}
		}

		public Dictionary<string, object> ContinueSpeedJson
		{
			get
			{
				return SaveData.ContinueSpeed.Data;
			}
			set
			{
				SaveData.ContinueSpeed.Data = value;
			}
		}

		public RandomSeedData SeedData { get; private set; }
		/// <summary>
		/// Exposes the field that OnInit replaces, so a reference taken before a later OnInit keeps
		/// pointing at the old object.
		/// </summary>
		public GamePlayData   PlayData { get { return _playData; } }

		/// <summary>
		///  自分のライブラリ情報
		/// </summary>
		/// <value>The friend info.</value>
		public FriendInfo FriendInfo { get; private set; }

		/// <summary>
		///  見た目アイテム一覧
		/// </summary>
		/// <value>The icon item list.</value>
		public IconItemList IconItemList { get; private set; }

		/// <summary>
		///  ライブラリ一覧
		/// </summary>
		/// <value>The friend list.</value>
		public FriendList FriendList { get; private set; }

		/// <summary>
		/// フレンド招待を行なったリスト
		/// </summary>
		/// <value>The friend inviteList.</value>
		public InviteList InviteList { get; private set; }

		/// <summary>
		/// イベント一覧
		/// </summary>
		public Event2List EventList { get; private set; }

		/// <summary>
		/// イベントの状態
		/// </summary>
		public Event2Status EventStatus { get; private set; }
		
		/// <summary>
		/// イベントのランキング
		/// </summary>
		public Event2Ranking EventRanking { get; private set; }
	
		/// <summary>
		/// 色データ
		/// </summary>
		public ColorData ColorData { get; private set; }

		/// <summary>
		/// ヒント設定データ
		/// </summary>
		public HintSettingData HintSettingData{ get; private set; }


		/// <summary>
		/// シーンに依存せずデータがアクセスできるように、CommonManagerを使う。
		/// </summary>
		/// <value>The date manager.</value>
		protected CommonManager commonManager
		{
			get
			{
				// If GetInstance returns null, the cache stays empty and the lookup is tried again
				// on the next access.
				if(this._commonManager == null)
				{
					this._commonManager = CommonManager.GetInstance();
				}
				return _commonManager;
			}
		}
		/// <summary>
		/// OnInit resets this to "0.0.0", so a value set through SetPrevAppVer before OnInit is
		/// lost.
		/// </summary>
		public string PrevAppVer { get; private set; }
		public void SetPrevAppVer(string appver)
		{
			this.PrevAppVer = appver;
		}

		/// <summary>
		/// Decided in OnInit before SaveData.Load runs, so it reflects the folder as it was when
		/// OnInit started.
		/// </summary>
		public bool isAlreadyExistsSaveFileInBoot { get; private set;}

		protected override void OnInit()
		{
			this.PrevAppVer = "0.0.0";
			this.isAlreadyExistsSaveFileInBoot = false;
			// When the folder does not exist, the flag keeps the false set just above.
			if(Directory.Exists(Application.persistentDataPath))
			{
				string[] files = Directory.GetFiles(Application.persistentDataPath);
				// Any file counts, not only save files; Directory.GetFiles with no search option
				// lists only the top folder, so files in subfolders are ignored.
				this.isAlreadyExistsSaveFileInBoot = (files != null && files.Length > 0);
			}

			// ShStatus must exist before the stage manager is made, because MakeManager receives
			// it; an existing status is kept across repeated OnInit calls.
			if(this.ShStatus == null)
			{
				this.ShStatus = new ShanghaiStatus();
			}
			if(this.stageDataManager == null)
			{
				this.stageDataManager = StageDataManager.MakeManager(this, this.ShStatus);
				this.stageDataManager.InitStageData();
			}
			// Unlike ShStatus and the stage manager, the save data is rebuilt and reloaded from
			// disk on every OnInit.
			this.SaveData = new SaveDataInfo ();
			this.SaveData.Load ();

			// SeedData and PlayData are working objects filled from the loaded dictionaries;
			// WriteSaveDataSeedData and WriteSaveDataPlayData copy them back before writing.
			SeedData = new RandomSeedData();
			SeedData.SetDictionary( SaveData.SeedData.Data );

			// Assigned through the field because PlayData has only a getter.
			_playData = new GamePlayData();
			this.PlayData.SetDictionary( SaveData.PlayData.Data );

			// Resources.Load returns null when no asset of that type exists at the path, so
			// ColorData and HintSettingData can be null.
			this.ColorData = Resources.Load<ColorData> ("Data/ColorData");
			this.HintSettingData = Resources.Load<HintSettingData> ("Data/HintSettingData");
		
			// Event status and ranking restart as empty objects, while EventList keeps any earlier
			// value until a later call replaces or clears it.
			this.EventStatus = new Event2Status();
			this.EventRanking = new Event2Ranking();
		}

		public OptionManager systemSaveData
		{
			get
			{
				// Returns the OptionManager singleton, not data held by this manager.
				return OptionManager.Instance;
			}
		}

		public static DataManager GetDataManager()
		{
			// Lets code without a reference find this manager through the CommonManager instance.
			return CommonManager.GetInstance().GetOptionManager<DataManager>();
		}

		
		/// <summary>
		/// ステージ削除時のみ初期化メソッド
		/// </summary>
		public void InitStagaDataForStageDelete()
		{
			this.stageDataManager.InitStagaDataForStageDelete();
		}

		/// <summary>
		/// 引き継ぎ時のステージ進捗状態の初期化メソッド
		/// </summary>
		public void InitStageDataForHandOver()
		{
			this.stageDataManager.InitStageDataForHandOver();
		}

		/// <summary>
		/// 引き継ぎ時のライブラリ情報の初期化メソッド
		/// </summary>
		public void InitFriendInfoForHandOver()
		{
			// The friend caches stay null until UpdateAllFriendInfo or a single Send call refills
			// them; SendFriendInfo with "set" reads FriendInfo fields and throws
			// NullReferenceException while it is null.
			FriendInfo = null;
			FriendList = null;
			IconItemList = null;
		}

		/// <summary>
		/// 引き継ぎ時のイベント情報の初期化メソッド
		/// </summary>
		public void InitEventDataForHandOver()
		{
			EventList = null;
			// EventList becomes null, but EventRanking keeps its object and only drops its cached
			// ranking data, so readers of EventRanking do not meet null.
			EventRanking.DeleteRankingDataAll();//ランキング情報をキャッシュから削除
		}

		/// <summary>
		/// Writes the save data constellation continue data.
		/// </summary>
		public void WriteSaveDataConstellationContinueData()
		{
			// Picks the slot from IsHard at call time; the mode must match the one active when
			// ContinueJson was set, or the other slot is written.
			SaveDataInfo.DataInfo dataInfo = commonManager.IsHard ? SaveData.ContinueConstellationHard : SaveData.ContinueConstellation;
			SaveDataUtility.SerializeAndWriteSaveDataInfo( dataInfo, IsSaveDataJamming );
		}

		/// <summary>
		/// Writes the save data blackhole continue data.
		/// </summary>
		public void WriteSaveDataBlackholeContinueData()
		{
			SaveDataUtility.SerializeAndWriteSaveDataInfo( SaveData.ContinueBlackhole, IsSaveDataJamming );
		}

		/// <summary>
		/// Writes the save data speed continue data.
		/// </summary>
		public void WriteSaveDataSpeedContinueData()
		{
			SaveDataUtility.SerializeAndWriteSaveDataInfo( SaveData.ContinueSpeed, IsSaveDataJamming );
		}

		/// <summary>
		/// Writes the save data survival continue data.
		/// </summary>
		public void WriteSaveDataSurvivalContinueData()
		{
			SaveDataUtility.SerializeAndWriteSaveDataInfo( SaveData.ContinueSurvival, IsSaveDataJamming );
		}

		public void WriteSaveDataSeedData()
		{
			// Copies the working dictionary back first; without it the file would hold the
			// dictionary that was loaded at OnInit.
			SaveData.SeedData.Data = SeedData.GetDictionary();
			SaveDataUtility.SerializeAndWriteSaveDataInfo( SaveData.SeedData, IsSaveDataJamming );
		}

		public void WriteSaveDataPlayData()
		{
			// Same copy-back step as the seed data, for the play data section.
			SaveData.PlayData.Data = this.PlayData.GetDictionary();
			SaveDataUtility.SerializeAndWriteSaveDataInfo( SaveData.PlayData, IsSaveDataJamming );
		}

		/// <summary>
		/// 旧形式のセーブファイルが存在するか
		/// </summary>
		public bool IsExistOldSaveFile()
		{
			string target_file_path = Application.persistentDataPath + OldSaveDataPath;
			if(File.Exists(target_file_path))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// コンティニューファイル削除
		/// </summary>
		public void DeleteConstellationContinueFile()
		{
			// Uses IsHard at call time to choose which constellation continue file to delete.
			if(commonManager.IsHard)
			{
				DeleteContinueHardFile();
			}
			else
			{
				DeleteContinueFile();
			}
		}

		/// <summary>
		/// コンティニューファイル削除
		/// </summary>
		public void DeleteContinueFile()
		{
			// The delete result is only logged; the in-memory slot is cleared whether or not the
			// file was removed.
			var result = SaveDataUtility.FileDelete( SaveData.ContinueConstellation.Path );
			Debug.Log( "DeleteContinueFile:" + result.ToString() );
			SaveData.ContinueConstellation.Data = null;
		}

		public void DeleteContinueHardFile()
		{
			// Same as DeleteContinueFile, for the hard-mode constellation slot.
			var result = SaveDataUtility.FileDelete( SaveData.ContinueConstellationHard.Path );
			Debug.Log( "DeleteContinueHardFile:" + result.ToString() );
			SaveData.ContinueConstellationHard.Data = null;
		}

		/// <summary>
		/// ブラックホールコンティニューファイル削除
		/// </summary>
		public void DeleteContinueBHFile()
		{
			// The blackhole, survival and speed deletes follow the same log-and-clear pattern,
			// each for its own slot.
			var result = SaveDataUtility.FileDelete( SaveData.ContinueBlackhole.Path );
			Debug.Log("DeleteContinueBHFile:" + result.ToString());
			SaveData.ContinueBlackhole.Data = null;
		}

		/// <summary>
		/// サバイバルコンティニューファイル削除
		/// </summary>
		public void DeleteContinueSurvivalFile()
		{
			var result = SaveDataUtility.FileDelete( SaveData.ContinueSurvival.Path );
			Debug.Log( "DeleteContinueSurvivalFile:" + result.ToString() );
			SaveData.ContinueSurvival.Data = null;
		}


		/// <summary>
		/// スピードコンティニューファイル削除
		/// </summary>
		public void DeleteContinueSpeedFile()
		{
			var result = SaveDataUtility.FileDelete( SaveData.ContinueSpeed.Path );
			Debug.Log( "DeleteContinueSpeedFile:" + result.ToString() );
			SaveData.ContinueSpeed.Data = null;
		}

		
		/// <summary>
		/// ステージデータのキーを作成する
		/// </summary>
		public string GetZodiacStageDataKey(bool isHard, bool isBoss, SELECTED_AREA area)
		{
			// The following stage methods pass straight through to stageDataManager, so they need
			// OnInit to have run.
			return this.stageDataManager.GetZodiacStageDataKey(isHard, isBoss, area);
		}

		/// <summary>
		/// 星占い用のステージデータの更新
		/// </summary>
		public bool UpdateZodiacStageInfo(StageInfo stageInfo)
		{
			return this.stageDataManager.UpdateZodiacStageInfo(stageInfo);
		}

		/// <summary>
		/// ステージクリア状態の更新を行う
		/// </summary>
		public void WriteStageClear(int stage, int score, int rank)
		{
			this.stageDataManager.WriteStageClear(stage, score, rank);
		}

		public List<StageDataColumn> GetCurrentZodiacStageDataList(bool isBoss)
		{
			return this.stageDataManager.GetCurrentZodiacStageDataList(isBoss);
		}

		/// <summary>
		/// 現在挑戦できる一番上のステージを取得して CurrentStage にセットし、結果を記録する。
		/// </summary>
		public void UpdateCurrentStage()
		{
			this.stageDataManager.UpdateCurrentStage();
		}

		/// <summary>
		/// スピードのステージデータを取得する。
		/// </summary>
		/// <returns>スピードのステージデータ</returns>
		/// <param name="tilesNum">マップサイズ</param>
		/// <param name="stageIndex">ステージ番号</param>
		public StageDataColumn GetSpeedSHStageData(int tilesNum, int stageIndex)
		{
			return  this.stageDataManager.GetSpeedSHStageData(tilesNum, stageIndex);
		}

		/// <summary>
		/// データが古いとコールバックを呼ぶ
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void ExistingMigrationData(Action<int, int> callback)
		{
			this.stageDataManager.ExistingMigrationData(callback);
		}

		/// <summary>
		/// 復元の保存
		/// </summary>
		/// <returns>The restore save data dictionay.</returns>
		public Dictionary<string, object> CreateRestoreSaveDataDictionay()
		{
			Dictionary<string, object> saveData = new Dictionary<string, object>();

			return saveData;
		}

		/// <summary>
		/// Writes the bytes from text.
		/// </summary>
		/// <param name="path">Path.</param>
		/// <param name="texts">Texts.</param>
		[Obsolete("Use Obnedor.SaveDataUtility")]
		public void writeBytesFromText(string path, string texts)
		{
			// Passes through to SaveDataUtility with fixed extra arguments; the Obsolete attribute
			// points callers to SaveDataUtility.
			SaveDataUtility.WriteBytesFromText( path, texts, 16777216, true );
		}

		/// <summary>
		/// Reads the text from binary file.
		/// </summary>
		/// <returns>The text from binary file.</returns>
		/// <param name="path">Path.</param>
		[Obsolete("Use Obnedor.SaveDataUtility")]
		public string readTextFromBinaryFile(string path)
		{
			return SaveDataUtility.ReadTextFromBinaryFile( path, true );
		}

		/// <summary>
		/// 自分のアピール情報の通信
		/// </summary>
		/// <param name="method">Method.</param>
		/// <param name="successCallback">Successful callback.</param>
		/// <param name="failedCallback">Failed callback.</param>
		public void SendFriendInfo(string method, Action successCallback, Action<MFResponseCode> failedCallback)
		{
			// param stays null for any method other than "set" or "set_slot", as with the "get"
			// sent by UpdateAllFriendInfo, and null is passed to the request.
			List<Dictionary<string, object>> param = null;
			if (!string.IsNullOrEmpty(method) && method.Equals("set"))
			{
				// "set" sends the five appearance fields of the current FriendInfo, so FriendInfo
				// must be non-null at this point.
				param = CommunicationUtil.CreateParam(new Dictionary<string, object>{
					{"base_chara",FriendInfo.base_chara},
					{"item_body",FriendInfo.item_body},
					{"item_head",FriendInfo.item_head},
					{"item_accessory1",FriendInfo.item_accessory1},
					{"item_background",FriendInfo.item_background}
				});
			}
			else if (!string.IsNullOrEmpty(method) && method.Equals("set_slot"))
			{
				// "set_slot" sends a slot increase of 1.
				param = CommunicationUtil.CreateParam(new Dictionary<string, object>{
					{"friend_slot_increace",1}
				});
			}
			
			// The timeout popup's retry calls this method again with the same arguments, which
			// starts a fresh request and a fresh indicator.
			Indicator.Show();
			Indicator.SetCallback(() => {
				// タイムアウトした時の処理
				Indicator.OpenTimeOutPopup(true, ()=>{
					//リトライの処理
					SendFriendInfo(method, successCallback, failedCallback);
				});
			});
			 
			// A non-null result with null data is treated as a server error; every other result,
			// including a null one, goes to the parsing branch.
			CommunicationUtil.FriendInfo((MFRequestData result) =>
				{
					//存在しないキャラを選択しているのか判定
					if(result != null && result.data == null)
					{
						// These four codes get a popup whose action sends the same request again;
						// the failure callback is not run on this path.
						if(result.responseCode == "4102" || result.responseCode == "4103" || result.responseCode == "4104" || result.responseCode == "4209")
						{
							Action retryAct = () =>
							{
								// リトライの処理
								SendFriendInfo(method, successCallback, failedCallback);
							};
							PopupUtil.CommunicationError(result, true, retryAct, "");
						}
						else if (result.responseCode == "4210")
						{
							// 不正なパラメータで、リクエストを一つも処理しなかった場合
							// リトライしてもしょうがないので何もしない処理
							// 別処理コールバックはできないので、ここで直載せ
							if( failedCallback != null )
							{
								// For 4210 the failure callback runs at once with no popup;
								// clearing it afterwards means no later closure over this call can
								// run it again.
								failedCallback(result.responseCode);
							}
							failedCallback = null;
						}
						else
						{
							// Any other code shows a popup whose close action runs the failure
							// callback with the response code.
							Action onCloseExit = () =>
							{
								if( failedCallback != null )
								{
									failedCallback(result.responseCode);
								}
								failedCallback = null;
							};
							PopupUtil.CommunicationError(result, false, onCloseExit, "");
						}
					}
					else
					{
						try
						{
							// If FriendInfo construction throws, SetNewFriendInfo is skipped, so
							// the cached FriendInfo keeps its earlier value.
							FriendInfo friendInfo = new FriendInfo(result);
							SetNewFriendInfo(friendInfo);
							if(successCallback != null)
							{
								successCallback();
							}
							// Cleared after use so this call's success callback runs at most once.
							successCallback = null;
						}
						catch (Exception ex)
						{
							// A parse failure shows the same non-retry popup as an unknown code,
							// then logs the exception.
							Action onCloseExit = () =>
							{
								if( failedCallback != null )
								{
									failedCallback(result.responseCode);
								}
								failedCallback = null;
							};
							PopupUtil.CommunicationError(result, false, onCloseExit, "");

							DeviceConsole.Log("-SH-:Exception "+ex.ToString());
						}
					}
					// Reached after every branch, including those that only opened a popup, so the
					// indicator is stopped before the popup is answered.
					Indicator.Stop();
				}, param);
		}


		/// <summary>
		/// ライブラリ一覧を通信する
		/// </summary>
		/// <param name="method">通信メソッド getかsetか</param>
		/// <param name="param">通信パラメータ</param>
		/// <param name="successCallback">Successful callback.</param>
		/// <param name="failedCallback">Failed callback.</param>
		public void SendFriendList(string method, List<Dictionary<string, object>> param, Action successCallback, Action<MFResponseCode> failedCallback)
		{
			// A "get" discards the caller's param, and the retry closures below see the nulled
			// value as well, so a retried get still sends none.
			if (!string.IsNullOrEmpty(method) && method.Equals("get"))
			{
				param = null;
			}

			Indicator.Show();
			Indicator.SetCallback(() => {
				// タイムアウトした時の処理
				Indicator.OpenTimeOutPopup(true, ()=>{
					//リトライの処理
					SendFriendList(method, param, successCallback, failedCallback);
				});
			});

			CommunicationUtil.FriendList((MFRequestData result) =>
				{
					try
					{
						FriendList friendList = null;
						// Null data produces an empty FriendList rather than an error, so the
						// cached list is never left null after a successful call.
						if(result.data == null)
						{
							friendList = new FriendList();
						}
						else
						{
							friendList = new FriendList(result);
						}
						SetNewFriendList(friendList);
						if(successCallback != null)
						{
							successCallback();
						}
						successCallback = null;
					}
					catch(ArgumentException ex)
					{
						DeviceConsole.Log("-SH-:Exception "+ex.ToString());

						// These four codes, including 4210, get a popup whose action resends the
						// same request; unlike SendFriendInfo, 4210 is retried here.
						if (result.responseCode == "4102"
						 || result.responseCode == "4103"
						 || result.responseCode == "4104"
						 || result.responseCode == "4210")
						{
							Action retryAct = () =>
							{
								SendFriendList(method, param, successCallback, failedCallback);
							};
							PopupUtil.CommunicationError(result, true, retryAct, "");
						}
						else
						{
							// Any other code from a rejected response shows a popup whose close
							// action runs the failure callback once.
							Action onCloseExit = () =>
							{
								if( failedCallback != null )
								{
									failedCallback(result.responseCode);
								}
								failedCallback = null;
							};
							PopupUtil.CommunicationError(result, false, onCloseExit, "");
						}
					}
					catch (Exception ex)
					{
						// Exceptions other than ArgumentException show the same non-retry popup
						// and are then logged.
						Action onCloseExit = () =>
						{
							if( failedCallback != null )
							{
								failedCallback(result.responseCode);
							}
							failedCallback = null;
						};
						PopupUtil.CommunicationError(result, false, onCloseExit, "");

						DeviceConsole.Log("-SH-:Exception "+ex.ToString());
					}
					Indicator.Stop();
				}, param);
		}
		
		/// <summary>
		/// 全アイコン一覧を通信する
		/// </summary>
		/// <param name="successCallback">Successful callback.</param>
		/// <param name="failedCallback">Failed callback.</param>
		public void SendIconItemList(Action successCallback, Action<MFResponseCode> failedCallback)
		{
			Indicator.Show();
			Indicator.SetCallback(() => {
				// タイムアウトした時の処理
				Indicator.OpenTimeOutPopup(true, ()=>{
					//リトライの処理
					SendIconItemList(successCallback, failedCallback);
				});
			});

			// No parameters are sent; null data yields an empty IconItemList, which is stored
			// directly with no setter method.
			CommunicationUtil.FriendIconItemList((MFRequestData result) =>
				{
					try
					{
						if(result.data == null)
						{
							IconItemList = new IconItemList();
						}
						else
						{
							IconItemList = new IconItemList(result);
						}
						if(successCallback != null)
						{
							successCallback();
						}
						successCallback = null;
					}
					catch (Exception ex)
					{
						// Every exception ends the same way: a popup without retry whose close
						// action runs the failure callback once.
						Action onCloseExit = () =>
						{
							if( failedCallback != null )
							{
								failedCallback(result.responseCode);
							}
							failedCallback = null;
						};
						PopupUtil.CommunicationError(result, false, onCloseExit, "");

						DeviceConsole.Log("-SH-:Exception "+ex.ToString());
					}
					Indicator.Stop();
				}, null);
		}
		
		/// <summary>
		/// 招待リストを通信する
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void UpdateInviteList(Action callback)
		{
			Indicator.Show();
			Indicator.SetCallback(() => {
				// タイムアウトした時の処理
				Indicator.OpenTimeOutPopup(true, ()=>{
					//リトライの処理
					UpdateInviteList(callback);
				});
			});

			CommunicationUtil.InviteList((MFRequestData result) =>
			{
				try
				{
					// As with the friend list, null data yields an empty InviteList instead of an
					// error.
					if(result.data == null)
					{
						InviteList = new InviteList();
					} else {
						InviteList = new InviteList(result);
					}
				}
				catch(ArgumentException ex)
				{
					DeviceConsole.Log("-SH-:Exception "+ex.ToString());
					// An ArgumentException gets a popup only for 4102 and 4103, with no action
					// attached; any other code is only logged.
					if (result.responseCode == "4102"
						 || result.responseCode == "4103")
					{
						PopupUtil.CommunicationError(result, false, null, "");
					}
				}
				catch (Exception)
				{
					// Other exceptions get a retry popup, but the retry captures callback, which
					// this lambda sets to null at its end, so a retry started after that passes no
					// callback.
					Action retryAct = () =>
					{
						UpdateInviteList(callback);
					};
					PopupUtil.CommunicationError(result, true, retryAct, "");
				}

				// The callback runs whether parsing succeeded or failed, so it cannot tell the
				// caller which happened.
				if(callback != null)
				{
					callback();
				}
				callback = null;
				Indicator.Stop();
			},null);
		}

		/// <summary>
		/// 自分の情報、ライブラリ一覧、アイコン一覧を順に通信する
		/// </summary>
		/// <param name="successCallback">Successful callback.</param>
		/// <param name="failedCallback">Failed callback.</param>
		public void UpdateAllFriendInfo(Action successCallback, Action<MFResponseCode> failedCallback)
		{
			// Runs the three gets in order, each only after the previous one succeeds; all three
			// share failedCallback, so the first failure ends the chain.
			SendFriendInfo("get", () => {
			  	SendFriendList("get", null, () => {
					SendIconItemList(successCallback, failedCallback);
				},failedCallback);
			} ,failedCallback);
		}

		
		/// <summary>
		/// すべてフレンド通信情報を更新する
		/// </summary>
		/// <param name="newData">New data.</param>
		public void SetNewFriendInfo(FriendInfo newData)
		{
			FriendInfo = newData;
		}

		/// <summary>
		/// ライブラリリスト通信情報を更新する
		/// </summary>
		/// <param name="newData">New data.</param>
		public void SetNewFriendList(FriendList newData)
		{
			FriendList = newData;
		}

		/// <summary>
		/// イベント一覧通信情報を更新する
		/// </summary>
		public void SetNewEventList(Event2List newData)
		{
			EventList = newData;
		}

		/// <summary>
		/// -新イベント-
		/// サーバーからイベント一覧を取得する
		/// </summary>
		public void SendEvent2List(Action successCallback, Action failedCallback)
		{
			Indicator.Show();
			Indicator.SetCallback(() => {
				// タイムアウトした時の処理
				Indicator.OpenTimeOutPopup(true, ()=>{
					//リトライの処理
					SendEvent2List(successCallback, failedCallback);
				});
			});

			//-----------------------------------------------------
			// API - イベント一覧取得
			//-----------------------------------------------------
			CommunicationUtil.Event2List((MFRequestData result) =>
			{
				// There is no special case for null data here; whether the result is accepted is
				// left to the Event2List constructor.
				try
				{
					//正常時
					Event2List eventList = new Event2List(result);
					EventList = eventList;

					if(successCallback != null)
					{
						successCallback();
					}
					successCallback = null;
				}
				catch(ArgumentException ex)
				{
					//サーバーからエラー
					DeviceConsole.Log("-SH-:Exception "+ex.ToString());

					// Both branches do the same thing: a popup without retry whose close action
					// only runs failedCallback, despite the retryAct name.
					if (result.responseCode == "4102"
					 || result.responseCode == "4104")
					{
						Action retryAct = () =>
						{
							if( failedCallback != null )
							{
								failedCallback();
							}
							failedCallback = null;
						};
						PopupUtil.CommunicationError(result, false, retryAct, "");
					}
					else
					{
						Action retryAct = () =>
						{
							if( failedCallback != null )
							{
								failedCallback();
							}
							failedCallback = null;
						};
						PopupUtil.CommunicationError(result, false, retryAct, "");
					}
				}
				catch (Exception)
				{
					// Other exceptions end the same way, with no resend of the request.
					Action retryAct = () =>
					{
						if( failedCallback != null )
						{
							failedCallback();
						}
						failedCallback = null;
					};
					PopupUtil.CommunicationError(result, false, retryAct, "");
				}

				Indicator.Stop();
			});
		}

		/// <summary>
		/// -新イベント-
		/// サーバーからイベントの状態を取得する or サーバーにイベントの状態を保存する
		/// </summary>
		public void SendEvent2Status(string method, List<Dictionary<string, object>> param, Action successCallback, Action<MFResponseCode> failedCallback, bool indicatorShow=true)
		{
			List<Dictionary<string, object>>	filter = null;

			// The visibility flag is passed to Show, and the timeout callback is set either way.
			Indicator.Show(indicatorShow);
			Indicator.SetCallback(() => {
				// タイムアウトした時の処理
				Indicator.OpenTimeOutPopup(true, ()=>{
					//リトライの処理
					SendEvent2Status(method, param, successCallback, failedCallback);
				});
			});

			//-----------------------------------------------------
			// 独自API - イベント状態通信API
			//-----------------------------------------------------
			CommunicationUtil.Event2Status((MFRequestData result) =>
				{
					try 
					{
						//正常時
						EventStatus = new Event2Status(result);

						if(successCallback != null)
						{
							successCallback();
						}
						successCallback = null;
					}
					catch(ArgumentException ex)
					{
						DeviceConsole.Log("-SH-:Exception "+ex.ToString());

						// These eight codes, and any code not listed below, pass true and the
						// event2_status_ex_other text, while 4184 and 4604 pass false with their
						// own texts; every action here only runs failedCallback with the response
						// code.
						if (result.responseCode == "4102"
						 || result.responseCode == "4103"
						 || result.responseCode == "4104"
						 || result.responseCode == "3900"
						 || result.responseCode == "4181"
						 || result.responseCode == "5106"
						 || result.responseCode == "4187"
						 || result.responseCode == "4188")
						{
							Action retryAct = () =>
							{
								if( failedCallback != null )
								{
									failedCallback(result.responseCode);
								}
								failedCallback = null;
							};
							PopupUtil.CommunicationError(result, true, retryAct, Localization.Get("event2_status_ex_other"));
						}
						else if (result.responseCode == "4184")
						{
							Action retryAct = () =>
							{
								if( failedCallback != null )
								{
									failedCallback(result.responseCode);
								}
								failedCallback = null;
							};
							PopupUtil.CommunicationError(result, false, retryAct, Localization.Get("event2_status_ex_4184"));
						}
						else if (result.responseCode == "4604")
						{
							Action retryAct = () =>
							{
								if( failedCallback != null )
								{
									failedCallback(result.responseCode);
								}
								failedCallback = null;
							};
							PopupUtil.CommunicationError(result, false, retryAct, Localization.Get("event2_status_ex_4604"));
						}
						else
						{
							Action retryAct = () =>
							{
								if( failedCallback != null )
								{
									failedCallback(result.responseCode);
								}
								failedCallback = null;
							};
							PopupUtil.CommunicationError(result, true, retryAct, Localization.Get("event2_status_ex_other"));
						}
					}
					catch (Exception)
					{
						// Exceptions other than ArgumentException get the same true flag and
						// generic text as the unlisted codes.
						Action retryAct = () =>
						{
							if( failedCallback != null )
							{
								failedCallback(result.responseCode);
							}
							failedCallback = null;
						};
						PopupUtil.CommunicationError(result, true, retryAct, Localization.Get("event2_status_ex_other"));
					}
					// Stop is guarded by isShow, matching the optional Show at the start.
					if(Indicator.isShow())Indicator.Stop();

				}, method, param, filter);
		}
		
		/// <summary>
		/// -新イベント-
		/// サーバーにランキング情報を保存して、ランキング情報を取得する
		/// </summary>
		public void SendEvent2Ranking(Event2RankingSendParam param, Action successCallback, Action failedCallback, bool indicatorShow=true)
		{
			// The indicator appears only when requested, but the timeout callback is set in both
			// cases.
			if(indicatorShow)Indicator.Show();
			Indicator.SetCallback(() => {
				// タイムアウトした時の処理
				Indicator.OpenTimeOutPopup(true, ()=>{
					//リトライの処理
					SendEvent2Ranking(param, successCallback, failedCallback);
				});
			});

			CommunicationUtil.Event2Ranking((MFRequestData result) =>
				{
					try
					{
						//正常時
						if(param.type.Equals("infinity") || param.type.Equals("survival"))
						{
							// infinity and survival build the ranking from category and tense, and
							// time_attack from tiles_num and kind; any other type leaves
							// EventRanking unchanged, yet the success callback still runs.
							EventRanking = new Event2Ranking(result, param.id, param.type, param.category, param.tense);
						}
						else if(param.type.Equals("time_attack"))
						{
							EventRanking = new Event2Ranking(result, param.id, param.type, param.tiles_num, param.kind, param.tense);
						}

						if(successCallback != null)
						{
							successCallback();
						}
						successCallback = null;
					}
					catch(ArgumentException ex)
					{
						DeviceConsole.Log("-SH-:Exception "+ex.ToString());

						// Listed and unlisted codes get the same non-retry popup; the list only
						// groups them, and each action only runs failedCallback.
						if (result.responseCode == "4102"
						 || result.responseCode == "4103"
						 || result.responseCode == "4181"
						 || result.responseCode == "5106"
						 || result.responseCode == "4187"
						 || result.responseCode == "4188")
						{
							Action retryAct = () =>
								{
									// リトライの処理
									if( failedCallback != null )
									{
										failedCallback();
									}
									failedCallback = null;
								};
							PopupUtil.CommunicationError(result, false, retryAct,"");
						}
						else
						{
							Action retryAct = () =>
							{
								// リトライの処理
								if( failedCallback != null )
								{
									failedCallback();
								}
								failedCallback = null;
							};
							PopupUtil.CommunicationError(result, false, retryAct, "");
						}
					}
					catch (Exception)
					{
						Action retryAct = () =>
						{
							// リトライの処理
							if( failedCallback != null )
							{
								failedCallback();
							}
							failedCallback = null;
						};
						PopupUtil.CommunicationError(result, false, retryAct, "");
					}

					// Guarded stop, since the indicator may not have been shown when indicatorShow
					// was false.
					if(Indicator.isShow())Indicator.Stop();
				}, param.GetSendParam());
		}

		/// <summary>
		/// 差し替え要因、基準点等の情報の通信
		/// </summary>
		/// <param name="callback">Callback.</param>
		public void UpdateMainStatus(Action callback)
		{
			Indicator.Show();
			Indicator.SetCallback(() => {
				// タイムアウトした時の処理
				Indicator.OpenTimeOutPopup(true, ()=>{
					//リトライの処理
					UpdateMainStatus(callback);
				});
			});

			//デバッグ用強制通信（課金前空ステージチェック）
			if(CommonManager.GetInstance ().type == Renvotor.DebugTool.ConnectionType.TitleSceneManager_SendMainStatus)
				CommunicationUtil.isDebug = true;

			// When the debug connection type matches, CommunicationUtil.isDebug is set true before
			// this call, and this method does not reset it.
			CommunicationUtil.MainStatus((MFRequestData result) =>
				{
					try
					{
						// The parsed MainStatus is stored in the status returned by
						// UserDataUtil.GetShanghaiStatus, not assigned to a field of this manager.
						MainStatus mainStatus = new MainStatus(result);
						ShanghaiStatus status = UserDataUtil.GetShanghaiStatus();
						status.SetMainStatus(mainStatus);
					}
					catch (ArgumentException)
					{
						// Both catch blocks show the same retry popup, which calls this method
						// again with the captured callback.
						Action retryAct = () =>
							{
								UpdateMainStatus(callback);
							};
						PopupUtil.CommunicationError(result, true, retryAct,"");
					}
					catch (Exception)
					{
						Action retryAct = () =>
							{
								UpdateMainStatus(callback);
							};
						PopupUtil.CommunicationError(result, true, retryAct, "");
					}
					// Runs after success or failure alike and is then cleared, so a popup retry
					// started after this point passes a null callback.
					if(callback != null)
					{
						callback();
					}
					callback = null;
					Indicator.Stop();
				},null,true);
		}
	}
}
