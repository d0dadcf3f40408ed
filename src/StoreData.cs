using System.Collections.Generic;
using Obnedor.UniLib;

/// <summary>
/// ショップの商品1件 (shop_list の1件). The price shown is the store's, copied in by OverridePrice.
/// </summary>
public class StoreData
{
	public string itemID;
	public string productID;
	public string title;
	public string description;
	/// <summary>表示価格(例 "¥100")</summary>
	public string price;
	public string priceLocale;
	/// <summary>1なら表示する</summary>
	public int display;
	public string linkProductID;
	public int crystalNum;
	public int wingNum;
	/// <summary>ストアの商品情報と一致したか(OverridePriceで決まる)</summary>
	public bool productValid;

	public StoreData(Dictionary<string, object> data)
	{
		// item_id and product_id are required; the rest default to empty or 0.
		itemID = data["item_id"].ToString();
		productID = data["product_id"].ToString();
		title = GetString(data, "title");
		description = GetString(data, "description");
		price = GetString(data, "price");
		priceLocale = GetString(data, "priceLocale");
		display = data.ContainsKey("display") ? data["display"].ToInt(0) : 0;
		linkProductID = GetString(data, "link_item_id");
		crystalNum = data.ContainsKey("crystalnum") ? data["crystalnum"].ToInt(0) : 0;
		wingNum = data.ContainsKey("wingnum") ? data["wingnum"].ToInt(0) : 0;
	}

	/// <summary>
	/// ストアの商品情報で価格を上書きする. The item is valid only when the store knows this product id.
	/// </summary>
	public void OverridePrice(FWProductInfo productInfo)
	{
		// 商品ID不整合 表示させない
		if (productInfo == null || productInfo.productId != productID)
		{
			productValid = false;
			return;
		}

		price = productInfo.price;
		priceLocale = productInfo.priceLocale;
		if (!string.IsNullOrEmpty(productInfo.title))
		{
			title = productInfo.title;
		}
		if (!string.IsNullOrEmpty(productInfo.description))
		{
			description = productInfo.description;
		}
		productValid = true;
	}

	static string GetString(Dictionary<string, object> data, string key)
	{
		object value;
		if (data.TryGetValue(key, out value) && value != null)
		{
			return value.ToString();
		}
		return string.Empty;
	}
}
