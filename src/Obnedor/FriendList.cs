/*
 * Holds the friend list returned by the API as FriendUserData entries. Callers can look a friend
 * up by member id or friend code, collect member ids, and save or restore the whole list as JSON.
 * SetData builds each entry through the constructor, which goes through Set and so clamps the
 * cleared area. SetJson restores entries field by field without that clamp. GetJson writes each
 * friend as its own JSON string under keys "0", "1" and so on, and SetJson reads those strings
 * back.
 */
using System;
using System.Collections.Generic;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// フレンド情報一覧受信API
    /// </summary>
    public class FriendList : ApiDataBase
    {
        /// <summary>
        /// Public, and replaced wholesale by SetJson, so code that kept a reference to the old list
        /// does not see restored friends.
        /// </summary>
        public List<FriendUserData> list = new List<FriendUserData>();

        /// <summary>
        /// フレンド数.
        /// </summary>
        public int FriendsCount
        {
            get
            {
                // Returns 0 if the public field has been set to null. Otherwise it returns the
                // entry count, repeated members included.
                if (list == null) return 0;
                return list.Count;
            }
        }

        /// <summary>
        /// ユーザーデータクラス
        /// </summary>
        public class FriendUserData
        {
            /// <summary>
            /// -1 marks an entry that has never been filled with a member id.
            /// </summary>
            public int member = -1;
            public string friend_code = string.Empty;
            public string nickname = string.Empty;
            public int max_area;
            public int max_stage;
            public int ex_point;
            public int base_chara = -1;
            public int item_body;
            public int item_head;
            public int item_tail;
            public int item_accessory1;
            public int item_background;
            public string regist_time = string.Empty;

            public FriendUserData() { }

            /// <summary>
            /// Goes through Set, so the area clamp applies to every entry built this way, clones
            /// included.
            /// </summary>
            public FriendUserData(
                int member,
                string friend_code,
                string nickname,
                int max_area,
                int max_stage,
                int ex_point,
                int base_chara,
                int item_body,
                int item_head,
                int item_tail,
                int item_accessory1,
                int item_background,
                string regist_time)
            {
                Set(member, friend_code, nickname, max_area, max_stage, ex_point, base_chara, item_body, item_head, item_tail, item_accessory1, item_background, regist_time);
            }

            public void Set(
                int member,
                string friend_code,
                string nickname,
                int max_area,
                int max_stage,
                int ex_point,
                int base_chara,
                int item_body,
                int item_head,
                int item_tail,
                int item_accessory1,
                int item_background,
                string regist_time)
            {
                // Example: max_area 15 with max_stage 3 is stored as area 14, stage 100. A
                // max_area of 14 or lower passes through unchanged, together with its stage.
                if (max_area > 14)     // 14エリアまでしか存在しないのに、それ以上のデータが送られてきたら14のクリアとして扱う.
                {
                    max_area = 14;
                    max_stage = 100;
                }
                this.member = member;
                this.friend_code = friend_code;
                this.nickname = nickname;
                this.max_area = max_area;
                this.max_stage = max_stage;
                this.ex_point = ex_point;
                this.base_chara = base_chara;
                this.item_body = item_body;
                this.item_head = item_head;
                this.item_tail = item_tail;
                this.item_accessory1 = item_accessory1;
                this.item_background = item_background;
                this.regist_time = regist_time;
            }

            /// <summary>
            /// Builds a separate instance with the same values. The fields are already clamped, so
            /// passing them through Set again leaves them unchanged.
            /// </summary>
            public FriendUserData Clone()
            {
                return new FriendUserData(member, friend_code, nickname, max_area, max_stage, ex_point, base_chara, item_body, item_head, item_tail, item_accessory1, item_background, regist_time);
            }

            /// <summary>
            /// Writes all thirteen fields under the same key names the API response uses, so
            /// SetJson can read them back.
            /// </summary>
            public string GetJson()
            {
                Dictionary<string, object> tempDic = new Dictionary<string, object>();
                tempDic["member"] = member;
                tempDic["friend_code"] = friend_code;
                tempDic["nickname"] = nickname;
                tempDic["max_area"] = max_area;
                tempDic["max_stage"] = max_stage;
                tempDic["ex_point"] = ex_point;
                tempDic["base_chara"] = base_chara;
                tempDic["item_body"] = item_body;
                tempDic["item_head"] = item_head;
                tempDic["item_tail"] = item_tail;
                tempDic["item_accessory1"] = item_accessory1;
                tempDic["item_background"] = item_background;
                tempDic["regist_time"] = regist_time;

                return MiniJSON.Json.Serialize(tempDic);
            }
            /// <summary>
            /// Assigns fields directly instead of calling Set, so a saved max_area above 14 is
            /// restored as is. On a missing key or unreadable JSON it logs and returns false, and
            /// fields set before the failure keep their new values.
            /// </summary>
            public bool SetJson(string json)
            {
                if (string.IsNullOrEmpty(json))
                {
                    return false;
                }
                try
                {
                    Dictionary<string, object> tempDic = ObnedorTools.ToSimpleDictionary(MiniJSON.Json.Deserialize(json));
                    member = ObnedorTools.ToInt(tempDic["member"]);
                    friend_code = tempDic["friend_code"].ToString();
                    nickname = tempDic["nickname"].ToString();
                    max_area = ObnedorTools.ToInt(tempDic["max_area"]);
                    max_stage = ObnedorTools.ToInt(tempDic["max_stage"]);
                    ex_point = ObnedorTools.ToInt(tempDic["ex_point"]);
                    base_chara = ObnedorTools.ToInt(tempDic["base_chara"]);
                    item_body = ObnedorTools.ToInt(tempDic["item_body"]);
                    item_head = ObnedorTools.ToInt(tempDic["item_head"]);
                    item_tail = ObnedorTools.ToInt(tempDic["item_tail"]);
                    item_accessory1 = ObnedorTools.ToInt(tempDic["item_accessory1"]);
                    item_background = ObnedorTools.ToInt(tempDic["item_background"]);
                    regist_time = tempDic["regist_time"].ToString();

                    return true;
                }
                catch (Exception e)
                {
                    DeviceConsole.Log("FriendList.FriendUserData.SetJson:" + e.Message);
                }
                return false;
            }
        }
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public FriendList() { }
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="requestData"></param>
        public FriendList(MFRequestData requestData)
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
            // Null or empty input returns early and keeps the current list.
            if (data == null || data.Count == 0)
            {
                return;
            }

            if (list.Count > 0)
            {
                list.Clear();
            }

            // Builds one friend per response value, in dictionary enumeration order; the keys
            // themselves are ignored. A value missing any field throws out of the loop and leaves
            // the list only partly refilled.
            foreach (var value in data.Values)
            {
                Dictionary<string, object> tempDic = ObnedorTools.ToSimpleDictionary(value);

                FriendUserData userData = new FriendUserData(
                    ObnedorTools.ToInt(tempDic["member"]),
                    tempDic["friend_code"].ToString(),
                    tempDic["nickname"].ToString(),
                    ObnedorTools.ToInt(tempDic["max_area"]),
                    ObnedorTools.ToInt(tempDic["max_stage"]),
                    ObnedorTools.ToInt(tempDic["ex_point"]),
                    ObnedorTools.ToInt(tempDic["base_chara"]),
                    ObnedorTools.ToInt(tempDic["item_body"]),
                    ObnedorTools.ToInt(tempDic["item_head"]),
                    ObnedorTools.ToInt(tempDic["item_tail"]),
                    ObnedorTools.ToInt(tempDic["item_accessory1"]),
                    ObnedorTools.ToInt(tempDic["item_background"]),
                    tempDic["regist_time"].ToString());
                list.Add(userData);
            }
        }

        /// <summary>
        /// 指定されたユーザーIDの情報を返す. 見つからない場合はnullを返す
        /// </summary>
        public FriendUserData GetUserData(int member_id)
        {
            // Linear search that returns the first entry with a matching member id, or null.
            if (list == null || list.Count == 0)
            {
                return null;
            }

            foreach (FriendUserData data in list)
            {
                if (data.member == member_id)
                {
                    return data;
                }
            }

            return null;
        }
        public FriendUserData GetUserDataByFriendCode(string friend_code)
        {
            if (list == null || list.Count == 0)
            {
                return null;
            }

            // A code that fails the validity check returns null without scanning, even if an entry
            // holds that exact string.
            if (!UserDataUtil.IsValidityFriendCode(friend_code))
            {
                return null;
            }

            foreach (var data in list)
            {
                // string.Equals here is an ordinal, case-sensitive comparison, and the first match
                // wins.
                if (data.friend_code.Equals(friend_code))
                {
                    return data;
                }
            }

            return null;
        }

        /// <summary>
        /// 指定されたユーザーがフレンド登録されているかを返す
        /// </summary>
        public bool IsFriend(int member_id)
        {
            // True exactly when GetUserData finds an entry.
            return (GetUserData(member_id) != null) ? true : false;
        }

        /// <summary>
        /// フレンドの会員IDのリストを返す
        /// </summary>
        public List<int> GetIdList()
        {
            // Ids come out in list order, and repeated members appear repeatedly.
            List<int> ret = new List<int>();
            foreach (FriendUserData data in list)
            {
                ret.Add(data.member);
            }

            return ret;
        }

        public string GetJson()
        {
            Dictionary<string, object> tempDic = new Dictionary<string, object>();
            int friendNum = 0;
            foreach (FriendUserData friend in list)
            {
                // Each value is a JSON string, not a nested object, so the outer JSON holds
                // escaped inner JSON. An empty list serializes as an empty object.
                tempDic[friendNum.ToString()] = friend.GetJson();
                friendNum++;
            }

            return MiniJSON.Json.Serialize(tempDic);
        }
        public bool SetJson(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }

            // The list is replaced before parsing, so a failed restore leaves it empty or holding
            // only the entries read before the error.
            list = new List<FriendUserData>();
            try
            {
                Dictionary<string, object> tempDic = ObnedorTools.ToSimpleDictionary(MiniJSON.Json.Deserialize(json));
                foreach (var value in tempDic.Values)
                {
                    FriendUserData friend = new FriendUserData();
                    // The inner SetJson result is not checked, so an entry whose JSON cannot be
                    // read is still added with default or partly set fields.
                    friend.SetJson(value.ToString());

                    list.Add(friend);
                }
                return true;
            }
            catch (Exception e)
            {
                DeviceConsole.Log("FriendList.SetJson:" + e.Message);
            }
            return false;
        }
    }
}
