/*
 * Wraps one server flag: SetData reads "is_purchase" as an int into IsPurchase, the parameterless
 * constructor leaves it 0, and a missing key throws KeyNotFoundException.
 */
using System.Collections.Generic;
using Obnedor.UniLib;

namespace Obnedor
{
  public class ShopIspurchase
  {
    public ShopIspurchase()
    {
    }

    public ShopIspurchase(Dictionary<string, object> data) : this()
    {
      SetData(data);
    }

    public int IsPurchase { get; private set; }


    /// <summary>
    /// サーバから取得したデータを共通オブジェクトに格納します。
    /// </summary>
    /// <param name="data"></param>
    public void SetData(Dictionary<string, object> data)
    {
      IsPurchase = data["is_purchase"].ToInt(0);
    }
  }
}
