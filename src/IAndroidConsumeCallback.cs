/// <summary>
/// Reports a consume outcome as success, failure or exception, each with a message string.
/// </summary>
public interface IAndroidConsumeCallback
{
    void onConsumeSuccess(string message);

    void onConsumeFailed(string message);

    void onConsumeException(string message);
}
