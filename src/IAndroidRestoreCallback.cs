/// <summary>
/// Receives each step of restoring purchases, or its failure or exception, as a message string.
/// </summary>
public interface IAndroidRestoreCallback
{
    void onRestorePrepareRequest(string message);

    void onRestorePostRequest(string message);

    void onRestoreFinished(string message);

    void onRestoreFailed(string message);

    void onRestoreException(string message);
}
