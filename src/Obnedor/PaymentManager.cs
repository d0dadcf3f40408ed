/*
 * Runs in-app purchases through MobaFramework. A coroutine first restores earlier purchases, then
 * asks the store for its product list, then downloads the server's shop_list and keeps only the
 * entries the store also returns, each with its price overridden from the store data. The
 * framework reports back by calling the public On…/on… methods on this GameObject, which it is
 * given directly or by name. Those callbacks move the shared state and append to actionMessage,
 * which the coroutine polls and callers read. Failures set a specific State, replace actionMessage
 * with localized text and raise Error, or ErrorForce for exception callbacks.
 */
using MiniJSON;
using Obnedor.UniLib;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Obnedor;

namespace Obnedor
{
    /// <summary>
    /// Each callback interface is served by methods below. Many lowercase-named handlers only
    /// forward to their capitalized counterpart, so a change to one form may need the other.
    /// </summary>
    public class PaymentManager : MonoBehaviour, IAndroidConsumeCallback, IAndroidPaymentProductCallback, IAndroidProductRequestCallback, IAndroidRestoreCallback, IAndroidRestoreNumCallback, IAndroidStartBillingCallback
    {
        /// <summary>
        /// Progress and result of the current store operation. Callers and CheckProduct poll it,
        /// and framework callbacks are the usual writers.
        /// </summary>
        public enum State
        {
            NotInitialized,
            Restoreing,
            Restored,
            RestoreFailed,
            Initializing,
            Initialized,
            FailedInitialize,
            FailedInitializeInvalid,
            FailedInitializeNotGetList,
            PaymentStart,
            CannotMakePayment,
            PaymentTransactionPurchasedRequestFailed,
            PaymentTransactionCancel,
            PaymentTransactionPurchasedPostRequest,
            PaymentTransactionStateFailed,
            BillingItemAlreadyOwnerd,
            GettingRestoreNum,
            GetRestoreNumError,
            GetRestoreNumSuccess,
            RestoreTransactionFailed
        }

        /// <summary>
        /// User-facing texts chosen by GetErrormessageByExceptionmessage for service response codes
        /// 0, 1 and 3 to 8. Code 2 and any other value have no entry and fall back to the raw
        /// message.
        /// </summary>
        private const string messExceptionErrorMessage0 = "成功";
        private const string messExceptionErrorMessage1 = "処理がキャンセルされました。";
        private const string messExceptionErrorMessage3 = "googlePlayのバージョンが\n古いため、\n処理が行えませんでした。\ngooglePlayのバージョンを\n新しくして、\nもう一度お試しください。";
        private const string messExceptionErrorMessage4 = "googlePlayの購入処理で\nエラーが発生しました。\n（ERR:4）";
        private const string messExceptionErrorMessage5 = "googlePlayの購入処理で\nエラーが発生しました。\n（ERR:5）";
        private const string messExceptionErrorMessage6 = "googlePlayの購入処理で\nエラーが発生しました。\n（ERR:6）";
        private const string messExceptionErrorMessage7 = "googlePlayの購入処理で\nエラーが発生しました。\n（ERR:7）";
        private const string messExceptionErrorMessage8 = "googlePlayの購入処理で\nエラーが発生しました。\n（ERR:8）";

        private State _state;

        public State state
        {
            get
            {
                return _state;
            }
            // Writes only on change and raises nothing, so it behaves like a plain assignment.
            private set
            {
                if (value != _state)
                {
                    _state = value;
                }
            }
        }

        /// <summary>
        /// Collects callback payloads, one per line via addMessage, until a failure handler or a
        /// new operation replaces it. onRestoreNum stores the restore count here as raw text.
        /// </summary>
        public string actionMessage { get; private set; }

        /// <summary>
        /// Filled by CheckProduct, which appends and never clears it, so each completed run adds
        /// its entries again.
        /// </summary>
        public List<StoreData> itemList { get; private set; }

