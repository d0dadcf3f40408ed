/*
 * Holds the resource manifest: a root folder, a version string and two lists of resource names,
 * the latest set and those to replace. It is filled from server data or from resource_data.dat by
 * ReadData, written back by WriteData and deleted by Remove. WriteData stores each list as a
 * dictionary keyed "0", "1", … so that SetData, which reads only the values, can load its own
 * output.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Obnedor.UniLib;

namespace Obnedor
{
  public class ResourceList : ApiDataBase
  {
    private readonly string SAVE_DATA_PATH = Application.persistentDataPath + "/resource_data.dat";

    public ResourceList()
    {
      LatestResource = new List<string>();
      ChangeResource = new List<string>();
    }

    public ResourceList(MFRequestData requestData) : base(requestData)
    {
      LatestResource = new List<string>();
      ChangeResource = new List<string>();
      SetData(data);
    }

    /// <summary>
    /// リソースファイルの展開先フォルダ
    /// </summary>
    public string LatestResourceRoot { get; private set; }

    /// <summary>
    /// 最新バージョン
    /// </summary>
    public string LatestVersion { get; private set; }

    /// <summary>
    /// 最新リソース
    /// </summary>
    public List<string> LatestResource { get; private set; }

    /// <summary>
    /// 差し替え対象リソース
    /// </summary>
    public List<string> ChangeResource { get; private set; }

    /// <summary>
    /// サーバから取得したデータを共通オブジェクトに格納します。
    /// </summary>
    /// <param name="data"></param>
    public void SetData(Dictionary<string, object> data)
    {
      // latest_resource_root, latest_version and latest_resource are required; a missing key
      // throws KeyNotFoundException.
      LatestResourceRoot = data["latest_resource_root"].ToString();
      LatestVersion = data["latest_version"].ToString();

      // If latest_resource is not a dictionary, the as-cast yields null and the foreach throws
      // NullReferenceException.
      Dictionary<string, object> latestResource = data["latest_resource"] as Dictionary<string, object>;
      // Names are appended, so calling SetData again on the same object adds to both lists rather
      // than replacing them.
      foreach (object resource in latestResource.Values)
      {
        string str = resource.ToString();
        LatestResource.Add(str);
      }

      // change_resource is optional: a missing key or a value that is not a dictionary leaves
      // ChangeResource as it was.
      latestResource = data.ContainsKey("change_resource") ? data["change_resource"] as Dictionary<string, object> : null;
      if (latestResource != null)
      {
        foreach (object resource in latestResource.Values)
        {
          string str = resource.ToString();
          ChangeResource.Add(str);
        }
      }
    }

    /// <summary>
    /// ローカルデータからデータを読み込む
    /// </summary>
    /// <returns></returns>
    public bool ReadData()
    {
        // Returns false with nothing loaded when no file exists.
        if (!File.Exists(SAVE_DATA_PATH)) return false;

        string json = SaveDataUtility.ReadTextFromBinaryFile(SAVE_DATA_PATH, true);
        DeviceConsole.Log("-SH-:ResourceList::ReadData json : " + json);

        Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
        SetData(data);

        return true;
    }

    /// <summary>
    /// ローカルデータにリソース情報を保存
    /// </summary>
    public void WriteData()
    {
      // Listを辞書に変換
      Dictionary<string, object> latestResources = new Dictionary<string, object>();
      // Each list position becomes a string key such as "0" holding the resource name.
      for (int i = 0; i < LatestResource.Count; ++i)
      {
        latestResources.Add(i.ToString(), LatestResource[i]);
      }

      Dictionary<string, object> changeResources = new Dictionary<string, object>();
      for (int i = 0; i < ChangeResource.Count; ++i)
      {
        changeResources.Add(i.ToString(), ChangeResource[i]);
      }

      // 最新リソース情報とファイルリストを一つの辞書にする
      Dictionary<string, object> resourceList = new Dictionary<string, object>()
        {
          { "latest_resource_root", this.LatestResourceRoot },
          { "latest_version", this.LatestVersion },
          { "latest_resource", latestResources },
          { "change_resource", changeResources }
        };

      // Json形式で書き出す
      string json = MiniJSON.Json.Serialize(resourceList);
      SaveDataUtility.WriteBytesFromText(SAVE_DATA_PATH, json, 0x1000000, true);
    }

    /// <summary>
    /// ローカルデータを削除
    /// </summary>
    public void Remove()
    {
        // 消すファイルがないなら終了
        if (!File.Exists(SAVE_DATA_PATH)) return;

        // ファイル削除
        File.Delete(SAVE_DATA_PATH);
    }
  }

}
