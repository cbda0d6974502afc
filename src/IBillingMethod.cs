using System;

/// <summary>
/// A store's billing: purchases answer "success" or the failure reason, restore answers the
/// restored price IDs (null when nothing could be restored).
/// </summary>
public interface IBillingMethod
{
    void Initialize(Action<string> callback);
    void Purchase(string productIdentifier, bool consumable, Action<string> callback);
    void RestoreAllTransactions(Action<string[]> callback);
    void OpenStore(string storeParam = null, bool reviewPage = false);
}