        /// <summary>
        /// Becomes true only in OnProductRequestFinished (and setDummyData). Until then
        /// GetProductInfo returns null, and once it is true CheckProduct skips the store request.
        /// </summary>
        public bool isCheckProductList { get; private set; }

        /// <summary>
        /// CheckProduct sets this on every exit after the restore wait, whatever the outcome, and
        /// only Awake resets it. It therefore marks "build attempted"; state tells whether it
        /// succeeded.
        /// </summary>
        public bool isCreateItemList { get; private set; }

        /// <summary>
        /// Raised by failure handlers after they set state and the localized actionMessage.
        /// </summary>
        public System.Action Error;

        /// <summary>
        /// Raised by the exception callbacks, with actionMessage already mapped through
        /// GetErrormessageByExceptionmessage.
        /// </summary>
        public System.Action ErrorForce;

        /// <summary>
        /// Raised only by OnPaymentTransactionPurchasedPostRequest.
        /// </summary>
        public System.Action ShowMessage;

        /// <summary>
        /// Replaced by OnProductRequestSuccess with the ID array parsed from the callback JSON.
        /// </summary>
        private List<string> productIDList = new List<string>();

        /// <summary>
        /// Starts with an empty list and both flags false, so callers polling isCreateItemList wait
        /// until a CheckProduct run or setDummyData completes.
        /// </summary>
        private void Awake()
        {
            this.itemList = new List<StoreData>();
            this.isCheckProductList = false;
            this.isCreateItemList = false;
        }

