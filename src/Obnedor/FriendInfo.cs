/*
 * Holds one friend's profile from the API (friend code, base character, five equipped item slots,
 * greeting timestamp, friend-slot counts and a list of item ids) and converts it to and from JSON
 * for local storage. The request-data constructor fills it through SetData with the inherited data
 * dictionary. SetData(AvatarItemData) later overwrites only the equipped slots. GetJson and
 * SetJson round-trip every field except greetingDate, which SetJson rebuilds by parsing greeting.
 */
using System;
using System.Collections.Generic;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// フレンド情報受信API
    /// </summary>
    public class FriendInfo : ApiDataBase
    {
        /// <summary>受信したデータ一覧</summary>
        public string friend_code = string.Empty;
        public int base_chara = -1;
        public int item_body;
        public int item_head;
        public int item_tail;
        public int item_accessory1;
        public int item_background;
        /// <summary>
        /// greeting and greetingDate are kept in step only by SetData and SetJson. After the
        /// parameterless constructor, greetingDate is still default(DateTime), not the parse of
        /// this default text.
        /// </summary>
        public string greeting = "1970-01-01 09:00:00";
        public DateTime greetingDate;
        public int friend_slot_buy_max;
        public int friend_slot_buy;
        public int friend_slot_area_max;
        public int friend_slot_max;
        /// <summary>
        /// Item ids in the order the response dictionary enumerates them. GetJson stores them as
        /// one comma-joined string.
        /// </summary>
        public List<int> item = new List<int>();

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public FriendInfo() { }
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="requestData"></param>
        public FriendInfo(MFRequestData requestData)
            : base(requestData)
        {
            // data is not declared in this class, so it comes from the base class, which receives
            // requestData.
            SetData(data);
        }

        /// <summary>
        /// APIから受け取ったデータを格納する
        /// </summary>
        public void SetData(Dictionary<string, object> data)
        {
            // Null or empty input leaves every field at its previous value, so an empty response
            // does not wipe an earlier fill.
            if (data == null || data.Count == 0)
            {
                return;
            }

            // Each key is read through the Dictionary indexer. A missing key throws
            // KeyNotFoundException partway through and leaves the fields read before it already
            // overwritten.
            friend_code = data["friend_code"].ToString();
            base_chara = ObnedorTools.ToInt(data["base_chara"]);
            item_body = ObnedorTools.ToInt(data["item_body"]);
            item_head = ObnedorTools.ToInt(data["item_head"]);
            item_tail = ObnedorTools.ToInt(data["item_tail"]);
            item_accessory1 = ObnedorTools.ToInt(data["item_accessory1"]);
            item_background = ObnedorTools.ToInt(data["item_background"]);
            greeting = data["greeting"].ToString();
            greetingDate = DateUtil.Parse(greeting);

            friend_slot_buy_max = ObnedorTools.ToInt(data["friend_slot_buy_max"]);
            friend_slot_buy = ObnedorTools.ToInt(data["friend_slot_buy"]);
            friend_slot_area_max = ObnedorTools.ToInt(data["friend_slot_area_max"]);
            friend_slot_max = ObnedorTools.ToInt(data["friend_slot_max"]);

            // The list is cleared before refilling, so calling SetData twice does not append a
            // second copy of the items.
            if (item.Count > 0)
            {
                item.Clear();
            }

            Dictionary<string, object> itemDic = ObnedorTools.ToSimpleDictionary(data["item"]);
            foreach (var itemValue in itemDic.Values)
            {
                item.Add(ObnedorTools.ToInt(itemValue));
            }
        }

        /// <summary>
        /// Copies only the five equipped slots from the avatar data. Friend code, greeting, slot
        /// counts and the item list stay as they were, and null input changes nothing.
        /// </summary>
        public void SetData(AvatarItemData data)
        {
            if (data == null)
            {
                return;
            }

            item_body = data.body;
            item_head = data.head;
            item_tail = data.tail;
            item_accessory1 = data.accessory1;
            item_background = data.background;
        }

        public string GetJson()
        {
            Dictionary<string, object> tempDic = new Dictionary<string, object>();
            tempDic["friend_code"] = friend_code;
            tempDic["base_chara"] = base_chara;
            tempDic["item_body"] = item_body;
            tempDic["item_head"] = item_head;
            tempDic["item_tail"] = item_tail;
            tempDic["item_accessory1"] = item_accessory1;
            tempDic["item_background"] = item_background;
            tempDic["greeting"] = greeting;
            tempDic["friend_slot_buy_max"] = friend_slot_buy_max;
            tempDic["friend_slot_buy"] = friend_slot_buy;
            tempDic["friend_slot_area_max"] = friend_slot_area_max;
            tempDic["friend_slot_max"] = friend_slot_max;

            // Flattens the item list to one string: items 3, 7 and 12 become "3,7,12", and an
            // empty list gives an empty string.
            string itemStr = string.Empty;
            foreach (int value in item)
            {
                itemStr += value.ToString() + ",";
            }
            // TrimEnd removes the trailing comma the loop leaves after the last id.
            itemStr = itemStr.TrimEnd(',');
            tempDic["item"] = itemStr;

            return MiniJSON.Json.Serialize(tempDic);
        }


        /// <summary>
        /// Returns true only when every key was read. On any exception it logs the message and
        /// returns false, and fields set before the failure keep their new values. The item list is
        /// replaced with a new instance rather than cleared, so a reference taken earlier keeps the
        /// old ids.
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

                friend_code = tempDic["friend_code"].ToString();
                base_chara = ObnedorTools.ToInt(tempDic["base_chara"]);
                item_body = ObnedorTools.ToInt(tempDic["item_body"]);
                item_head = ObnedorTools.ToInt(tempDic["item_head"]);
                item_tail = ObnedorTools.ToInt(tempDic["item_tail"]);
                item_accessory1 = ObnedorTools.ToInt(tempDic["item_accessory1"]);
                item_background = ObnedorTools.ToInt(tempDic["item_background"]);
                greeting = tempDic["greeting"].ToString();
                greetingDate = DateUtil.Parse(greeting);
                friend_slot_buy_max = ObnedorTools.ToInt(tempDic["friend_slot_buy_max"]);
                friend_slot_buy = ObnedorTools.ToInt(tempDic["friend_slot_buy"]);
                friend_slot_area_max = ObnedorTools.ToInt(tempDic["friend_slot_area_max"]);
                friend_slot_max = ObnedorTools.ToInt(tempDic["friend_slot_max"]);

                // An empty saved item string yields no entries, so the item list stays empty.
                item = new List<int>();
                // Reverses GetJson's join: "3,7,12" splits into three entries, and each one is
                // converted back with ToInt.
                string[] itemStr = tempDic["item"].ToString().Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                if (itemStr != null && itemStr.Length > 0)
                {
                    foreach (string value in itemStr)
                    {
                        item.Add(ObnedorTools.ToInt(value));
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                DeviceConsole.Log("FriendInfo.SetJson:" + e.Message);
            }
            return false;
        }
    }
}
