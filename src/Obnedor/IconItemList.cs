/*
 * Holds the icon items returned by the API. Each has an id, a base character, a status and a
 * resource string from which its item type and file name are derived. SetData builds entries from
 * the response, and GetIconItemData finds one by id. GetJson and SetJson save and restore the
 * list, storing each item as its own JSON string under keys "0", "1" and so on. On restore, type
 * and filename are read back from the saved values rather than derived again from resource.
 */
using System;
using System.Collections.Generic;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// アイコン情報受信API
    /// </summary>
    public class IconItemList : ApiDataBase
    {
        public List<IconItemData> list = new List<IconItemData>();

        /// <summary>
        /// コンストラクタ.
        /// </summary>
        public IconItemList() { }
        /// <summary>
        /// コンストラクタ.
        /// </summary>
        /// <param name="requestData"></param>
        public IconItemList(MFRequestData requestData)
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

            // Builds one item per response value, in enumeration order. A value lacking any of the
            // four keys throws and leaves the list partly refilled.
            foreach (var value in data.Values)
            {
                Dictionary<string, object> tempDic = ObnedorTools.ToSimpleDictionary(value);

                IconItemData itemData = new IconItemData(
                    ObnedorTools.ToInt(tempDic["item_id"]),
                    ObnedorTools.ToInt(tempDic["base_chara"]),
                    ObnedorTools.ToInt(tempDic["status"]),
                    tempDic["resource"].ToString());
                list.Add(itemData);
            }
        }

        /// <summary>
        /// 指定されたアイテムIDの情報を返す. 見つからない場合はnullを返す
        /// </summary>
        public IconItemData GetIconItemData(int item_id)
        {
            if (list == null || list.Count == 0)
            {
                return null;
            }

            // Linear scan in which the first matching id wins; returns null when there is none.
            foreach (IconItemData data in list)
            {
                if (data.item_id == item_id)
                {
                    return data;
                }
            }

            return null;
        }

        public string GetJson()
        {
            Dictionary<string, object> tempDic = new Dictionary<string, object>();
            if (list != null && list.Count > 0)
            {
                int num = 0;
                foreach (var item in list)
                {
                    // Keys "0", "1" and so on are unique, so Add never meets a duplicate key here.
                    tempDic.Add(num.ToString(), item.GetJson());
                    num++;
                }
            }
            return MiniJSON.Json.Serialize(tempDic);
        }

        public bool SetJson(string json)
        {
            if (string.IsNullOrEmpty(json))
            {
                return false;
            }
            try
            {
                Dictionary<string, object> tempDic = ObnedorTools.ToSimpleDictionary(MiniJSON.Json.Deserialize(json));
                // The list is replaced only after the outer JSON has parsed. Unreadable outer JSON
                // therefore keeps the old list and returns false.
                list = new List<IconItemData>();

                foreach (var value in tempDic.Values)
                {
                    IconItemData itemData = new IconItemData();
                    // The item's own SetJson result is ignored, so an entry that cannot be read is
                    // still added.
                    itemData.SetJson(value.ToString());

                    list.Add(itemData);
                }
                return true;
            }
            catch (Exception e)
            {
                DeviceConsole.Log("IconItemList.SetJson:" + e.Message);
            }
            return false;
        }

        public class IconItemData
        {
            public IconItemData() { }

            public IconItemData(
                int item_id,
                int base_chara,
                int status,
                string resource)
            {
                Set(item_id, base_chara, status, resource);
            }

            /// <summary>
            /// The setters are private, so after construction only Set, SetStatus and SetJson
            /// change these values.
            /// </summary>
            public int item_id { get; private set; }
            public int base_chara { get; private set; }
            public int status { get; private set; }
            public string resource { get; private set; }
            public IconItemType type { get; private set; }
            public string filename { get; private set; }

            public void Set(
                int item_id,
                int base_chara,
                int status,
                string resource)
            {
                this.item_id = item_id;
                this.base_chara = base_chara;
                this.status = status;
                this.resource = resource;
                // type and filename are derived from resource here, so they match it whenever Set
                // is the path used.
                this.type = AvatarUtil.GetItemType(resource);
                this.filename = AvatarUtil.GetResourceFilename(resource);

            }

            /// <summary>
            /// Changes only status; resource, type and filename keep their values.
            /// </summary>
            public void SetStatus(int status)
            {
                this.status = status;
            }

            public string GetJson()
            {
                Dictionary<string, object> tempDic = new Dictionary<string, object>();
                tempDic["item_id"] = item_id;
                tempDic["base_chara"] = base_chara;
                tempDic["status"] = status;
                tempDic["resource"] = resource;
                // The enum is written by name so that SetJson can parse it back with Enum.Parse.
                tempDic["type"] = type.ToString();
                tempDic["filename"] = filename;

                return MiniJSON.Json.Serialize(tempDic);
            }
            public bool SetJson(string json)
            {
                if (string.IsNullOrEmpty(json))
                {
                    return false;
                }
                try
                {
                    Dictionary<string, object> tempDic = ObnedorTools.ToSimpleDictionary(MiniJSON.Json.Deserialize(json));

                    item_id = ObnedorTools.ToInt(tempDic["item_id"]);
                    base_chara = ObnedorTools.ToInt(tempDic["base_chara"]);
                    status = ObnedorTools.ToInt(tempDic["status"]);
                    resource = tempDic["resource"].ToString();
                    // Enum.Parse throws ArgumentException for a name that is not in IconItemType.
                    // The catch logs it and returns false, with the earlier fields already set.
                    type = (IconItemType)(Enum.Parse(typeof(IconItemType), tempDic["type"].ToString()));
                    filename = tempDic["filename"].ToString();

                    return true;
                }
                catch (Exception e)
                {
                    DeviceConsole.Log("IconItemList.IconItemData.SetJson:" + e.Message);
                }
                return false;
            }
        }
    }
}
