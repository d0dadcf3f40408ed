/*
 * Saves and restores a suspended game's state so play can resume later. SetData fills the
 * properties from a string-keyed dictionary, which is either server data or the JSON that ReadData
 * loads from continue_bh.dat under the persistent data path. WriteData serializes the same
 * properties back to that file, and DeleteFile removes it. The undo stack is stored as pairs of
 * tile ids, so restoring it needs the already built list of SeltaroDisplayObject tiles. The three
 * history stacks are stored as comma-separated strings written bottom-first, so pushing them in
 * order rebuilds the original top.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using System.Linq;
using Obnedor.UniLib;

namespace Obnedor
{
/// <summary>
/// ブラックホール盛衰記のコンティニューデータ（時計データを除く）
/// </summary>
public class BlackholeContinueData
{
  /// <summary>
  /// Creates every collection up front so SetData can clear and push into them without null checks.
  /// </summary>
  public BlackholeContinueData()
  {
    GetScoreHistory = new Stack<int>();
    PrevCategory = new Stack<ushort>();
    PrevScoreSeltaroType = new Stack<uint>();
    HintList = new List<int>();
    UndoBuffer = new Stack<SeltaroDisplayObjectPair>();
  }
  
  private readonly string SAVE_DATA_PATH = Application.persistentDataPath + "/continue_bh.dat";

  /// <summary>
  /// イベントID
  /// </summary>
  public int EventId { get; set; }
  
  /// <summary>
  /// イベント種別
  /// </summary>
  public string EventType { get; set; }
  
  /// <summary>
  /// ラウンド
  /// </summary>
  public int Round { get; set; }
  
  /// <summary>
  /// コンティニューラウンド
  /// </summary>
  public int ContinueRound { get; set; }
  
  /// <summary>
  /// 同時置き回数（拡張用）
  /// </summary>
  public int StackingCount { get; set; }
  
  /// <summary>
  /// 2xを含む在庫が存在する確率
  /// </summary>
  public float Set24Rate { get; set; }
  
  /// <summary>
  /// チャレンジ問題
  /// </summary>
  public byte[] DatFile { get; set; }
  
  /// <summary>
  /// 乱数SEED
  /// </summary>
  public int RandomSeed { get; set; }
  
  /// <summary>
  /// スコア
  /// </summary>
  public int Score { get; set; }
  
  /// <summary>
  /// 牌コンボ
  /// </summary>
  public int SeltaroCombo { get; set; }
  
  /// <summary>
  /// シャッフル回数
  /// </summary>
  public int ShuffleNum { get; set; }
  
  /// <summary>
  /// ヒントリスト
  /// </summary>
  public List<int> HintList { get; set; }
  
  /// <summary>
  /// ゲームモード
  /// </summary>
  public int Mode { get; set; }
  
  /// <summary>
  /// アンドゥ回数
  /// </summary>
  public int UndoNum { get; set; }
  
  /// <summary>
  /// ヒント数
  /// </summary>
  public int MaxHint { get; set; }
  
  /// <summary>
  /// アンドゥ数
  /// </summary>
  public int MaxUndo { get; set; }
  
  /// <summary>
  /// ラウンド開始前の時点のスコア
  /// </summary>
  public int PrevScoreTotal { get; set; }

  //推奨手順算出用データ
  /// <summary>
  /// デッドロックか
  /// </summary>
  public bool IsDeadlocked { get; set; }
  
  /// <summary>
  /// 牌の履歴
  /// </summary>
  public Stack<SeltaroDisplayObjectPair> UndoBuffer { get; set; }
  
  /// <summary>
  /// 取得したスコアの履歴
  /// </summary>
  public Stack<int> GetScoreHistory { get; set; }
  
  /// <summary>
  /// 1つ前の牌のカテゴリ
  /// </summary>
  public Stack<ushort> PrevCategory { get; set; }
  
  /// <summary>
  /// 1ぞろ取得時の前の牌の種類
  /// </summary>
  public Stack<uint> PrevScoreSeltaroType { get; set; }

  /// <summary>
  /// サーバから取得したデータを共通オブジェクトに格納します。
  /// </summary>
  /// <param name="data"></param>
  public void SetData(Dictionary<string, object> data, List<SeltaroDisplayObject> hdoList)
  {
    // Only HintList and UndoBuffer are emptied here; the three history stacks are not, so calling
    // SetData on an object that already holds history adds the new values on top of the old ones.
    HintList.Clear();
    UndoBuffer.Clear();

    // Every key is optional: a missing key leaves that property at its current value, so a partial
    // dictionary updates only the fields it names.
    if (data.ContainsKey("event_id")) EventId = data["event_id"].ToInt(0);
    if (data.ContainsKey("event_type")) EventType = data["event_type"].ToString();
    if (data.ContainsKey("round")) Round = data["round"].ToInt(0);
    if (data.ContainsKey("continue_round")) ContinueRound = data["continue_round"].ToInt(0);
    if (data.ContainsKey("stacking_count")) StackingCount = data["stacking_count"].ToInt(0);
    // Parsing with the invariant culture keeps a decimal point reading the same on devices whose
    // locale uses a comma.
    if (data.ContainsKey("set_24_rate")) Set24Rate = System.Convert.ToSingle(data["set_24_rate"], System.Globalization.CultureInfo.InvariantCulture);
    if (data.ContainsKey("dat_file"))
    {
      List<object> dat = data["dat_file"].ToList<object>();
      List<byte> charaList = new List<byte>();
      foreach (object c in dat)
      {
        // The unboxing requires each element to be a boxed long, the type MiniJSON gives JSON
        // integers, before it is narrowed to byte; an element boxed as any other type throws
        // InvalidCastException.
        charaList.Add((byte)(long)c);
      }
      DatFile = charaList.ToArray();
    }
    if (data.ContainsKey("random_seed")) RandomSeed = data["random_seed"].ToInt(0);
    if (data.ContainsKey("score")) Score = data["score"].ToInt(0);
    if (data.ContainsKey("prev_score_total")) PrevScoreTotal = data["prev_score_total"].ToInt(0);
    if (data.ContainsKey("seltaro_combo")) SeltaroCombo = data["seltaro_combo"].ToInt(0);
    if (data.ContainsKey("max_hint")) MaxHint = data["max_hint"].ToInt(0);
    if (data.ContainsKey("max_undo")) MaxUndo = data["max_undo"].ToInt(0);
    if (data.ContainsKey("shuffle_num")) ShuffleNum = data["shuffle_num"].ToInt(0);
    if (data.ContainsKey("hintList"))
    {
      List<object> hints = data["hintList"].ToList<object>();
      foreach (object hint in hints)
      {
        HintList.Add(hint.ToInt(0));
      }
    }
    if (data.ContainsKey("mode")) Mode = data["mode"].ToInt(0);
    if (data.ContainsKey("undo_num")) UndoNum = data["undo_num"].ToInt(0);
    if (data.ContainsKey("is_deadlocked")) IsDeadlocked = data["is_deadlocked"].ToBool();

    // アンドゥ
    if (data.ContainsKey("undoList"))
    {
      // Each entry must hold at least two elements, read as the two tile ids of one undo pair.
      List<List<object>> undos = data["undoList"].ToList<List<object>>();

      // 直した弊害で直列化の際にスタックの順を反転させる必要があった
      undos.Reverse();

      // WriteData lists pairs from the top of the stack down. For a stack with pair A on top of
      // pair B the file holds [A, B], the reversal gives [B, A], and pushing B then A puts A back
      // on top.
      foreach (List<object> objectList in undos)
      {
        // Tiles are matched by seltaroObject.id against hdoList, so the board must be built before
        // this runs.
        SeltaroDisplayObject obj1 = hdoList.Find((SeltaroDisplayObject obj) => { return obj.seltaroObject.id == objectList[0].ToInt(0); });
        SeltaroDisplayObject obj2 = hdoList.Find((SeltaroDisplayObject obj) => { return obj.seltaroObject.id == objectList[1].ToInt(0); });

        // Killをしないと牌の表示がバグる
        obj1.Kill(true);
        obj2.Kill(true);

        UndoBuffer.Push(new SeltaroDisplayObjectPair(obj1, obj2));
      }
    }

    // スコア履歴
    if (data.ContainsKey("get_score_history"))
    {
      // The string was written bottom-first, so pushing in order puts the newest value back on
      // top. E.g. "10,20,30" leaves 30 on top; an empty string leaves the stack empty.
      string[] historyList = data["get_score_history"].ToString().Split(new char[] { ',' }, System.StringSplitOptions.RemoveEmptyEntries);
      foreach (string history in historyList)
      {
        GetScoreHistory.Push(history.ToInt(0));
      }
    }

    // 前のレイヤー
    if (data.ContainsKey("prev_category"))
    {
      // An empty string means an empty stack and is skipped; otherwise each comma-separated value
      // is parsed with int.Parse, which throws FormatException on a non-numeric or empty piece,
      // and pushed in order so the last value ends up on top, matching how WriteData lists the
      // stack bottom-first.
      string categoryString = data["prev_category"].ToString();
      if (!string.IsNullOrEmpty(categoryString))
      {
        string[] categories = categoryString.Split(',');
        foreach (string category in categories)
        {
          PrevCategory.Push((ushort)int.Parse(category));
        }
      }
    }

    if (data.ContainsKey("prev_score_seltaro_type"))
    {
      string seltaroTypeString = data["prev_score_seltaro_type"].ToString();
      if (!string.IsNullOrEmpty(seltaroTypeString))
      {
        string[] seltaroTypes = seltaroTypeString.Split(',');
        foreach (string seltaroType in seltaroTypes)
        {
          // Parsed and pushed exactly like prev_category, so the last value in the string becomes
          // the top of the stack.
          PrevScoreSeltaroType.Push((uint)int.Parse(seltaroType));
        }
      }
    }
  }

  /// <summary>
  /// ローカルデータからデータを読み込む
  /// </summary>
  /// <returns></returns>
  public bool ReadData(List<SeltaroDisplayObject> hdoList)
  {
    // Returns false without touching any property when the file is absent.
    if (!File.Exists(SAVE_DATA_PATH)) return false;

    string json = SaveDataUtility.ReadTextFromBinaryFile(SAVE_DATA_PATH, true);
    // If the text does not deserialize to a JSON object, data is null and SetData throws on its
    // first ContainsKey call.
    Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
    DeviceConsole.Log("-SH-:BlackholeContinueData::ReadData json : " + json);
    
    // The tile list is passed through so the saved undo ids can be matched to tiles on the current
    // board.
    SetData(data, hdoList);

    return true;
  }

  /// <summary>
  /// ローカルデータにデータを保存
  /// </summary>
  public void WriteData()
  {
    // Listを辞書に変換
    Dictionary<string, object> continueDatas = new Dictionary<string, object>()
      {
        {"event_id",            EventId },
        {"event_type",          EventType },
        {"round",               Round },
        {"continue_round",      ContinueRound },
        {"stacking_count",      StackingCount },
        {"set_24_rate",         Set24Rate },
        {"dat_file",            DatFile },
        {"random_seed",         RandomSeed },
        {"score",               Score },
        {"seltaro_combo",           SeltaroCombo },
        {"shuffle_num",         ShuffleNum },
        {"hintList",            HintList },
        {"mode",                Mode },
        {"undo_num",            UndoNum },
        {"max_hint",            MaxHint },
        {"max_undo",            MaxUndo },
        {"prev_score_total",    PrevScoreTotal },
        {"is_deadlocked",       IsDeadlocked }
      };

    // アンドゥ
    List<List<int>> undoList = new List<List<int>>();
    // Enumerating a Stack yields items from top to bottom, so the first pair written is the top of
    // UndoBuffer; SetData reverses this list before pushing.
    foreach (SeltaroDisplayObjectPair pair in UndoBuffer)
    {
      List<int> undo = new List<int>();
      undo.Add(pair.seltaro1.seltaroObject.id);
      undo.Add(pair.seltaro2.seltaroObject.id);

      undoList.Add(undo);
    }
    continueDatas.Add("undoList", undoList);

    // 得点履歴
    string getScoreHistoryString = string.Empty;
    // LINQ Reverse yields the stack from bottom to top, so a stack built by pushing 10, 20 and 30
    // is written as "10,20,30" once the trailing comma is trimmed; an empty stack yields an empty
    // string.
    foreach (int history in GetScoreHistory.Reverse())
    {
      getScoreHistoryString += history + ",";
    }
    getScoreHistoryString = getScoreHistoryString.TrimEnd(',');
    continueDatas.Add("get_score_history", getScoreHistoryString);

    // 前のレイヤー
    getScoreHistoryString = string.Empty;
    // The same string variable is reused for each remaining stack, each written bottom-first in
    // the same way.
    foreach (ushort category in PrevCategory.Reverse())
    {
      getScoreHistoryString += category + ",";
    }
    getScoreHistoryString = getScoreHistoryString.TrimEnd(',');
    continueDatas.Add("prev_category", getScoreHistoryString);

    getScoreHistoryString = string.Empty;
    foreach (uint type in PrevScoreSeltaroType.Reverse())
    {
      getScoreHistoryString += type + ",";
    }
    getScoreHistoryString = getScoreHistoryString.TrimEnd(',');
    continueDatas.Add("prev_score_seltaro_type", getScoreHistoryString);

    // Json形式で書き出す
    string json = MiniJSON.Json.Serialize(continueDatas);
    SaveDataUtility.WriteBytesFromText(SAVE_DATA_PATH, json, 0x1000000, true);

    DeviceConsole.Log("-SH-:BlackholeContinueData::WriteData json : " + json);
  }

  /// <summary>
  /// 保存データを削除する
  /// </summary>
  public void DeleteFile()
  {
    // Deleting only when the file exists makes a call with no saved game do nothing.
    if (File.Exists(SAVE_DATA_PATH))
    {
      File.Delete(SAVE_DATA_PATH);
    }
  }
}
}
