/*
 * Wraps a stage number from server data: SetData reads "stageno" as an int into StageNo, the
 * parameterless constructor leaves it 0, and a missing key throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;
using Obnedor.UniLib;

namespace Obnedor
{
  public class StageRestore : ApiDataBase
  {
    public StageRestore()
    {
    }

    public StageRestore(MFRequestData requestData) : base(requestData)
    {
      SetData(data);
    }

    public int StageNo { get; private set; }

    /// <summary>
    /// サーバから取得したデータを共通オブジェクトに格納します。
    /// </summary>
    /// <param name="data"></param>
    public void SetData(Dictionary<string, object> data)
    {
      StageNo = data["stageno"].ToInt(0);
    }
  }
}