        /// <summary>
        /// Order matters: restore, then the store product list, then shop_list, each step waiting
        /// on state changes made by callbacks. Poll isCreateItemList for completion and state for
        /// the result; Initialized means itemList holds the matched entries.
        /// </summary>
        public IEnumerator CheckProduct()
        {
            DeviceConsole.Log("-OZ-:PaymentManager CheckProduct");
            string moba_keyword = "---useitem---";
            // The keyword actually passed to GetProductList is "googleplay"; the first assignment
            // is overwritten.
            moba_keyword = "googleplay";
            yield return null;

            this.actionMessage = string.Empty;
            // Restore sets Restoreing synchronously, so the loop below holds until a callback
            // moves state to Restored or RestoreFailed. A failed restore does not stop the flow.
            this.Restore();
            DeviceConsole.Log("-OZ-:MobaFramework.RestorePayments Waiting...");
            yield return null;
            while (this.state == State.Restoreing)
            {
                yield return null;
            }

            DeviceConsole.Log("-OZ-:MobaFramework.RestorePayments Waiting out");

            // The product list is requested at most once. When it is already checked, state is
            // forced to Initialized. When state is already Initializing, neither branch runs and
            // the check below ends the coroutine.
            if (!this.isCheckProductList && this.state != PaymentManager.State.Initializing)
            {
                this.actionMessage = string.Empty;
                this.state = PaymentManager.State.Initializing;
                DeviceConsole.Log("-OZ-:MobaFramework.GetProductList useItem");
                // OnProductRequestFinished or onProductRequestInfo ends the wait with Initialized.
                // The Failed, ResponceNull and exception handlers end it with FailedInitialize.
                // The Invalid and NotId handlers leave Initializing, so waiting continues.
                if (MobaFramework.GetProductList(moba_keyword, base.gameObject))
                {
                    DeviceConsole.Log("-OZ-:MobaFramework.GetProductList Waiting...");
                    while (this.state == PaymentManager.State.Initializing)
                    {
                        yield return null;
                    }
                }
                else
                {
                    DeviceConsole.Log("-OZ-:MobaFramework.GetProductList failed");
                    this.state = PaymentManager.State.FailedInitialize;
                }
            }
            else if (this.isCheckProductList)
            {
                this.state = PaymentManager.State.Initialized;
            }

            DeviceConsole.Log("-OZ-:MobaFramework.GetProductList finished");

            // Any outcome other than Initialized, such as FailedInitialize, ends the run here
            // without touching itemList.
            if (state != State.Initialized)
            {
                DeviceConsole.Log("-OZ-:MobaFramework.GetProductList state != State.Initialized");

                isCreateItemList = true;

                yield break;
            }
            DeviceConsole.Log("-OZ-:MobaFramework.GetProductList state is State.Initialized");
            DeviceConsole.Log("-OZ-:shop_list get");

            var req = MFRequest.AttachRequest(base.gameObject);
            // Running the request as a nested coroutine makes this one resume only after the
            // response has arrived.
            yield return StartCoroutine(req.StartRequest("shop_list", string.Empty, MFRequest.ConnectionMode.Normal));
            DeviceConsole.Log("-OZ-:shop_list got");

            if (req.requestData.errorType == MFError.Type.None && req.requestData.responseCode.isSuccess)
            {
                DeviceConsole.Log("-OZ-:shop_list change to Dictionary");
                // Each value of the response dictionary is one shop entry, itself a dictionary
                // handed to StoreData.
                Dictionary<string, object> list = ObnedorTools.ToSimpleDictionary(req.requestData.data);
                DeviceConsole.Log("-OZ-:shop_list changed complete");

                foreach (object dic in list.Values)
                {
                    DeviceConsole.Log("-OZ-:shop_list changed to list");
                    StoreData d = new StoreData(dic as Dictionary<string, object>);
                    FWProductInfo fwpi;

                    DeviceConsole.Log("-OZ-:GetProductInfo " + addMessage(d.productID));
                    // Entries the store does not return are skipped silently, so itemList can end
                    // up shorter than shop_list.
                    fwpi = GetProductInfo(d.productID);

                    if (fwpi != null)
                    {
                        DeviceConsole.Log("-OZ-:GetProductInfo " + addMessage(d.productID) + " get !!");
                        d.OverridePrice(fwpi);
                        // One invalid product aborts the whole build with FailedInitializeInvalid.
                        // Entries added earlier in this loop stay in itemList.
                        if (!d.productValid)
                        {
                            DeviceConsole.Log("-OZ-:GetProductInfo !d.productValid");

                            state = PaymentManager.State.FailedInitializeInvalid;
                            isCreateItemList = true;

                            yield break;
                        }

                        itemList.Add(d);
                    }
                    else
                    {
                        DeviceConsole.Log("-OZ-:GetProductInfo is null");
                    }
                }
                DeviceConsole.Log("-OZ-:shop_list converted ");
                isCreateItemList = true;

            }
            else
            {
                DeviceConsole.Log("-OZ-:shop_list initialize failed. not get list");

                // A transport error or an unsuccessful response code both end here.
                state = PaymentManager.State.FailedInitializeNotGetList;
                isCreateItemList = true;

                yield break;
            }
        }



