/*
 * Holds a survival game in progress so it can be resumed later. WriteData gathers the properties
 * into a dictionary, serializes it as JSON and saves it to a fixed file under the persistent data
 * path. ReadData reads that file back and hands the parsed dictionary to SetData. Undo pairs are
 * stored as pairs of ids; on load they are matched against the live display objects passed in,
 * killed, and pushed back as pairs. The three history stacks are saved as comma-separated strings
 * written oldest first, so pushing them in order on load puts the same value back on top.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Obnedor.UniLib;

namespace Obnedor
{
  public class SurvivalContinueData
  {
    private readonly string SAVE_DATA_PATH = Application.persistentDataPath + "/continue_survival.dat";

    /// <summary>
    /// The collections start empty, so SetData and WriteData can use them without null checks.
    /// </summary>
    public SurvivalContinueData()
    {
      GetScoreHistory = new Stack<int>();
      PrevCategory = new Stack<ushort>();
      PrevScoreSeltaroType = new Stack<uint>();
      HintList = new List<int>();
      UndoBuffer = new Stack<SeltaroDisplayObjectPair>();
    }

    public int EventId { get; set; }
    public string EventType { get; set; }
    public int Round { get; set; }
    public int ContinueRound { get; set; }
    public int StackingCount { get; set; }
    public float Set24Rate { get; set; }
    public byte[] DatFile { get; set; }
    public int RandomSeed { get; set; }
    public int Score { get; set; }
    public int SeltaroCombo { get; set; }
    public int ShuffleNum { get; set; }
    public List<int> HintList { get; set; }
    public int Mode { get; set; }
    public int UndoNum { get; set; }
    public int MaxHint { get; set; }
    public int MaxUndo { get; set; }
    public int PrevScoreTotal { get; set; }
    public bool IsDeadlocked { get; set; }
    public Stack<SeltaroDisplayObjectPair> UndoBuffer { get; set; }
    public Stack<int> GetScoreHistory { get; set; }
    public Stack<ushort> PrevCategory { get; set; }
    public Stack<uint> PrevScoreSeltaroType { get; set; }

    /// <summary>
    /// A key missing from data leaves the matching property unchanged. Only HintList and UndoBuffer
    /// are cleared here; the three history stacks are pushed onto as they stand, so they must be
    /// empty before a load.
    /// </summary>
    public void SetData(Dictionary<string, object> data, List<SeltaroDisplayObject> hdoList)
    {
      HintList.Clear();
      UndoBuffer.Clear();

      if (data.ContainsKey("event_id"))
        EventId = ObnedorTools.ToInt(data["event_id"], 0);
      if (data.ContainsKey("event_type"))
        EventType = data["event_type"].ToString();
      if (data.ContainsKey("round"))
        Round = ObnedorTools.ToInt(data["round"], 0);
      if (data.ContainsKey("continue_round"))
        ContinueRound = ObnedorTools.ToInt(data["continue_round"], 0);
      if (data.ContainsKey("stacking_count"))
        StackingCount = ObnedorTools.ToInt(data["stacking_count"], 0);
      if (data.ContainsKey("set_24_rate"))
        Set24Rate = Convert.ToSingle(data["set_24_rate"]);
      if (data.ContainsKey("dat_file"))
      {
        List<object> datList = ShanghaiTools.ToList<object>(data["dat_file"]);
        List<byte> bytes = new List<byte>();
        foreach (object value in datList)
        {
          // Each element must be a boxed long, or unboxing throws InvalidCastException. The byte
          // cast keeps only the low 8 bits, so 300 becomes 44.
          bytes.Add((byte)(long)value);
        }
        DatFile = bytes.ToArray();
      }
      if (data.ContainsKey("random_seed"))
        RandomSeed = ObnedorTools.ToInt(data["random_seed"], 0);
      if (data.ContainsKey("score"))
        Score = ObnedorTools.ToInt(data["score"], 0);
      if (data.ContainsKey("prev_score_total"))
        PrevScoreTotal = ObnedorTools.ToInt(data["prev_score_total"], 0);
      if (data.ContainsKey("seltaro_combo"))
        SeltaroCombo = ObnedorTools.ToInt(data["seltaro_combo"], 0);
      if (data.ContainsKey("max_hint"))
        MaxHint = ObnedorTools.ToInt(data["max_hint"], 0);
      if (data.ContainsKey("max_undo"))
        MaxUndo = ObnedorTools.ToInt(data["max_undo"], 0);
      if (data.ContainsKey("shuffle_num"))
        ShuffleNum = ObnedorTools.ToInt(data["shuffle_num"], 0);
      if (data.ContainsKey("hintList"))
      {
        List<object> hints = ShanghaiTools.ToList<object>(data["hintList"]);
        foreach (object hint in hints)
        {
          HintList.Add(ObnedorTools.ToInt(hint, 0));
        }
      }
      if (data.ContainsKey("mode"))
        Mode = ObnedorTools.ToInt(data["mode"], 0);
      if (data.ContainsKey("undo_num"))
        UndoNum = ObnedorTools.ToInt(data["undo_num"], 0);
      if (data.ContainsKey("is_deadlocked"))
        IsDeadlocked = ObnedorTools.ToBool(data["is_deadlocked"]);
      if (data.ContainsKey("undoList"))
      {
        List<List<object>> undoList = ShanghaiTools.ToList<List<object>>(data["undoList"]);
        // WriteData lists pairs from the stack's top downward, so reversing before pushing puts
        // the saved top back on top. Saved [A,B,C], with A on top, is pushed as C, B, A.
        undoList.Reverse();
        foreach (List<object> pair in undoList)
        {
          List<object> ids = pair;
          // Both ids must match an object in hdoList; if Find returns null, the Kill call throws.
          SeltaroDisplayObject seltaro1 = hdoList.Find(obj => obj.seltaroObject.id == ObnedorTools.ToInt(ids[0], 0));
          SeltaroDisplayObject seltaro2 = hdoList.Find(obj => obj.seltaroObject.id == ObnedorTools.ToInt(ids[1], 0));
          seltaro1.Kill(true);
          seltaro2.Kill(true);
          UndoBuffer.Push(new SeltaroDisplayObjectPair(seltaro1, seltaro2));
        }
      }
      if (data.ContainsKey("get_score_history"))
      {
        string history = data["get_score_history"].ToString();
        if (!string.IsNullOrEmpty(history))
        {
          string[] values = history.Split(new char[] { ',' });
          foreach (string value in values)
          {
            GetScoreHistory.Push(ObnedorTools.ToInt(value, 0));
          }
        }
      }
      if (data.ContainsKey("prev_category"))
      {
        string categories = data["prev_category"].ToString();
        if (!string.IsNullOrEmpty(categories))
        {
          string[] values = categories.Split(new char[] { ',' });
          foreach (string value in values)
          {
            // int.Parse throws FormatException on a non-numeric entry. The cast to ushort is
            // unchecked, so 65536 becomes 0.
            PrevCategory.Push((ushort)int.Parse(value));
          }
        }
      }
      if (data.ContainsKey("prev_score_seltaro_type"))
      {
        string seltaroTypes = data["prev_score_seltaro_type"].ToString();
        if (!string.IsNullOrEmpty(seltaroTypes))
        {
          string[] values = seltaroTypes.Split(new char[] { ',' });
          foreach (string value in values)
          {
            PrevScoreSeltaroType.Push((uint)int.Parse(value));
          }
        }
      }
    }

    /// <summary>
    /// Returns false and changes nothing when the file is missing. If the text does not parse to a
    /// JSON object, data is null and SetData throws on its first key lookup.
    /// </summary>
    public bool ReadData(List<SeltaroDisplayObject> hdoList)
    {
      if (!System.IO.File.Exists(SAVE_DATA_PATH))
        return false;

      string json = SaveDataUtility.ReadTextFromBinaryFile(SAVE_DATA_PATH, true);
      Dictionary<string, object> data = MiniJSON.Json.Deserialize(json) as Dictionary<string, object>;
      DeviceConsole.Log("-SH-:SurvivalContinueData::ReadData json : " + json);
      SetData(data, hdoList);
      return true;
    }

    public void WriteData()
    {
      Dictionary<string, object> data = new Dictionary<string, object>()
      {
        { "event_id", EventId },
        { "event_type", EventType },
        { "round", Round },
        { "continue_round", ContinueRound },
        { "stacking_count", StackingCount },
        { "set_24_rate", Set24Rate },
        { "dat_file", DatFile },
        { "random_seed", RandomSeed },
        { "score", Score },
        { "seltaro_combo", SeltaroCombo },
        { "shuffle_num", ShuffleNum },
        { "hintList", HintList },
        { "mode", Mode },
        { "undo_num", UndoNum },
        { "max_hint", MaxHint },
        { "max_undo", MaxUndo },
        { "prev_score_total", PrevScoreTotal },
        { "is_deadlocked", IsDeadlocked }
      };

      // Each undo entry is saved as a two-element id list, in stack order with the top first.
      List<List<int>> undoList = new List<List<int>>();
      foreach (SeltaroDisplayObjectPair pair in UndoBuffer)
      {
        List<int> ids = new List<int>();
        ids.Add(pair.seltaro1.seltaroObject.id);
        ids.Add(pair.seltaro2.seltaroObject.id);
        undoList.Add(ids);
      }
      data.Add("undoList", undoList);

      string text = string.Empty;
      // A stack enumerates from top to bottom, so Reverse yields the oldest value first. Pushes of
      // 10, 20 and 30 are written as "10,20,30", and SetData pushing them in that order leaves 30
      // on top again.
      foreach (int score in GetScoreHistory.Reverse())
      {
        text = text + score + ",";
      }
      // TrimEnd drops the trailing comma. An empty stack yields an empty string, which SetData
      // skips.
      text = text.TrimEnd(new char[] { ',' });
      data.Add("get_score_history", text);

      text = string.Empty;
      foreach (ushort category in PrevCategory.Reverse())
      {
        text = text + category + ",";
      }
      text = text.TrimEnd(new char[] { ',' });
      data.Add("prev_category", text);

      text = string.Empty;
      foreach (uint seltaroType in PrevScoreSeltaroType.Reverse())
      {
        text = text + seltaroType + ",";
      }
      text = text.TrimEnd(new char[] { ',' });
      data.Add("prev_score_seltaro_type", text);

      string json = MiniJSON.Json.Serialize(data);
      SaveDataUtility.WriteBytesFromText(SAVE_DATA_PATH, json, 16777216, true);
      DeviceConsole.Log("-SH-:SurvivalContinueData::WriteData json : " + json);
    }

    /// <summary>
    /// Once the file is removed, the next ReadData returns false.
    /// </summary>
    public void DeleteFile()
    {
      if (System.IO.File.Exists(SAVE_DATA_PATH))
        System.IO.File.Delete(SAVE_DATA_PATH);
    }
  }
}
