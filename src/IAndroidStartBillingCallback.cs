/// <summary>
/// Receives the outcome of starting billing as a message string.
/// </summary>
public interface IAndroidStartBillingCallback
{
    void onStartBillingSuccess(string message);

    void onStartBillingItemAlreadyOwnerd(string message);

    void onStartBillingException(string message);
}
