// Stand-in for Unity IAP's codeless IAPButton: a click on the Button of the same GameObject starts a purchase of productId.
using System;
using UnityEngine.Events;
using UnityEngine.UI;

namespace UnityEngine.Purchasing
{
    [RequireComponent(typeof(Button))]
    public class IAPButton : MonoBehaviour
    {
        [Serializable] public class OnPurchaseCompletedEvent : UnityEvent<Product> { }
        [Serializable] public class OnPurchaseFailedEvent : UnityEvent<Product, PurchaseFailureReason> { }

        public string productId;
        public bool consumePurchase = true;
        public OnPurchaseCompletedEvent onPurchaseComplete = new OnPurchaseCompletedEvent();
        public OnPurchaseFailedEvent onPurchaseFailed = new OnPurchaseFailedEvent();

        void Start()
        {
            var button = GetComponent<Button>();
            // There is no buttonType here, so a click always starts a purchase, unlike Unity IAP's
            // IAPButton, which can also be set up as a restore button.
            if (button) button.onClick.AddListener(PurchaseProduct);
        }
        void OnEnable() => CodelessIAPStoreListener.Instance.buttons.Add(this);
        void OnDisable() => CodelessIAPStoreListener.Instance.buttons.Remove(this);

        public void PurchaseProduct() => CodelessIAPStoreListener.Instance.InitiatePurchase(productId);
    }
}
