/*
 * Shows message boxes: Build places a copy of the box prefab under boxesPivot and fills it from a
 * Content. The Build* shortcuts show the game's common notices, whose texts are phrase ids of the
 * Phrases table.
 */
using UnityEngine;

namespace TDCore
{
    public class UIMessageBoxManager : Singleton<UIMessageBoxManager>
    {
        public UIMessageBox prefab;
        [Tooltip("where the boxes are placed (a canvas)")]
        public Transform boxesPivot;

        public UIMessageBox.Content coinsNotEnough = new UIMessageBox.Content { title = "CoinsNotEnough", body = "CoinsNotEnough_desc" };
        public UIMessageBox.Content noAdsAvailable = new UIMessageBox.Content { title = "NoAdsAvailable", body = "NoAdsAvailable_desc" };
        public UIMessageBox.Content purchaseRestored = new UIMessageBox.Content { title = "PurchaseRestored", body = "PurchaseRestored_desc" };
        public UIMessageBox.Content purchaseFailed = new UIMessageBox.Content { title = "PurchaseFailed", body = "PurchaseFailed_desc" };

        public UIMessageBox Build(UIMessageBox.Content content)
        {
            var box = Instantiate(prefab, boxesPivot, false);
            box.gameObject.SetActive(true);
            box.transform.SetAsLastSibling();
            return box.Build(content);
        }

        public UIMessageBox BuildCoinsNotEnough()
        {
            return Build(coinsNotEnough).ButtonOk(string.Empty, null);
        }

        public UIMessageBox BuildNoAdsAvailable()
        {
            return Build(noAdsAvailable).ButtonOk(string.Empty, null);
        }

        public UIMessageBox BuildPurchaseRestored()
        {
            return Build(purchaseRestored).ButtonOk(string.Empty, null);
        }

        public UIMessageBox BuildPurchaseFailed()
        {
            return Build(purchaseFailed).ButtonOk(string.Empty, null);
        }
    }
}
