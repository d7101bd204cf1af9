/*
 * A placeable boost that listens to the global pointer selector while enabled. A touch that begins
 * claims the pointer for this boost, and a tap asks the boosts manager to activate at the tapped
 * ground point. Activation moves the object there, spawns its prefab through the local player,
 * spends one unit of the boost resource, and then destroys this object.
 */
using UnityEngine;
using TDCore;

public partial class BoostBase : MonoBehaviour, IBoost
{
    [SerializeField]
    private GameBoosts _boostID = GameBoosts.Turret;

    protected virtual void OnEnable()
    {
        if (PointerSelector.Instance)
        {
            PointerSelector.Instance.OnTouchBegan.AddListener(OnPress);
            PointerSelector.Instance.OnTap.AddListener(OnTap);
        }
    }

    protected virtual void OnDisable()
    {
        if (PointerSelector.Instance)
        {
            PointerSelector.Instance.OnTouchBegan.RemoveListener(OnPress);
            PointerSelector.Instance.OnTap.RemoveListener(OnTap);
        }
    }

    /// <summary>
    /// Setting itself as handler marks the touch as claimed, so other listeners that skip claimed
    /// touches leave it alone.
    /// </summary>
    protected virtual void OnPress(PointerSelector.Event touchEvent)
    {
        touchEvent.handler = this;
    }

    protected virtual void OnTap(PointerSelector.Event touchEvent)
    {
        if(NullableSingleton<BoostsManager>.Instance)
            NullableSingleton<BoostsManager>.Instance.Activate(touchEvent.hitGround.point);
    }

    #region Interfaces Impl.
    public string BoostID { get { return _boostID.ToString(); } }

    public virtual bool BoostCanUse { get { return Count > 0; } }

    /// <summary>
    /// The count is read live from the resources manager under the boost id string, and is 0 when
    /// no manager exists. Assignments are ignored.
    /// </summary>
    public virtual int Count
    {
        get
        {
            ResourcesManager mgr = Singleton<ResourcesManager>.Instance;
            if (mgr == null )
                return 0;

            return mgr.GetAmount(BoostID);
        }
        set { }
    }

    public bool BoostInit()
    {
        return true;
    }

    /// <summary>
    /// One resource unit is spent only when a spawn prefab is assigned. The object is destroyed in
    /// both cases, so each boost instance is used once.
    /// </summary>
    public virtual bool BoostActivate(Vector3 at)
    {
        transform.position = at;
        if (_boostSpawnPrefab != null)
        {
            InstantiatePrefab();
            ResourcesManager mgr = Singleton<ResourcesManager>.Instance;
            if (mgr != null)
            {
                mgr.AddResource(BoostID, -1);
            }
        }

        Destroy(gameObject);
        return true;
    }

    public virtual bool BoostTerminate()
    {
        Destroy(gameObject);
        return true;
    }
    #endregion

    protected virtual void InstantiatePrefab()
    {
        if (PlayerController.LocalInstance)
        {
            PlayerController.LocalInstance.SpawnBoost(_boostSpawnPrefab, transform.position, transform.rotation);
        }
    }

    public override string ToString()
    {
        return string.Format("[Boost id={0} count={1} canUse={2} p={3} ]", BoostID, Count, BoostCanUse, transform.position);
    }

    GameObject IBoost.gameObject
    {
        get
        {
            return gameObject;
        }
    }
}

public class BoostAirStrike : BoostBase
{

}