        /// <summary>
        /// Builds five fixed shop entries without the store or server, then sets both flags and
        /// Initialized as a completed CheckProduct would. productIDList receives eight IDs,
        /// although only the first five have entries.
        /// </summary>
        private void setDummyData()
        {

            string item1prefix = "set1";
            string item2prefix = "set2";
            string item3prefix = "set3";
            string item4prefix = "set4";

            string item5prefix = "freepath";
            string item6prefix = "one";
            string item7prefix = "crystal01";
            string item8prefix = "crystal02";


            item1prefix = "google.jp.co.obtazo.shanghai.item001";
            item2prefix = "google.jp.co.obtazo.shanghai.item002";
            item3prefix = "google.jp.co.obtazo.shanghai.item003";
            item4prefix = "google.jp.co.obtazo.shanghai.item004";
            item5prefix = "google.jp.co.obtazo.shanghai.item005";

            productIDList = new List<string>();
            productIDList.Add(item1prefix);
            productIDList.Add(item2prefix);
            productIDList.Add(item3prefix);
            productIDList.Add(item4prefix);
            productIDList.Add(item5prefix);
            productIDList.Add(item6prefix);
            productIDList.Add(item7prefix);
            productIDList.Add(item8prefix);


            Dictionary<string, object> val = new Dictionary<string, object>();

            val["item_id"] = "100";
            val["product_id"] = item1prefix;
            val["title"] = "クリスタル１個 (上海)";
            val["description"] = "クリスタル１個を購入します。";
            val["price"] = "¥100";
            val["priceLocale"] = "¥100";
            val["display"] = "1";
            val["link_item_id"] = "101";
            val["crystalnum"] = "1";

            StoreData data = new StoreData(val);
            this.itemList.Add(data);

            val = new Dictionary<string, object>();
            val["item_id"] = "101";
            val["product_id"] = item2prefix;
            val["title"] = "クリスタル６個 (上海)";
            val["description"] = "クリスタル６個を購入します。";
            val["price"] = "¥500";
            val["priceLocale"] = "¥500";
            val["display"] = "1";
            val["link_item_id"] = "101";
            val["crystalnum"] = "6";

            data = new StoreData(val);
            this.itemList.Add(data);

            val = new Dictionary<string, object>();
            val["item_id"] = "102";
            val["product_id"] ="google.jp.co.obtazo.shanghai.item003";
            val["title"] = "クリスタル１５個 (上海)";
            val["description"] = "クリスタル１５個を購入します。";
            val["price"] = "¥1,000";
            val["priceLocale"] = "¥1,000";
            val["display"] = "1";
            val["link_item_id"] = "101";
            val["crystalnum"] = "15";

            data = new StoreData(val);
            this.itemList.Add(data);

            val = new Dictionary<string, object>();
            val["item_id"] = "103";
            val["product_id"] = item4prefix;
            val["title"] = "クリスタル２０個 (上海)";
            val["description"] = "クリスタル２０個を購入します。";
            val["price"] = "¥2,000";
            val["priceLocale"] = "¥2,000";
            val["display"] = "1";
            val["link_item_id"] = "101";
            val["crystalnum"] = "20";

            data = new StoreData(val);
            this.itemList.Add(data);

            val = new Dictionary<string, object>();
            val["item_id"] = "104";
            val["product_id"] = item5prefix;
            val["title"] = "クリスタル７５個 (上海)";
            val["description"] = "クリスタル７５個を購入します。";
            val["price"] = "¥3,800";
            val["priceLocale"] = "¥3,800";
            val["display"] = "1";
            val["link_item_id"] = "101";
            val["crystalnum"] = "75";

            data = new StoreData(val);
            this.itemList.Add(data);

            this.isCheckProductList = true;
            this.isCreateItemList = true;
            this.state = State.Initialized;
        }

        /// <summary>
        /// Returns null before the product list has finished or for a null or empty ID. Otherwise
        /// it returns the framework's entry, which is null when the store does not know the ID.
        /// CheckProduct and PaymentProduct both rely on this.
        /// </summary>
        public FWProductInfo GetProductInfo(string product_id)
        {
            DeviceConsole.Log("-OZ-:GetProductInfo " + nullCheckString(product_id));

            if (!this.isCheckProductList)
            {
                DeviceConsole.Log("-OZ-:!isCheckProductList");
                return null;
            }

            if (string.IsNullOrEmpty(product_id))
            {
                DeviceConsole.Log("-OZ-:string.IsNullOrEmpty(product_id)");
                return null;
            }

            FWProductInfo product = MobaFramework.GetProductInfo(product_id);
            if (product != null)
            {
                DeviceConsole.Log("-OZ-:productId:" + nullCheckString(product.productId));
                DeviceConsole.Log("-OZ-:price:" + nullCheckString(product.price));
                DeviceConsole.Log("-OZ-:priceLocale:" + nullCheckString(product.priceLocale));
                DeviceConsole.Log("-OZ-:title:" + nullCheckString(product.title));
                DeviceConsole.Log("-OZ-:description:" + nullCheckString(product.description));
            }
            else
            {
                DeviceConsole.Log("-OZ-:GetProductInfo is null");
            }

            return product;
        }

