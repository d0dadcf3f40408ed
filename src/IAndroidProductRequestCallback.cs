public interface IAndroidProductRequestCallback
{
    void onProductRequestNotId(string message);

    void onProductRequestInvalid(string message);

    /// <summary>
    /// The message is a JSON array of the store's product ids.
    /// </summary>
    void onProductRequestInfo(string message);

    void onProductRequestException(string message);
}
