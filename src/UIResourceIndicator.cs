/*
 * Indicator that mirrors one resource from ResourcesManager, chosen by id. Start subscribes to
 * resource changes, pushes the current value once and then calls the base Start. Each matching
 * change copies Amount and range.max and calls UpdateUI.
 */
using UnityEngine;

public class UIResourceIndicator : UIIndicator
{
    public string id;

    private int _value;
    private int _maxValue;

    public override int Value
    {
        get
        {
            return _value;
        }
    }

    public override int MaxValue
    {
        get
        {
            return _maxValue;
        }
    }

    protected override void Start()
    {
        if (Singleton<TDCore.ResourcesManager>.Instance == null)
        {
            return;
        }
        Singleton<TDCore.ResourcesManager>.Instance.OnResourceChanged.AddListener(OnResourceChanged);
        var res = Singleton<TDCore.ResourcesManager>.Instance.GetResource(id);
        if (res != null)
        {
            // Fills the values before base.Start runs, so the first display uses them.
            OnResourceChanged(res);
        }
        base.Start();
    }

    protected void OnDestroy()
    {
        if (Singleton<TDCore.ResourcesManager>.Instance == null)
        {
            return;
        }
        Singleton<TDCore.ResourcesManager>.Instance.OnResourceChanged.RemoveListener(OnResourceChanged);
    }

    private void OnResourceChanged(TDCore.GameResource res)
    {
        // Change events for other resource ids are ignored.
        if (res.id == id)
        {
            _value = res.Amount;
            _maxValue = res.range.max;
            UpdateUI();
        }
    }
}