        /// <summary>
        /// Sets only state; isCheckProductList stays false, so GetProductInfo still returns null
        /// afterwards.
        /// </summary>
        private void EditorCallGetProdictList()
        {
            this.state = State.Initialized;
        }

        /// <summary>
        /// Expects a JSON array of product ID strings. An empty message leaves productIDList as it
        /// was. state is not changed here; OnProductRequestFinished does that.
        /// </summary>
        public void OnProductRequestSuccess(string message)
        {
            DeviceConsole.Log("-OZ-:OnProductRequestSuccess : " + nullCheckString(message));

            if (!string.IsNullOrEmpty(message))
            {
                this.actionMessage += addMessage(message);
                List<object> list = Json.Deserialize(message) as List<object>;
                // Cast<string> throws if any array element is not a string.
                this.productIDList = new List<string>(((IEnumerable)list).Cast<string>());
            }
        }

        public void OnProductRequestFailed(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnProductRequestFailed : " + nullCheckString(message));
            // Ends CheckProduct's product-list wait with a failure.
            this.state = State.FailedInitialize;
        }

        /// <summary>
        /// Leaves state at Initializing, so CheckProduct keeps waiting for a later callback.
        /// </summary>
        public void OnProductRequestInvalid(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnProductRequestInvalid : " + nullCheckString(message));
        }

        public void OnProductRequestResponceNull(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("OnProductRequestResponceNull : " + nullCheckString(message));
            this.state = State.FailedInitialize;
        }

        public void OnProductRequestNotId(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnProductRequestNotId : " + nullCheckString(message));
        }

        /// <summary>
        /// Together with onProductRequestInfo, the only path that sets isCheckProductList, which
        /// GetProductInfo needs.
        /// </summary>
        public void OnProductRequestFinished(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnProductRequestFinished : " + nullCheckString(message));
            this.state = State.Initialized;
            this.isCheckProductList = true;
        }

        /// <summary>
        /// Forwards to OnProductRequestSuccess, so the payload is parsed as the product ID list.
        /// </summary>
        public void onProductRequestNotId(string message)
        {
            this.OnProductRequestSuccess(message);
        }

        public void onProductRequestInvalid(string message)
        {
            this.OnProductRequestInvalid(message);
        }

        /// <summary>
        /// Parses the IDs and finishes in one call, so this single callback completes the product
        /// request.
        /// </summary>
        public void onProductRequestInfo(string message)
        {
            this.OnProductRequestSuccess(message);
            this.OnProductRequestFinished(message);
        }

        /// <summary>
        /// Replaces actionMessage rather than appending, and ends CheckProduct's wait with
        /// FailedInitialize.
        /// </summary>
        public void onProductRequestException(string message)
        {
            DeviceConsole.Log("-OZ-:onProductRequestException : " + nullCheckString(message));
            this.state = State.FailedInitialize;
            this.actionMessage = this.GetErrormessageByExceptionmessage(message);
            if (this.ErrorForce != null)
            {
                this.ErrorForce.Invoke();
            }
        }

        /// <summary>
        /// pid is looked up through GetProductInfo, so an unknown ID or an unchecked product list
        /// hands null to the framework. On a false return the localized error is raised at once.
        /// Otherwise the coroutine yields one frame and the outcome arrives through the transaction
        /// callbacks below.
        /// </summary>
        public IEnumerator PaymentProduct(string pid)
        {
            DeviceConsole.Log("-OZ-:PaymentProduct");
            this.state = State.PaymentStart;
            this.actionMessage = string.Empty;
            if (!MobaFramework.PaymentProduct(GetProductInfo(pid), base.gameObject))
            {
                DeviceConsole.Log("-OZ-:MobaFramework.PaymentProduct error");
                this.actionMessage += global::Localization.Get("payment_product");
                if (this.Error != null)
                {
                    this.Error.Invoke();
                }
                yield break;
            }
            yield return null;
        }

