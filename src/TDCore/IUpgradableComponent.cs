namespace TDCore
{
    /// <summary>
    /// A unit component whose parameters depend on the unit's upgrade level.
    /// </summary>
    public interface IUpgradableComponent
    {
        void ApplyLevel(int level);
    }
}
