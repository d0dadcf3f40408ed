public interface IAndroidRestoreNumCallback
{
    /// <summary>
    /// The message is the number of purchases waiting to be restored, as text.
    /// </summary>
    void onRestoreNum(string message);

    void onRestorePaymentNumException(string message);
}
