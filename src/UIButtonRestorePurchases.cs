/*
 * Restores earlier purchases through the store extension that matches the running platform and, on
 * Android, the selected app store. The Apple, Samsung and CloudMoolah paths report back to
 * OnRestored, which shows a success or failure message box. The Microsoft path passes no callback,
 * so no message is shown there. Any other platform only logs a warning.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Extension;
using TDCore;

public class UIButtonRestorePurchases : MonoBehaviour
{
    public void Restore()
    {
        if (Application.platform == RuntimePlatform.WSAPlayerX86
            || Application.platform == RuntimePlatform.WSAPlayerX64
            || Application.platform == RuntimePlatform.WSAPlayerARM)
        {
            // Fetch the Microsoft store extensions
            var microsoftExtensions = CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IMicrosoftExtensions>();
            // Begin the asynchronous process of restoring purchases
            microsoftExtensions.RestoreTransactions();
        }
        else if (Application.platform == RuntimePlatform.OSXPlayer
            || Application.platform == RuntimePlatform.IPhonePlayer
            || Application.platform == RuntimePlatform.tvOS)
        {
            // Fetch the Apple store-specific subsystem, and call restore.
            var appleExtensions = CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IAppleExtensions>();
            // macOS, iOS and tvOS all use the Apple extension, which reports success as a bool.
            appleExtensions.RestoreTransactions(OnRestored);
        }
        else if (Application.platform == RuntimePlatform.Android && StandardPurchasingModule.Instance().appStore == AppStore.SamsungApps)
        {
            // Android takes this path only when the purchasing module's app store is Samsung Apps.
            CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<ISamsungAppsExtensions>().RestoreTransactions(OnRestored);
        }
        else if (Application.platform == RuntimePlatform.Android && StandardPurchasingModule.Instance().appStore == AppStore.CloudMoolah)
        {
            CodelessIAPStoreListener.Instance.ExtensionProvider.GetExtension<IMoolahExtension>().RestoreTransactionID((restoreTransactionIDState) => {
                // Both a successful restore and having nothing to restore count as success; any
                // other state shows the failure message.
                OnRestored(restoreTransactionIDState == RestoreTransactionIDState.RestoreSucceed || restoreTransactionIDState == RestoreTransactionIDState.NoTransactionToRestore);
            });
        }
        else
        {
            // This includes Android with any other app store.
            Debug.LogWarning(Application.platform.ToString() + " is not a supported platform for the Codeless IAP restore button");
        }
    }

    /// <summary>
    /// Shows no message when there is no message box manager.
    /// </summary>
    void OnRestored(bool success)
    {
        if (Singleton<UIMessageBoxManager>.Instance)
        {
            if (success)
                Singleton<UIMessageBoxManager>.Instance.BuildPurchaseRestored();
            else
                Singleton<UIMessageBoxManager>.Instance.BuildPurchaseFailed();
        }
    }
}