        public void OnCannotMakePayment(string message)
        {
            // Keeps the raw payload and then adds the localized text, unlike the transaction
            // handlers, which overwrite it.
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnCannotMakePayment");
            this.state = State.CannotMakePayment;
            this.actionMessage += global::Localization.Get("payment_on_cannot_make_payment");
            if (this.Error != null)
            {
                this.Error.Invoke();
            }
        }

        public void OnPaymentTransactionPurchasedRequestFailed(string message)
        {
            this.state = State.PaymentTransactionPurchasedRequestFailed;
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnPaymentTransactionPurchasedRequestFailed : " + nullCheckString(message));
            // addActionMessage always returns an empty string, so actionMessage ends up as only
            // the localized text. The raw payload appended just before survives only in the log.
            this.actionMessage = global::Localization.Get("payment_on_payment_transaction_purchased_request_failed") + addActionMessage(this.actionMessage);
            if (this.Error != null)
            {
                this.Error.Invoke();
            }
        }

        public void OnPaymentTransactionCancel(string message)
        {
            this.state = State.PaymentTransactionCancel;
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnPaymentTransactionCancel : " + nullCheckString(message));
            // Cancel is reported through Error, the same as a failure, with the raw payload
            // discarded.
            this.actionMessage = global::Localization.Get("payment_on_payment_transaction_cancel");
            if (this.Error != null)
            {
                this.Error.Invoke();
            }
        }

        public void OnPaymentTransactionPurchasedPrepareRequest(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnPaymentTransactionPurchasedPrepareRequest : " + nullCheckString(message));
        }

        public void OnPaymentTransactionPurchasedPostRequest(string message)
        {
            this.state = State.PaymentTransactionPurchasedPostRequest;
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnPaymentTransactionPurchasedPostRequest : " + nullCheckString(message));
            // The only transaction outcome that raises ShowMessage instead of Error.
            this.actionMessage = global::Localization.Get("payment_on_payment_transaction_purchased_post_request");
            if (this.ShowMessage != null)
            {
                this.ShowMessage.Invoke();
            }
        }

        public void OnPaymentTransactionStateFailed(string message)
        {
            this.state = State.PaymentTransactionStateFailed;
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnPaymentTransactionStateFailed : " + nullCheckString(message));
            this.actionMessage = global::Localization.Get("payment_on_payment_transaction_state_failed") + addActionMessage(this.actionMessage);
            if (this.Error != null)
            {
                this.Error.Invoke();
            }
        }

        public void OnPaymentTransactionPurchasing(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnPaymentTransactionPurchasing : " + nullCheckString(message));
        }

        public void onPaymentTransactionPurchasedRequestFailed(string message)
        {
            this.OnPaymentTransactionPurchasedRequestFailed(message);
        }

        public void onPaymentTransactionPurchasedPrepareRequest(string message)
        {
            this.OnPaymentTransactionPurchasedPrepareRequest(message);
        }

        public void onPaymentTransactionPurchasedPostRequest(string message)
        {
            this.OnPaymentTransactionPurchasedPostRequest(message);
        }

        /// <summary>
        /// Logs only; state stays at whatever the previous transaction callback set.
        /// </summary>
        public void onPaymentTransactionPurchasedFinished(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:onPaymentTransactionPurchasedFinished : " + nullCheckString(message));
        }

        public void onPaymentTransactionCancel(string message)
        {
            this.OnPaymentTransactionCancel(message);
        }

        public void onStartBillingSuccess(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:onStartBillingSuccess : " + nullCheckString(message));
        }

        public void onStartBillingItemAlreadyOwnerd(string message)
        {
            this.state = State.BillingItemAlreadyOwnerd;
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:onStartBillingItemAlreadyOwnerd : " + nullCheckString(message));
            // Replaces the accumulated text and raises Error, with state BillingItemAlreadyOwnerd.
            this.actionMessage = global::Localization.Get("payment_on_start_billingItem_already_ownerd");
            if (this.Error != null)
            {
                this.Error.Invoke();
            }
        }

