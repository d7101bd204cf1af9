using System;
using TDCore;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Advertisements;

/// <summary>
/// Represents a set of UI objects, shop item.
/// </summary>
public partial class UIShopItem : MonoBehaviour
{
	///<summary>
	/// The what user can buy.
	/// </summary>
	[Header ("settings")]
	[Tooltip ("user recieve")]
	public GameResource.Price receive;
	public Sprite receiveIcon;
	///<summary>
	/// The what user has to pay.
	/// </summary>
	[Tooltip ("user give")]
	public GameResource.Price give;
	public Sprite giveIcon;
	public Sprite receiveThumbnail;
	/// <summary>
	/// The discount percent.
	/// </summary>
	[Range (0,100)]
	public int discountPercent;
	/// <summary>
	/// The best offer mark.
	/// </summary>
	public bool IsBestOffer;

	[Header ("editor")]
	public Image giveThumbnailImage; 
	public Image giveIconImage;
	public Text giveLabel;
	public Image receiveIconImage;
	public Text receiveLabel;

	public Text discountLabel;
	/// <summary>
	/// Information text.
	/// </summary>
	public string info = string.Empty;
	public Text infoLabel;
	/// <summary>
	/// Custom receive text.
	/// </summary>
	public string customReceiveLabelText = string.Empty;
	/// <summary>
	/// Custom give text.
	/// </summary>
	public string customGiveLabelText =	 string.Empty;

	public IAPButton iapButton;
	public Animator purchaseAnimatorPrefab;
	public Transform purchaseAnimatorPivot;

	/// <summary>
	/// The is in app purchase item.
	/// </summary>
	private bool IsIAP
	{
		get
		{
			return iapButton && give.id == GameResource.Id.Real.ToString ();
		}
	}
	
	/// <summary>
	/// Recalculate values represented by UIs.
	/// </summary>
	void OnValidate ()
	{
		if(discountPercent > 0)
		{
			discountContainer.SetActive(true);
			discountLabel.text = discountPercent + "%";
		}
		else
		{
			discountContainer.SetActive(false);
		}

		bestOfferContainer.SetActive(IsBestOffer);

		if (receiveLabel)
		{
			receiveLabel.text = 	customReceiveLabelText.Length > 0 
									?	customReceiveLabelText 
									:	receive.amount.ToString ();
		}

		if (receiveIconImage)
		{
			receiveIconImage.gameObject.SetActive (receiveIcon != null);
			receiveIconImage.sprite = receiveIcon;
		}

		if (giveLabel)
		{
			if(give.id != GameResource.Id.Real.ToString ())
			{
				giveLabel.text = 	customGiveLabelText.Length > 0
									? 	customGiveLabelText
									: 	give.amount.ToString ();
			}
		}

		if (giveIconImage)
		{
			giveIconImage.gameObject.SetActive (giveIcon != null);
			giveIconImage.sprite = giveIcon;
		}

		if (giveThumbnailImage)
		{
			giveThumbnailImage.sprite = receiveThumbnail;
		}

		infoLabel.text = info;
	}
	/// <summary>
	/// Fix link to IAP button.
	/// </summary>
	void Awake ()
	{
		if (iapButton == null)
		{
			iapButton = GetComponentInChildren <IAPButton> ();
		}

		if (iapButton)
		{
			iapButton.onPurchaseComplete.AddListener (OnPurchaseComplete);
			iapButton.onPurchaseFailed.AddListener (OnPurchaseFailed);
		}
	}
	/// <summary>
	/// Tries to buy an item or begins IAP if so. Called by UI interactions.
	/// </summary>
	public void OnButtonBuy ()
	{
		if (ResourcesManager.Instance == null || IsIAP)
			return;

		if (give.id == GameResource.Id.Advertisement.ToString ())
		{
			if (AdvertisementManager.Instance)
			{
				AdvertisementManager.Instance.Show(OnRewardedAdFinish, OnRewardedAdFail);
			}
		}
		else
			if (ResourcesManager.Instance.CanPay(give))
			{
				ResourcesManager.Instance.Pay(give);
				ResourcesManager.Instance.Reward(receive);

				string paramName = receive.id.ToString();

				if(purchaseAnimatorPrefab != null)
				{
					Animator animator = Instantiate(purchaseAnimatorPrefab, purchaseAnimatorPivot, false);
					if(Array.Exists(animator.parameters, p => p.name == paramName))
					{
						animator.SetTrigger(paramName);
					}
				}
			}
			else if (UIMessageBoxManager.Instance)
			{
				if(give.id == GameResource.Id.Soft.ToString())
				{
					UIMessageBoxManager.Instance.BuildCoinsNotEnough ();
				}
			}
	}
	/// <summary>
	/// Calls when the purchase is done.
	/// </summary>
	/// <param name="product">Product.</param>
	void OnPurchaseComplete (Product product)
	{	
		ResourcesManager.Instance.Reward(receive);
	}
	/// <summary>
	/// Calls when the purchase is failed. Shows notification.
	/// </summary>
	/// <param name="product">Product.</param>
	void OnPurchaseFailed (Product product, PurchaseFailureReason reason)
	{
		if (reason == PurchaseFailureReason.DuplicateTransaction ||
		    	(reason == PurchaseFailureReason.ExistingPurchasePending && iapButton.consumePurchase))
		{
			OnPurchaseComplete (product);

			if (CodelessIAPStoreListener.Instance != null)
			{
				CodelessIAPStoreListener.Instance.StoreController.ConfirmPendingPurchase (product);
			}

			UIMessageBoxManager.Instance.BuildPurchaseRestored ();
		}
		else
		{
			UIMessageBoxManager.Instance.BuildPurchaseFailed ().Body(reason.ToString (), true);				
		}
	}
	/// <summary>
	/// Calls when the ad finishes. Rewards resource if the ad finished with success.
	/// </summary>
	/// <param name="success">If set to <c>true</c> success.</param>
	void OnRewardedAdFinish (bool success)
	{
		if (success)
		{
			ResourcesManager.Instance.Reward(receive);
		}
	}
	/// <summary>
	/// Calls then ads failed or unavailable. Shows notification.
	/// </summary>
	void OnRewardedAdFail ()
	{
		UIMessageBoxManager.Instance.BuildNoAdsAvailable ();
	}
}
