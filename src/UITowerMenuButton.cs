/*
 * Sets up one tower-menu button's position, icon, price text and optional click handler, and keeps
 * the price colour in step with whether the button is interactable. When given a predicate, it
 * re-checks interactability every physics step.
 */
using UnityEngine;
using UnityEngine.UI;

public class UITowerMenuButton : UIAnimatedAppearance
{

    public RectTransform rectTransform;
    public Button button;
    public Image icon;
    public Text price;
    public GameObject checkIcon;

    public Color priceColorNotInteractable = Color.gray;
    Color priceColorInteractable;

    System.Func<bool> interactablePredicate;

    bool _checked;
    public bool Checked
    {
        set
        {
            checkIcon.SetActive(value);
            _checked = value;
        }
        get
        {
            return _checked;
        }
    }

    public bool Interactable
    {
        set
        {
            // The assignment expression sets the button's state and passes that same value on, so
            // the price recolours whenever the button changes.
            OnInteractableChange(button.interactable = value);
        }

        get
        {
            return button.interactable;
        }
    }

    void OnInteractableChange(bool value)
    {
        price.color = value ? priceColorInteractable : priceColorNotInteractable;
    }

    void FixedUpdate()
    {
        if (interactablePredicate != null)
        {
            Interactable = interactablePredicate();
        }
    }

    public void Build(Sprite iconSprite, Vector2 position, int priceAmmount, Color priceColor, UnityEngine.Events.UnityAction onClick = null, System.Func<bool> interactablePredicate = null)
    {
        rectTransform.anchoredPosition = position;
        // Listeners accumulate, so calling Build again adds another handler rather than replacing
        // one.
        if (onClick != null)
            button.onClick.AddListener(onClick);
        icon.sprite = iconSprite;

        price.text = priceAmmount.ToString();
        priceColorInteractable = priceColor;

        // Re-applies the current state so the price picks up the newly stored interactable colour.
        Interactable = Interactable;

        this.interactablePredicate = interactablePredicate;
        // With no predicate the component is disabled, which stops FixedUpdate from running.
        enabled = this.interactablePredicate != null;
    }

}
