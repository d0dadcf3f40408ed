/*
 * Reads the account handover code from the API response into Code, which stays null when the
 * parameterless constructor is used.
 */
using System.Collections.Generic;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// 引継ぎコード受信API
    /// </summary>
    public class HandoverCode : ApiDataBase
    {
        /// <summary>受信したデータ一覧</summary>
        public string Code { get; private set; }

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public HandoverCode() { }
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="requestData"></param>
        public HandoverCode(MFRequestData requestData)
            : base(requestData)
        {
            SetData(data);
        }

        /// <summary>
        /// APIから受け取ったデータを格納する
        /// </summary>
        public void SetData(Dictionary<string, object> data)
        {
            // No null or empty check comes before the lookup, and a missing key throws
            // KeyNotFoundException.
            Code = data["handover_code"].ToString();
        }
    }
}
