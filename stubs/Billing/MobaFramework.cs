// Stand-in for the store plugin's C# side, MobaFramework: the store's product list and product
// details, payments, restoring past purchases, and the device id. The store lists a small
// catalogue, as a store console would (the products that PaymentManager names, each with a title
// and a price), and it answers as for a player who has bought nothing: there is nothing to
// restore, and a payment is cancelled. Answers go as string messages to the calling GameObject
// (by object or by name, as UnitySendMessage does) on a later frame, to the `on...` methods of the
// game's IAndroid*Callback interfaces. Only a test's own call may set other answers (the
// ...ForTest methods); after Player.Reset() the store lists its catalogue and answers unpaid again.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

public static class MobaFramework
{
	static int run;
	static List<FWProductInfo> products = Catalogue();
	static int restoreItemNum;
	static bool paymentPurchased;
	static readonly string uuid = Guid.NewGuid().ToString();

	// Asks the store for its products; the ids come back as a JSON array to onProductRequestInfo.
	public static bool GetProductList(string keyword, GameObject callback)
	{
		Touch();
		if (callback == null) return false;
		NativeCallbacks.SendLater(callback, "onProductRequestInfo", JsonSerializer.Serialize(products.Select(p => p.productId).ToList()));
		return true;
	}

	public static FWProductInfo GetProductInfo(string productId)
	{
		Touch();
		return products.FirstOrDefault(p => p.productId == productId);
	}

	// Starts a payment; the result comes back to the callback's onPaymentTransaction... methods.
	public static bool PaymentProduct(FWProductInfo product, GameObject callback)
	{
		Touch();
		if (callback == null) return false;
		if (paymentPurchased && product != null && products.Contains(product))
		{
			NativeCallbacks.SendLater(callback, "onPaymentTransactionPurchasedPrepareRequest", product.productId);
			NativeCallbacks.SendLater(callback, "onPaymentTransactionPurchasedPostRequest", product.productId);
			NativeCallbacks.SendLater(callback, "onPaymentTransactionPurchasedFinished", product.productId);
		}
		else
		{
			NativeCallbacks.SendLater(callback, "onPaymentTransactionCancel", product == null ? string.Empty : product.productId);
		}
		return true;
	}

	// Restores the purchases waiting to be restored, then reports the restore finished.
	public static void RestorePayments(string objectName, bool flag)
	{
		Touch();
		if (restoreItemNum > 0)
		{
			NativeCallbacks.SendLater(objectName, "onRestorePrepareRequest", restoreItemNum.ToString());
			NativeCallbacks.SendLater(objectName, "onRestorePostRequest", restoreItemNum.ToString());
			restoreItemNum = 0;
		}
		NativeCallbacks.SendLater(objectName, "onRestoreFinished", string.Empty);
	}

	public static void GetRestoreItemNum(string objectName)
	{
		Touch();
		NativeCallbacks.SendLater(objectName, "onRestoreNum", restoreItemNum.ToString());
	}

	public static string GetUUID()
	{
		return uuid;
	}

	// Test-only: the products the store lists in this run.
	public static void SetProductsForTest(params FWProductInfo[] list)
	{
		Touch();
		products = new List<FWProductInfo>(list);
	}

	// Test-only: whether payments in this run go through (true) or are cancelled (false).
	public static void SetPaymentPurchasedForTest(bool purchased)
	{
		Touch();
		paymentPurchased = purchased;
	}

	// Test-only: how many past purchases wait to be restored in this run.
	public static void SetRestoreItemNumForTest(int count)
	{
		Touch();
		restoreItemNum = count;
	}

	// The products on sale: crystals by the 1, 6, 15, 20 and 75.
	static List<FWProductInfo> Catalogue()
	{
		var list = new List<FWProductInfo>();
		foreach (var (id, title, price) in new[] {
			("google.jp.co.obtazo.shanghai.item001", "クリスタル１個", "¥100"),
			("google.jp.co.obtazo.shanghai.item002", "クリスタル６個", "¥500"),
			("google.jp.co.obtazo.shanghai.item003", "クリスタル１５個", "¥1,000"),
			("google.jp.co.obtazo.shanghai.item004", "クリスタル２０個", "¥2,000"),
			("google.jp.co.obtazo.shanghai.item005", "クリスタル７５個", "¥3,800") })
			list.Add(new FWProductInfo { productId = id, title = title, price = price, priceLocale = price });
		return list;
	}

	static void Touch()
	{
		if (run == NativeCallbacks.Run) return;
		run = NativeCallbacks.Run;
		products = Catalogue();
		restoreItemNum = 0;
		paymentPurchased = false;
	}
}
