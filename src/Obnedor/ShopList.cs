/*
 * Holds the shop's product entries, built either from server data through the MFRequestData
 * constructor or from StoreData records kept on the client. Server entries arrive under keys "0",
 * "1", … and leave price unset, while client entries copy price from the StoreData. Both kinds
 * start with productValid true, which OverridePrice sets false when given null.
 */
using System.Collections.Generic;
using UnityEngine;
using Obnedor.UniLib;

namespace Obnedor
{
    /// <summary>
    /// ショップ商品一覧オブジェクト
    /// </summary>
    public class ShopList : ApiDataBase
    {
        /// <summary>
        /// 商品データ
        /// </summary>
        public class ShopData
        {
            public int itemID;
            public string itemType;
            public string productID;
            public int display;
            public string linkItemID;
            public int crystalNum;
            public string price;
            public bool productValid;

            public void OverridePrice(FWProductInfo productInfo)
            {
                // 商品ID不整合 表示させない
                if (productInfo == null)
                {
                    // A null productInfo marks the entry invalid; any other value leaves every
                    // field unchanged.
                    productValid = false;
                }
            }
        }


        /// <summary>
        /// 初期化なし
        /// </summary>
        public ShopList()
        {
            ShopDatas = new List<ShopData>();
        }

        /// <summary>
        /// サーバではなくクライアントに保存したデータを元に生成する
        /// </summary>
        /// <param name="storeList"></param>
        public ShopList(List<StoreData> storeList)
        {
            ShopDatas = new List<ShopData>();

            foreach (StoreData store in storeList)
            {
                ShopDatas.Add(new ShopData()
                {
                    itemID = int.Parse(store.itemID),
                    itemType = "item",
                    productID = store.productID,
                    display = store.display,
                    linkItemID = store.linkProductID,
                    crystalNum = store.crystalNum,
                    price = store.price,
                    productValid = true
                });
            }
        }

        /// <summary>
        /// 初期化を行ったデータを元にオブジェクトを生成
        /// </summary>
        /// <param name="requestData"></param>
        public ShopList(MFRequestData requestData) : base(requestData)
        {
            ShopDatas = new List<ShopData>();
            SetData(data);
        }

        public List<ShopData> ShopDatas { get; private set; }

        /// <summary>
        /// サーバから取得したデータを共通オブジェクトに格納します。
        /// </summary>
        /// <param name="data"></param>
        public void SetData(Dictionary<string, object> data)
        {
            // Keys must be the contiguous indexes "0" through Count-1, and each entry needs all
            // six fields read below, else KeyNotFoundException is thrown; entries are appended to
            // ShopDatas.
            for (int i = 0; i < data.Count; ++i)
            {
                Dictionary<string, object> shop_list = data[i.ToString()].ToSimpleDictionary();
                ShopDatas.Add(new ShopData()
                {
                    itemID = shop_list["item_id"].ToInt(0),
                    itemType = shop_list["item_type"].ToString(),
                    productID = shop_list["product_id"].ToString(),
                    display = shop_list["display"].ToInt(0),
                    linkItemID = shop_list["link_item_id"].ToString(),
                    crystalNum = shop_list["crystalnum"].ToInt(0),
					productValid = true
                });
            }
        }
    }
}
