public interface IAndroidPaymentProductCallback
{
    void onPaymentTransactionPurchasedRequestFailed(string message);

    void onPaymentTransactionPurchasedPrepareRequest(string message);

    /// <summary>
    /// The purchase is paid and its receipt posted; this is the only success answer.
    /// </summary>
    void onPaymentTransactionPurchasedPostRequest(string message);

    void onPaymentTransactionPurchasedFinished(string message);

    void onPaymentTransactionCancel(string message);
}