        /// <summary>
        /// Unlike onProductRequestException, state is left unchanged, for example at PaymentStart.
        /// </summary>
        public void onStartBillingException(string message)
        {
            DeviceConsole.Log("-OZ-:onStartBillingException : " + nullCheckString(message));
            this.actionMessage = this.GetErrormessageByExceptionmessage(message);
            if (this.ErrorForce != null)
            {
                this.ErrorForce.Invoke();
            }
        }

        /// <summary>
        /// Consume results are only recorded in actionMessage and the log; neither changes state
        /// nor raises an event.
        /// </summary>
        public void onConsumeSuccess(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:onConsumeSuccess : " + nullCheckString(message));
        }

        public void onConsumeFailed(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:onConsumeFailed : " + nullCheckString(message));
        }

        public void onConsumeException(string message)
        {
            DeviceConsole.Log("-OZ-:onConsumeException : " + nullCheckString(message));
            this.actionMessage = GetErrormessageByExceptionmessage(message);
            if (this.ErrorForce != null)
            {
                this.ErrorForce.Invoke();
            }
        }

        /// <summary>
        /// Clears actionMessage first so callback text accumulates fresh; Restore alone keeps
        /// earlier text.
        /// </summary>
        public void Restore_StoreKit()
        {
            DeviceConsole.Log("-OZ-:Restore_StoreKit");
            this.actionMessage = string.Empty;
            this.Restore();
        }

        /// <summary>
        /// The object's name lets the framework deliver the restore callbacks. state stays
        /// Restoreing until OnRestoreFinished, onRestoreFinished or one of the failure handlers
        /// changes it.
        /// </summary>
        public void Restore()
        {
            DeviceConsole.Log("-OZ-:MobaFramework.RestorePayments");
            state = State.Restoreing;
            MobaFramework.RestorePayments(gameObject.name, false);
        }

        /// <summary>
        /// Leaves state at Restoreing, so CheckProduct keeps waiting.
        /// </summary>
        public void OnRestoreCompletedTransactionsFailedWithError(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnRestoreCompletedTransactionsFailedWithError : " + nullCheckString(message));
        }

        public void OnRestoreTransactionPrepareRequest(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnRestoreTransactionPrepareRequest : " + nullCheckString(message));
        }

        public void OnRestoreTransactionPostRequest(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnRestoreTransactionPostRequest : " + nullCheckString(message));
        }

        public void OnRestoreTransactionFailed(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnRestoreTransactionFailed : " + nullCheckString(message));
            this.state = State.RestoreFailed;
            this.actionMessage = global::Localization.Get("payment_on_restore_failed") + addActionMessage(this.actionMessage);
            if (this.Error != null)
            {
                this.Error.Invoke();
            }
        }

        /// <summary>
        /// Starts another RestorePayments without changing state, so completion still depends on a
        /// later Finished or Failed callback.
        /// </summary>
        public void OnRestoreTransactionFinished(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnRestoreTransactionFinished : " + nullCheckString(message));
            MobaFramework.RestorePayments(base.gameObject.name, false);
        }

        public void OnRestorePrepareRequest(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnRestorePrepareRequest : " + nullCheckString(message));
        }

        public void OnRestorePostRequest(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnRestorePostRequest : " + nullCheckString(message));
        }

        public void OnRestoreFailed(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnRestoreFailed : " + nullCheckString(message));
            this.state = State.RestoreFailed;
            this.actionMessage = global::Localization.Get("payment_on_restore_failed") + addActionMessage(this.actionMessage);
            if (this.Error != null)
            {
                this.Error.Invoke();
            }
        }

        public void OnRestoreFinished(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:OnRestoreFinished : " + nullCheckString(message));
            // Restored releases CheckProduct's restore wait.
            this.state = State.Restored;
        }

        public void onRestorePrepareRequest(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:onRestorePrepareRequest : " + nullCheckString(message));
        }

        public void onRestorePostRequest(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:onRestorePostRequest : " + nullCheckString(message));
        }

