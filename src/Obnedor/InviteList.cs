/*
 * Holds the list of invited users from the API. Each entry has a member id, nickname, cleared area
 * and stage, and four equipped item slots. SetData clears and rebuilds the list from the response
 * values, and GetUserData finds an entry by member id. This class has no JSON save or restore.
 */
using System.Collections.Generic;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// 招待者情報受信API
    /// </summary>
    public class InviteList : ApiDataBase
    {
        public List<InviteUserData> list = new List<InviteUserData>();

        /// <summary>
        /// ユーザーデータクラス
        /// </summary>
        public class InviteUserData
        {
            /// <summary>
            /// -1 marks an entry that has never been filled with a member id.
            /// </summary>
            public int member = -1;
            public string nickname = string.Empty;
            public int max_area;
            public int max_stage;
            public int item_body;
            public int item_head;
            public int item_accessory1;
            public int item_background;

            public InviteUserData() { }

            public InviteUserData(
                int member,
                string nickname,
                int max_area,
                int max_stage,
                int item_body,
                int item_head,
                int item_accessory1,
                int item_background)
            {
                Set(member, nickname, max_area, max_stage, item_body, item_head, item_accessory1, item_background);
            }

            /// <summary>
            /// Stores the arguments as given, with no range check on area or stage.
            /// </summary>
            public void Set(
                int member,
                string nickname,
                int max_area,
                int max_stage,
                int item_body,
                int item_head,
                int item_accessory1,
                int item_background)
            {
                this.member = member;
                this.nickname = nickname;
                this.max_area = max_area;
                this.max_stage = max_stage;
                this.item_body = item_body;
                this.item_head = item_head;
                this.item_accessory1 = item_accessory1;
                this.item_background = item_background;
            }
        }
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public InviteList() { }
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="requestData"></param>
        public InviteList(MFRequestData requestData)
            : base(requestData)
        {
            // data is inherited from the base class and holds the parsed response for requestData.
            SetData(data);
        }

        /// <summary>
        /// APIから受け取ったデータを格納する
        /// </summary>
        public void SetData(Dictionary<string, object> data)
        {
            // Null or empty input returns early and keeps any entries already in the list.
            if (data == null || data.Count == 0)
            {
                return;
            }

            if (list.Count > 0)
            {
                list.Clear();
            }

            // Builds one user per response value, in enumeration order; keys are ignored. A value
            // missing any of the eight fields throws KeyNotFoundException and leaves the list
            // partly rebuilt.
            foreach (var value in data.Values)
            {
                Dictionary<string, object> tempDic = ObnedorTools.ToSimpleDictionary(value);

                InviteUserData userData = new InviteUserData(
                    ObnedorTools.ToInt(tempDic["member"]),
                    tempDic["nickname"].ToString(),
                    ObnedorTools.ToInt(tempDic["max_area"]),
                    ObnedorTools.ToInt(tempDic["max_stage"]),
                    ObnedorTools.ToInt(tempDic["item_body"]),
                    ObnedorTools.ToInt(tempDic["item_head"]),
                    ObnedorTools.ToInt(tempDic["item_accessory1"]),
                    ObnedorTools.ToInt(tempDic["item_background"]));
                list.Add(userData);
            }
        }

        /// <summary>
        /// 指定されたユーザーIDの情報を返す. 見つからない場合はnullを返す
        /// </summary>
        public InviteUserData GetUserData(int member_id)
        {
            if (list == null || list.Count == 0)
            {
                return null;
            }

            // Linear scan that returns the first entry whose member matches. Returns null when
            // none matches or the list is empty.
            foreach (InviteUserData data in list)
            {
                if (data.member == member_id)
                {
                    return data;
                }
            }

            return null;
        }
    }
}
