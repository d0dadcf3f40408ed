/*
 * Holds the list of present history entries. It is filled either from server data through the
 * MFRequestData constructor or from the local present_data.dat file by ReadData, and WriteData
 * saves it back. Both directions use the same shape: a dictionary keyed "0", "1", … whose values
 * are per-entry dictionaries, so WriteData output can be read back by ReadData.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Obnedor.UniLib;

namespace Obnedor
{
  public class PresentHistory : ApiDataBase
  {

    public class History
    {
      public int id;

      public string date;

      public string message;

      public string itemType;

      public string itemId;

      public int quantity;
    }

    private readonly string SAVE_DATA_PATH = Application.persistentDataPath + "/present_data.dat";
    
    public PresentHistory()
    {
      PresentHistoryList = new List<History>();
    }

    /// <summary>
    /// Builds the list from the data member that the ApiDataBase constructor provides.
    /// </summary>
    public PresentHistory(MFRequestData requestData) : base(requestData)
    {
      PresentHistoryList = new List<History>();
      SetData(data);
    }

    public List<History> PresentHistoryList { get; private set; }

    /// <summary>
    /// サーバから取得したデータを共通オブジェクトに格納します。
    /// </summary>
    /// <param name="data"></param>
    public void SetData(Dictionary<string, object> data)
    {
        // Reads keys "0" through Count-1 in order, so the keys must be contiguous indexes; a
        // missing index or any missing field throws KeyNotFoundException. Entries are appended, so
        // calling SetData twice duplicates them.
        for (int i = 0; i < data.Count; ++i)
        {
            Dictionary<string, object> present_history = data[i.ToString()].ToSimpleDictionary();
            PresentHistoryList.Add(new PresentHistory.History()
            {
                id = present_history["id"].ToInt(0),
                date = present_history["date"].ToString(),
                message = present_history["message"].ToString(),
                itemType = present_history["item_type"].ToString(),
                itemId = present_history["item_id"].ToString(),
                quantity = present_history["quantity"].ToInt(0),
            });
        }
    }

    /// <summary>
    /// ローカルデータからデータを読み込む
    /// </summary>
    /// <returns></returns>
    public bool ReadData()
    {
        // Returns false and leaves the list unchanged when no file exists; otherwise the file's
        // entries are appended to whatever the list already holds.
        if (!File.Exists(SAVE_DATA_PATH)) return false;

        string json = SaveDataUtility.ReadTextFromBinaryFile(SAVE_DATA_PATH, true);

        Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
        SetData(data);

        return true;
    }

    /// <summary>
    /// ローカルデータにプレゼント履歴情報を保存
    /// </summary>
    public void WriteData()
    {
        // Listを辞書に変換
        Dictionary<string, object> presentHistories = new Dictionary<string, object>();
        // List position becomes the string key, the form SetData expects to read.
        for (int i = 0; i < PresentHistoryList.Count; ++i)
        {
            presentHistories.Add(i.ToString(), new Dictionary<string, object>()
              {
                { "id",       PresentHistoryList[i].id },
                { "date",     PresentHistoryList[i].date },
                { "message",  PresentHistoryList[i].message },
                { "item_type",PresentHistoryList[i].itemType },
                { "item_id",  PresentHistoryList[i].itemId },
                { "quantity", PresentHistoryList[i].quantity }
              });
        }

        // Json形式で書き出す
        string json = MiniJSON.Json.Serialize(presentHistories);
        SaveDataUtility.WriteBytesFromText(SAVE_DATA_PATH, json, 0x1000000, true);
    }
  }
}
