/*
 * Radial menu that follows one of the local player's tower slots: tapping such a slot fills and
 * opens it, while other taps, drags or taps on other UI close it. An empty slot gets one build
 * button per tower type on a circle; an occupied slot gets a sell button below and, if upgradable,
 * an upgrade button above. Each action button needs two taps: the first checks it and previews,
 * the second acts. Close deselects the slot at once but deactivates the object after
 * deactivateDelay; meanwhile _deactivating makes handlers ignore input, and an optional callback
 * defers reopening until then.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TDCore;

[RequireComponent(typeof(RectTransformFollowTransform))]
public class UITowerMenu : MonoBehaviour
{
    [Header("References")]
    public UITowerMenuButton towerMenuButtonPrefab;
    public Transform buttonsPivot;
    public UITowerMenuInfo towerMenuInfo;
    public Sprite sellTowerIcon;
    public Sprite upgradeIcon;
    public Sprite lockedIcon;
    
    [Header("Appearance")]
    public int buildingButtonsRadius = 160;
    public int editButtonsRadius = 150;
    public float startFromAngle = 90.0f;
    public Color buttonPriceNormalColor = Color.white;
    public Color buttonPriceSellingColor = Color.green;
    /// <summary>
    /// Seconds Close waits before setting the object inactive; taps are ignored for that whole
    /// time.
    /// </summary>
    public float deactivateDelay = 1.0f;

    /// <summary>
    /// Slot the menu is built for, null when nothing is selected; Close clears it right away, so
    /// button handlers check it before acting.
    /// </summary>
    TowerPlace _currentTowerPlace;
    /// <summary>
    /// Every button spawned under buttonsPivot for the current slot; used to keep exactly one
    /// button checked and to close them all.
    /// </summary>
    readonly List<UITowerMenuButton> _buttons = new List<UITowerMenuButton>();
    /// <summary>
    /// True from the start of the delayed deactivation until it ends.
    /// </summary>
    bool _deactivating = false;
    RectTransformFollowTransform _rectTransformFollowTransform;
    /// <summary>
    /// Build for an empty slot, Upgrade for an occupied one; Update watches for a vanished tower
    /// only in Upgrade mode.
    /// </summary>
    MenuMode mode = MenuMode.Build;

    private enum MenuMode
    {
        Build,
        Upgrade
    }

    
    void Awake()
    {
        _rectTransformFollowTransform = GetComponent<RectTransformFollowTransform>();
    }

    void Start()
    {
        // Listeners are attached only if the pointer singleton exists, and OnDestroy removes them
        // under the same check.
        if (PointerSelector.Instance)
        {
            PointerSelector.Instance.OnTap.AddListener(OnTap);
            PointerSelector.Instance.OnDragStart.AddListener(OnDragStart);
            PointerSelector.Instance.OnTapUI.AddListener(OnTapUI);
        }

        // Hides the menu at startup; if the object is already inactive, Close returns immediately.
        Close();
    }

    void OnDestroy()
    {
        if (PointerSelector.Instance)
        {
            PointerSelector.Instance.OnTap.RemoveListener(OnTap);
            PointerSelector.Instance.OnDragStart.RemoveListener(OnDragStart);
            PointerSelector.Instance.OnTapUI.RemoveListener(OnTapUI);
        }
    }

    private void OnDragStart(PointerSelector.Event e)
    {
        // отклоняем перехваченные клики
        if (_deactivating)
        {
            return;
        }

        Close();
    }

    private void OnTap(PointerSelector.Event e)
    {
        // отклоняем перехваченные клики
        if (_deactivating || e.handler != null)
        {
            return;
        }

        // A tap on nothing, or with no local player, just closes the menu.
        if (e.startHitObject.transform == null || PlayerController.LocalInstance == null)
        {
            Close();
            return;
        }

        TowerPlace towerPlace = e.startHitObject.transform.GetComponent<TowerPlace>();

        // The slot's tag is converted to a team id and compared with the local player's team, so
        // only the player's own slots open the menu.
        if (towerPlace != null
            && (BattleManager.TeamId) towerPlace.gameObject.tag == PlayerController.LocalInstance.Team)
        {
            // есть башня, принадлежащая тебе
            if (_currentTowerPlace == null)
            {
                // ничего не было выделено до этого
                Build(e.canvasPoint, towerPlace);
                Open();
                return;
            }

            if (_currentTowerPlace != towerPlace)
            {
                // выделено было, но другое
                Close(() =>
                {
                    // Runs only after the old menu has been deactivated; opening straight away
                    // would be undone when that pending deactivation sets the object inactive.
                    Build(e.canvasPoint, towerPlace);
                    Open();
                });
                return;
            }

            // этот же источник выделен, надо закрыть
            Close();
            return;
        }

        // никакой башни, или враг
        Close();
    }

    private void OnTapUI(GameObject uiObject)
    {
        // Walks from the tapped UI object up through its parents: a tap on this menu or any child
        // keeps it open, any other UI tap, or a null object, closes it.
        for (Transform p = uiObject ? uiObject.transform : null; p; p = p.parent)
        {
            if (p.gameObject == gameObject)
            {
                return;
            }
        }

        Close();
    }

    private void BuildTowerButtons()
    {
        if (NullableSingleton<Infos>.Instance == null)
        {
            return;
        }

        TowersInfo.TowerInfo[] towers = NullableSingleton<Infos>.Instance.towersInfo.towers;

        // Spreads buttons evenly over a full circle by tower count, starting at startFromAngle;
        // e.g. 4 towers from 90 degrees land at 90, 180, 270 and 360. A type with no upgrades is
        // skipped but keeps its angle, leaving a gap.
        float deltaAngle = Mathf.PI * 2.0f / towers.Length;
        float startAngleShift = startFromAngle * Mathf.Deg2Rad;

        for (int i = 0; i < towers.Length; i++)
        {
            TowersInfo.TowerInfo towerInfo = towers[i];
            TowersProgressManager.TowerProgress towerProgress =
                Singleton<TowersProgressManager>.Instance.GetTowerProgress(towerInfo.Name);

            if (towerInfo.upgrades.Length > 0)
            {
                float angle = startAngleShift + i * deltaAngle;
                Vector2 buildButtonPosition = new Vector2(Mathf.Cos(angle) * buildingButtonsRadius,
                    Mathf.Sin(angle) * buildingButtonsRadius);

                // Level 0's building cost is the price shown on the build button.
                int cost = towerInfo.upgrades[0].buildingCost.amount;

                UITowerMenuButton button = Instantiate(towerMenuButtonPrefab, buttonsPivot, false);
                _buttons.Add(button);

                // Locked towers still show their price, but get the locked icon, no click handler
                // and an availability delegate that always returns false.
                if (towerProgress.IsAvailable(0))
                {
                    // The last delegate reports whether the slot can currently build this tower at
                    // level 0.
                    button.Build(towerInfo.icon, buildButtonPosition, cost,
                        buttonPriceNormalColor, () =>
                        {
                            // Drops clicks that arrive while closing or after Close has cleared
                            // the slot.
                            if (_deactivating || !_currentTowerPlace)
                                return;

                            if (button.Checked)
                            {
                                // Уже было выбрано для постройки, 
                                // происходит фактическая постройка
                                _currentTowerPlace.Build(towerInfo, 0, () => Close());
                            }
                            else
                            {
                                // First tap: only this button stays checked, the tower's level-0
                                // info opens and its attack radius is previewed; a second tap then
                                // builds, with Close passed as the completion callback.
                                foreach (var b in _buttons)
                                {
                                    b.Checked = b == button;
                                }

                                towerMenuInfo.Build(towerInfo, 0);
                                towerMenuInfo.Open();

                                _currentTowerPlace.ShowAttackArea(towerInfo.GetUpgradeParams(0).radius);
                            }
                        }, () => _currentTowerPlace && _currentTowerPlace.CanBuild(towerInfo, 0));
                }
                else
                {
                    button.Build(lockedIcon, buildButtonPosition, cost, buttonPriceNormalColor,
                        null, () => false);
                }
            }
        }
    }

    private void BuildTowerSellButton()
    {
        UITowerMenuButton sellButton = Instantiate(towerMenuButtonPrefab, buttonsPivot, false);
        _buttons.Add(sellButton);
        // Sits straight below the pivot, shows the slot's selling cost in the selling colour and
        // has no availability delegate.
        sellButton.Build(sellTowerIcon, new Vector2(0, -editButtonsRadius),
            _currentTowerPlace.CurrentTowerSellingCost, buttonPriceSellingColor,
            () =>
            {
                // An empty slot has nothing to sell, so the tap is ignored.
                if (_deactivating || !_currentTowerPlace || _currentTowerPlace.IsEmpty)
                    return;

                if (sellButton.Checked)
                {
                    // Selling removes the tower and closes immediately, without a completion
                    // callback as build and upgrade use.
                    _currentTowerPlace.RemoveCurrent();
                    Close();
                }
                else
                {
                    foreach (var b in _buttons)
                    {
                        b.Checked = b == sellButton;
                    }
                }
            }, null);
    }

    private void BuildTowerUpgradeButton(TowersInfo.TowerInfo towerInfo, int currentTowerLevel, bool locked)
    {
        UITowerMenuButton upgradeButton = Instantiate(towerMenuButtonPrefab, buttonsPivot, false);
        _buttons.Add(upgradeButton);

        // towerInfo.upgrades[nextLevel] must exist or the indexer throws; Build calls this only
        // when the slot reports CanBeUpgraded.
        int nextLevel = currentTowerLevel + 1;

        // Placed straight above the pivot, opposite the sell button; when locked, the icon changes
        // and the click handler returns at once.
        upgradeButton.Build(locked ? lockedIcon : upgradeIcon, new Vector2(0, editButtonsRadius),
            towerInfo.upgrades[nextLevel].buildingCost.amount, buttonPriceNormalColor,
            () =>
            {
                if (locked || _deactivating || !_currentTowerPlace)
                    return;

                if (upgradeButton.Checked)
                {
                    _currentTowerPlace.UpgradeCurrent(() => Close());
                }
                else
                {
                    foreach (var b in _buttons)
                    {
                        b.Checked = b == upgradeButton;
                    }

                    _currentTowerPlace.ShowAttackArea(towerInfo.GetUpgradeParams(nextLevel).radius);

                    towerMenuInfo.BuildUpgrade(towerInfo, currentTowerLevel);
                    towerMenuInfo.Open();
                }
            }, () => _currentTowerPlace && _currentTowerPlace.CanBuild(towerInfo, nextLevel));
        
        TowersProgressManager.TowerProgress towerProgress = Singleton<TowersProgressManager>.Instance.GetTowerProgress(towerInfo.Name);

        // Interactable only while the player's unlocked level for this tower exceeds nextLevel;
        // e.g. level 2 allows upgrading 0 to 1 but not 1 to 2.
        upgradeButton.button.interactable = towerProgress.level > nextLevel;
    }

    public void Build(Vector2 position, TowerPlace place)
    {
        // Without progress or tower data nothing is rebuilt, and the previous slot and buttons
        // stay as they were.
        if (Singleton<TowersProgressManager>.Instance == null ||
            NullableSingleton<Infos>.Instance == null)
        {
            return;
        }
        
        // The menu tracks the slot's transform, shifted by its centre offset.
        _rectTransformFollowTransform.target = place.transform;
        _rectTransformFollowTransform.targetOffset = place.CenterOffset;
        
        _currentTowerPlace = place;

        // The list and the pivot's children are cleared before new buttons are added.
        _buttons.Clear();
        buttonsPivot.RemoveAllChilds();

        // Hides any info panel left from a previous selection.
        towerMenuInfo.Deactivate();

        _currentTowerPlace.Select();


        if (place.IsEmpty)
        {
            // строим инструмент для строительства

            BuildTowerButtons();

            mode = MenuMode.Build;
        }
        else
        {
            // Tower type and level come from the slot's Upgradable; the range preview below uses
            // the current level's radius.
            TowersInfo.TowerInfo towerInfo = _currentTowerPlace.Upgradable.CurrentTowerInfo;
            int currentTowerLevel = _currentTowerPlace.Upgradable.Level;

            BuildTowerSellButton();

            if (_currentTowerPlace.Upgradable.CanBeUpgraded)
            {
                bool nextLevelLocked =
                    !Singleton<TowersProgressManager>.Instance.CanBuildNextUpgrade(towerInfo.Name,
                        currentTowerLevel);
                BuildTowerUpgradeButton(towerInfo, currentTowerLevel, nextLevelLocked);
            }

            if (_currentTowerPlace != null)
            {
                _currentTowerPlace.ShowAttackArea(towerInfo.GetUpgradeParams(currentTowerLevel).radius);
            }

            mode = MenuMode.Upgrade;
        }
    }
    
    public void Open()
    {
        // Only activates the object; Build must run first to fill it for a slot.
        gameObject.SetActive(true);
    }

    public void Close(Action onClose = null)
    {
        // An inactive menu is already closed; in this case onClose is never invoked.
        if (!gameObject.activeSelf)
        {
            return;
        }

        if (_buttons != null)
        {
            foreach (UITowerMenuButton button in _buttons)
            {
                button.Close();
            }
        }

        if (_currentTowerPlace != null)
        {
            // The slot is deselected and forgotten at once, so handlers firing during the delay
            // see no slot.
            _currentTowerPlace.Deselect();
            _currentTowerPlace = null;
        }

        towerMenuInfo.Close();

        // Actual deactivation, and then onClose, happen only after deactivateDelay.
        StartCoroutine(DeactivateWithDelay(onClose));
    }
    
    void Update()
    {
        // In Upgrade mode, a tower pivot with no children means the slot no longer holds a tower,
        // so the menu closes itself.
        if (mode == MenuMode.Upgrade && !_deactivating && _currentTowerPlace != null &&
            _currentTowerPlace.towerPivot != null && _currentTowerPlace.towerPivot.childCount == 0)
        {
            Close();
        }
    }
    

    IEnumerator DeactivateWithDelay(Action onDeactivated = null)
    {
        // Set before waiting, so taps during the delay are ignored.
        _deactivating = true;

        yield return new WaitForSeconds(deactivateDelay);

        // Deactivated before the flag clears and the callback runs, so a callback that reopens the
        // menu, as OnTap's does, is not undone.
        gameObject.SetActive(false);

        _deactivating = false;
        onDeactivated?.Invoke();
    }
}
