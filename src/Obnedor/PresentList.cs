/*
 * Keeps the list of presents waiting for the player, loaded from server data or from the local
 * present_data.dat file, and persists it with WriteData. ReadData also drops presents whose end
 * time has passed and rewrites the file. Both Remove overloads save right after removing. Marge
 * folds the file's entries into the current list and orders the result by descending numeric id.
 * Two totals sum the quantities of unreceived entries by item id.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Obnedor.UniLib;

namespace Obnedor
{
  /// <summary>
  /// プレゼント一覧オブジェクト
  /// </summary>
  public class PresentList : ApiDataBase
  {
    /// <summary>
    /// プレゼントデータ
    /// </summary>
    public class PresentData
    {
      public string presentId;

      public string itemId;

      public string itemType;

      public string quantity;

      public string subject;

      public string message;

      public string registTime;

      public string endTime;

      public int isReceived;
	  
      public void Init()
      {
        // Sets every string field to empty; isReceived is left as it is.
        presentId = itemId = itemType = quantity= subject = message = registTime = endTime = string.Empty;
      }
    }

    /// <summary>
    /// 現在保持しているプレゼントの保持場所
    /// </summary>
    private readonly string SAVE_DATA_PATH = Application.persistentDataPath + "/present_data.dat";
    
    /// <summary>
    /// 初期化なし
    /// </summary>
    public PresentList()
    {
      PresentDatas = new List<PresentData>();
    }

    /// <summary>
    /// 初期化を行ったデータを元にオブジェクトを生成
    /// </summary>
    /// <param name="requestData"></param>
    public PresentList(MFRequestData requestData) : base(requestData)
    {
      PresentDatas = new List<PresentData>();
      SetData(data);
    }

    public List<PresentData> PresentDatas { get; private set; }

    /// <summary>
    /// サーバから取得したデータを共通オブジェクトに格納します。
    /// </summary>
    /// <param name="data"></param>
    public void SetData(Dictionary<string, object> data)
    {
        // Keys must be "0" through Count-1; every field but is_received is required, and a missing
        // one throws KeyNotFoundException. is_received defaults to 0 when absent.
        for (int i = 0; i < data.Count; ++i)
        {
            Dictionary<string, object> present_list = data[i.ToString()].ToSimpleDictionary();
            PresentDatas.Add(new PresentData()
            {
                presentId   = present_list["present_id"].ToString(),
                itemId      = present_list["item_id"].ToString(),
                itemType    = present_list["item_type"].ToString(),
                quantity    = present_list["quantity"].ToString(),
                subject     = present_list["subject"].ToString(),
                message     = present_list["message"].ToString(),
                registTime  = present_list["regist_time"].ToString(),
                endTime     = present_list["end_time"].ToString(),
                isReceived  = present_list.ContainsKey("is_received") ? present_list["is_received"].ToInt( 0) : 0,
            });
        }
    }

    /// <summary>
    /// ローカルデータからデータを読み込む
    /// </summary>
    /// <returns></returns>
    public bool ReadData()
    {
        if (!File.Exists(SAVE_DATA_PATH)) return false;

        string json = SaveDataUtility.ReadTextFromBinaryFile(SAVE_DATA_PATH, true);

        Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
        SetData(data);
        // CheckExpired always ends by calling WriteData, so a successful ReadData also rewrites
        // the file.
        CheckExpired();
        return true;
    }

    /// <summary>
    /// 期限切れのプレゼントがあったら削除する
    /// </summary>
    private void CheckExpired()
    {
        CommonManager common = CommonManager.GetInstance();
        System.DateTime currentTime = common.CurrentTimeManager.Current;
        
        // Walking backwards means removing an entry does not shift the indexes still to be
        // visited.
        for ( int i = PresentDatas.Count - 1; i >= 0; --i )
        {
            // end_timeが設定されていない時は無期限
            if( string.IsNullOrEmpty( PresentDatas[i].endTime ) ) continue;
            
            System.DateTime endTime = PresentUtil.ConvertToDateTime( PresentDatas[i].endTime );
            // The end time is inclusive: a present whose end time equals the current time is
            // removed.
            if( currentTime >= endTime )
            {
                PresentDatas.Remove(PresentDatas[i]);
            }
        }
        
        // Writes even when nothing was removed.
        WriteData();
    }
    
    /// <summary>
    /// ローカルデータにプレゼント一覧情報を保存
    /// </summary>
    public void WriteData()
    {
      // Listを辞書に変換
        Dictionary<string, object> presentDatas = new Dictionary<string, object>();
        for (int i = 0; i < PresentDatas.Count; ++i)
        {
            presentDatas.Add(i.ToString(), new Dictionary<string, object>()
            {
              { "present_id",   PresentDatas[i].presentId },
              { "item_id",   PresentDatas[i].itemId },
              { "item_type", PresentDatas[i].itemType },
              { "quantity",   PresentDatas[i].quantity },
              { "subject", PresentDatas[i].subject },
              { "message", PresentDatas[i].message },
              { "regist_time",PresentDatas[i].registTime },
              { "end_time",     PresentDatas[i].endTime },
              { "is_received",   PresentDatas[i].isReceived },
            });
        }
        
        // Json形式で書き出す
        string json = MiniJSON.Json.Serialize(presentDatas);
        SaveDataUtility.WriteBytesFromText(SAVE_DATA_PATH, json, 0x1000000, true);
    }

    /// <summary>
    /// 受け取ったプレゼントの削除 一件
    /// </summary>
    /// <param name="data"></param>
    public void Remove(PresentData data)
    {
      // PresentData has no Equals override, so this removes that same object reference; saving
      // follows at once.
      PresentDatas.Remove(data);
      WriteData();
    }
    
    public void Remove( List<PresentData> data )
    {
      // Each item is removed individually; items not in the list are ignored, and the file is
      // written once at the end.
      foreach( var d in data )
      {
      	PresentDatas.Remove(d);
      }

      WriteData();
    }
    
    /// <summary>
    /// プレゼントの内容をマージ
    /// システム的な都合上プレゼント表示画面に遷移出来なかった時等にサーバから取得したプレゼント情報とローカルに保持しているプレゼント情報をマージする
    /// </summary>
    public void Marge()
    {
      PresentList presentList = new PresentList();
      // If no file exists this list stays empty. Because ReadData runs CheckExpired, this call
      // also drops expired entries from the file copy and rewrites the file.
      presentList.ReadData();
      
      // 保存形式でソートする関係上重複している部分から削除する
      for(int i = PresentDatas.Count - 1; i >= 0; i-- )
      {
        for( int j = 0; j < presentList.PresentDatas.Count; j++ )
        {
          // An entry present both here and in the file is dropped from this list, so the file's
          // copy is the one kept after AddRange.
          if( PresentDatas[i].presentId == presentList.PresentDatas[j].presentId )
          {
            PresentDatas.RemoveAt(i);
            break;
          }
        }
      }
    
      // 複数取得していた場合正しい順序ではなくなる
      PresentDatas.AddRange(presentList.PresentDatas);

      // idが小さい順にソートする
      PresentDatas.Sort((a, b) => a.presentId.ToInt(0) - b.presentId.ToInt(0));
      // idが大きい順にするため逆順にする
      PresentDatas.Reverse();
    }

    /// <summary>
    /// 宝石合計数のゲット
    /// </summary>
    /// <returns></returns>
    public int GetTotalCrystalCount()
    {
        int totalCrystalCount = 0;
        foreach (var present in PresentDatas)
        {
            // Only presents not yet received count, and int.Parse throws on a quantity that is not
            // a plain integer.
            if (present.isReceived == 0)
            {
                if (present.itemId == "100"
                || present.itemId == "102")
                {
                    totalCrystalCount += int.Parse(present.quantity);
                }
            }
        }
        return totalCrystalCount;
    }

    /// <summary>
    /// 宝石のかけら合計数のゲット
    /// </summary>
    /// <returns></returns>
    public int GetTotalCrystalPieceCount()
    {
        int totalCrystalPieceCount = 0;
        foreach (var present in PresentDatas)
        {
            if (present.isReceived == 0)
            {
                // Same rule as GetTotalCrystalCount, but for item id "101" alone.
                if (present.itemId == "101")
                {
                    totalCrystalPieceCount += int.Parse(present.quantity);
                }
            }
        }
        return totalCrystalPieceCount;
    }
  }
}
