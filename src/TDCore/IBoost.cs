using UnityEngine;

namespace TDCore
{
    /// <summary>
    /// A boost the player arms (BoostInit) and fires at a ground point (BoostActivate), or cancels
    /// (BoostTerminate). Count is the stock left; BoostCanUse says whether one may be used now.
    /// </summary>
    public interface IBoost
    {
        string BoostID { get; }
        bool BoostCanUse { get; }
        int Count { get; set; }
        bool BoostInit();
        bool BoostActivate(Vector3 at);
        bool BoostTerminate();
        GameObject gameObject { get; }
    }
}