        public void onRestoreFinished(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:onRestoreFinished : " + nullCheckString(message));
            this.state = State.Restored;
        }

        public void onRestoreFailed(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:onRestoreFailed : " + nullCheckString(message));
            this.state = State.RestoreFailed;
            this.actionMessage = global::Localization.Get("payment_on_restore_failed") + addActionMessage(this.actionMessage);
            if (this.Error != null)
            {
                this.Error.Invoke();
            }
        }

        /// <summary>
        /// Handled like a restore failure and raises Error, not ErrorForce.
        /// </summary>
        public void onRestoreException(string message)
        {
            this.actionMessage += addMessage(message);
            DeviceConsole.Log("-OZ-:onRestoreException : " + nullCheckString(message));
            this.state = State.RestoreFailed;
            this.actionMessage = global::Localization.Get("payment_on_restore_failed") + addActionMessage(this.actionMessage);
            if (this.Error != null)
            {
                this.Error.Invoke();
            }
        }


        /// <summary>
        /// The result is asynchronous. Poll state for GetRestoreNumSuccess or GetRestoreNumError,
        /// then read the raw payload from actionMessage.
        /// </summary>
        public void GetRestoreItemNum()
        {
            this.state = State.GettingRestoreNum;
            DeviceConsole.Log("-OZ-:paymentMnanager GetRestoreItemNum");
            MobaFramework.GetRestoreItemNum(base.gameObject.name);
        }

        public void onRestoreNum(string message)
        {
            // Replaces rather than appends, so actionMessage holds only the count payload.
            this.actionMessage = message;
            DeviceConsole.Log("-OZ-:paymentMnanager onRestoreNum : " + nullCheckString(message));
            this.state = State.GetRestoreNumSuccess;
        }

        public void onRestorePaymentNumException(string message)
        {
            this.actionMessage = message;
            DeviceConsole.Log("-OZ-:paymentMnanager onRestorePaymentNumException : " + nullCheckString(message));
            this.state = State.GetRestoreNumError;
        }

        /// <summary>
        /// Messages without the marker keep num at -1 and come back unchanged, as does any code
        /// without a table entry.
        /// </summary>
        private string GetErrormessageByExceptionmessage(string mess)
        {
            int num = -1;
            if (mess.IndexOf("service response error code:") >= 0)
            {
                // Only the last character is read. "…service response error code:5" gives 5 and
                // message 5, while "…code:12" gives 2, which has no case, so the raw text is
                // returned.
                num = ObnedorTools.ToInt(mess.Substring(mess.Length - 1), 0);
            }
            switch (num)
            {
                case 0:
                    return PaymentManager.messExceptionErrorMessage0;
                case 1:
                    return PaymentManager.messExceptionErrorMessage1;
                case 3:
                    return PaymentManager.messExceptionErrorMessage3;
                case 4:
                    return PaymentManager.messExceptionErrorMessage4;
                case 5:
                    return PaymentManager.messExceptionErrorMessage5;
                case 6:
                    return PaymentManager.messExceptionErrorMessage6;
                case 7:
                    return PaymentManager.messExceptionErrorMessage7;
                case 8:
                    return PaymentManager.messExceptionErrorMessage8;
                default:
                    return mess;
            }
        }

        /// <summary>
        /// Adds one line per payload; null or empty payloads add nothing.
        /// </summary>
        private string addMessage(string mess)
        {
            if (string.IsNullOrEmpty(mess))
            {
                return string.Empty;
            }
            return mess + "\n";
        }

        /// <summary>
        /// Ignores its argument and always returns an empty string.
        /// </summary>
        private string addActionMessage(string act)
        {
            return string.Empty;
        }

        /// <summary>
        /// Lets log lines show "null" for both null and empty strings.
        /// </summary>
        private string nullCheckString(string mess)
        {
            if (string.IsNullOrEmpty(mess))
            {
                return "null";
            }
            else
            {
                return mess;
            }
        }
    }
}
