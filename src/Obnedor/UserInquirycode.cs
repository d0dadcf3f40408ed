/*
 * Wraps one string from server data: SetData stores the "inquirycode" value's string form in Code,
 * the parameterless constructor leaves it null, and a missing key throws KeyNotFoundException.
 */
using System.Collections.Generic;
using UnityEngine;

namespace Obnedor
{
  public class UserInquirycode : ApiDataBase
  {
    public UserInquirycode()
    {
    }

    public UserInquirycode(MFRequestData requestData) : base(requestData)
    {
      SetData(data);
    }

    public string Code { get; private set; }

    /// <summary>
    /// サーバから取得したデータを共通オブジェクトに格納します。
    /// </summary>
    /// <param name="data"></param>
    public void SetData(Dictionary<string, object> data)
    {
      Code = data["inquirycode"].ToString();
    }
  }
}
