/*
 * Shows one of the battle's resources (Build, Heart) of the local player's team, as
 * UIResourceIndicator shows the saved ones: fed by BattleResourcesManager.
 */
using TDCore;

public class UIBattleResourceIndicator : UIIndicator
{
    public string id;

    private int _value;

    public override int Value { get { return _value; } }

    public override int MaxValue { get { return int.MaxValue; } }

    protected override void Start()
    {
        BattleResourcesManager.OnInstanceChanged.AddListener(OnInstanceChanged);
        OnInstanceChanged(BattleResourcesManager.Instance);
        base.Start();
    }

    private void OnDestroy()
    {
        BattleResourcesManager.OnInstanceChanged.RemoveListener(OnInstanceChanged);
    }

    private void OnInstanceChanged(BattleResourcesManager manager)
    {
        if (manager)
            manager.OnResourceChanged.AddListener(OnResourceChanged);
    }

    private void OnResourceChanged(BattleResourcesManager.BattleResource res)
    {
        if (res.id == id && PlayerController.LocalInstance && res.team == PlayerController.LocalInstance.Team)
        {
            _value = res.Amount;
            UpdateUI();
        }
    }
}
