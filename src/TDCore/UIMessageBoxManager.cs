/*
 * Shows message boxes: Build places a copy of the box prefab (or a plain box built in code when
 * there is none) under boxesPivot and fills it from a Content. The Build* shortcuts show the
 * game's common notices, whose texts are phrase ids of the Phrases table.
 */
using UnityEngine;

namespace TDCore
{
    public class UIMessageBoxManager : Singleton<UIMessageBoxManager>
    {
        [Tooltip("the box to show; a plain one is built in code when empty")]
        public UIMessageBox prefab;
        [Tooltip("where the boxes are placed (a canvas); this object when empty")]
        public Transform boxesPivot;

        public UIMessageBox.Content coinsNotEnough = new UIMessageBox.Content { title = "CoinsNotEnough", body = "CoinsNotEnough_desc" };
        public UIMessageBox.Content noAdsAvailable = new UIMessageBox.Content { title = "NoAdsAvailable", body = "NoAdsAvailable_desc" };
        public UIMessageBox.Content purchaseRestored = new UIMessageBox.Content { title = "PurchaseRestored", body = "PurchaseRestored_desc" };
        public UIMessageBox.Content purchaseFailed = new UIMessageBox.Content { title = "PurchaseFailed", body = "PurchaseFailed_desc" };

        public UIMessageBox Build(UIMessageBox.Content content)
        {
            Transform parent = boxesPivot ? boxesPivot : transform;
            UIMessageBox box;
            if (prefab != null)
            {
                box = Instantiate(prefab, parent, false);
                box.gameObject.SetActive(true);
            }
            else
            {
                box = new GameObject("UIMessageBox").AddComponent<UIMessageBox>();
                box.transform.SetParent(parent, false);
            }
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
