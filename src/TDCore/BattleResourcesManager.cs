/*
 * Holds one list of per-team currency entries on a networked object, changed only on the server
 * and sent to clients in full whenever any entry changes. Lookups create a zero entry on a miss.
 * The set, add, pay and reward paths all end in the same change event and dirty bit. When a player
 * object appears, the server writes the level's starting amounts for that player's team. In
 * single-player it also folds the saved global currencies into the local team's amounts and pushes
 * spending back to the global store, linked through a per-id record of what was folded in.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.Networking;

namespace TDCore
{
  public class BattleResourcesManager : NetworkBehaviour
  {
    /// Invoked when the local instance is changed.
    public static readonly UnityEvent<BattleResourcesManager> OnInstanceChanged = new UnityEventBattleResourcesManager();

    /// Invoked when a resource state is changed.
    public readonly UnityEvent<BattleResource> OnResourceChanged = new UnityEventBattleResource();

    private static BattleResourcesManager _instance;

    public static BattleResourcesManager Instance
    {
      get => _instance;
      // Every assignment fires OnInstanceChanged, including the null written in OnDestroy.
      set => OnInstanceChanged.Invoke(_instance = value);
    }

    private List<BattleResource> resources = new System.Collections.Generic.List<BattleResource>();
    /// <summary>
    /// Per id, how much of the saved global currency has already been folded into the local team's
    /// entry, so that later updates apply only the difference.
    /// </summary>
    private Dictionary<string, int> _addedGlobalResources = new System.Collections.Generic.Dictionary<string, int>();
    private const uint syncBitResources = 1u<<0;

    /// <summary>
    /// Gets resource with given ID.
    /// </summary>
    /// <returns>The resource.</returns>
    /// <param name="id">Resource identifier.</param>
    public BattleResource GetResource(string id, BattleManager.TeamId team = null)
    {
      // With no team given, the local player's team is used. Without a local player the result is
      // null, which every caller treats as a no-op.
      if (team == null)
      {
        if (PlayerController.LocalInstance)
          team = PlayerController.LocalInstance.Team;
        else
          return null;
      }

      foreach (var resource in resources)
      {
        if (resource.team == team && resource.id == id)
        {
          return resource;
        }
      }
      // A miss adds a zero-amount entry, so even a lookup adds the currency to the synced list.
      var newResource = new BattleResource(team, id, 0);
      resources.Add(newResource);
      return newResource;
    }

    /// <summary>
    /// Sets the resource with given ID.
    /// </summary>
    /// <param name="id">Resource identifier.</param>
    /// <param name="value">New value.</param>
    [ServerCallback]
    public void SetResource(string id, int value, BattleManager.TeamId team = null)
    {
      if (!NetworkServer.active)
        return;

      var res = GetResource(id, team);

      if (res == null)
        return;
      
      res.Amount = value;
      OnResourceChanged.Invoke(res);

      // Marks the object dirty so that OnSerialize sends the list on the next network update.
      SetDirtyBit(syncBitResources);
    }

    /// <summary>
    /// Adds the given amount of resource with given ID.
    /// </summary>
    /// <param name="id">Resource identifier.</param>
    /// <param name="addition">Addition.</param>
    [ServerCallback]
    public void AddResource(string id, int addition, BattleManager.TeamId team = null)
    {
      if (!NetworkServer.active)
        return;

      var res = GetResource(id, team);

      if (res == null)
        return;
      
      res.Amount += addition;
      OnResourceChanged.Invoke(res);

      SetDirtyBit(syncBitResources);
    }

    /// <summary>
    /// Determines if can pay the given price.
    /// </summary>
    /// <returns><c>true</c> if can pay given price; otherwise, <c>false</c>.</returns>
    /// <param name="price">Price.</param>
    public bool CanPay(GameResource.Price price, BattleManager.TeamId team = null)
    {
      var res = GetResource(price.id, team);
      return res != null && res.Amount >= price.amount;
    }

    /// <summary>
    /// Reduces resources by given price.
    /// </summary>
    /// <param name="price">Price.</param>
    [ServerCallback]
    public void Pay(GameResource.Price price, BattleManager.TeamId team = null)
    {
      if (!NetworkServer.active)
        return;

      // The balance is not checked here, so a price larger than the amount drives it negative
      // unless CanPay was consulted.
      AddResource(price.id, -price.amount, team);
    }

    /// <summary>
    /// Reward player with given price.
    /// </summary>
    /// <param name="price">Price.</param>
    [ServerCallback]
    public void Reward(GameResource.Price price, BattleManager.TeamId team = null)
    {
      if (!NetworkServer.active)
        return;

      AddResource(price.id, price.amount, team);
    }

    void Awake()
    {
      Instance = this;

      PlayerController.OnNewInstance.AddListener(SetInitialResources);
    }

    void OnDestroy()
    {
      PlayerController.OnNewInstance.RemoveListener(SetInitialResources);
      if (Singleton<ResourcesManager>.Instance)
        Singleton<ResourcesManager>.Instance.OnResourceChanged.RemoveListener(GlobalResourceChange);

      if (Instance == this)
        Instance = null;
    }

    [ServerCallback]
    void SetInitialResources(PlayerController player)
    {
      if (!NetworkServer.active)
        return;

      if (NullableSingleton<Infos>.Instance == null)
        return;

      // An unknown level number falls back to level 1's settings.
      var lvl = LevelsInfo.GetLevel(BattleManager.currentLevel.Number, NullableSingleton<Infos>.Instance.levelsInfo) ?? LevelsInfo.GetLevel(1, NullableSingleton<Infos>.Instance.levelsInfo);
      // The difficulty index is clamped: with three difficulties, a requested difficulty of 5 uses
      // index 2.
      var diff = lvl.difficulties[UnityEngine.Mathf.Min(BattleManager.currentLevel.Difficulty, lvl.difficulties.Length - 1)];

      foreach(var price in diff.initialResources)
      {
        SetResource(price.id, price.amount, player.Team);
      }

      if (BattleManager.currentLevel.IsSingleplayer && Singleton<ResourcesManager>.Instance)
      {
        // Handling global resources
        foreach(var res in Singleton<ResourcesManager>.Instance.Resources)
          GlobalResourceChange(res);
        
        // From here on, global changes flow in through GlobalResourceChange and battle changes
        // flow back out through GlobalResourceSaturate.
        Singleton<ResourcesManager>.Instance.OnResourceChanged.AddListener(GlobalResourceChange);
        OnResourceChanged.AddListener(GlobalResourceSaturate);
      }
    }

    void GlobalResourceChange(GameResource globalRes)
    {
      var res = this.GetResource(globalRes.id);
      if (res == null)
        return;

      int lastAdded = 0;
      if (this._addedGlobalResources.TryGetValue(globalRes.id, out lastAdded))
        this._addedGlobalResources[globalRes.id] += globalRes.Amount - lastAdded;
      else
        this._addedGlobalResources[globalRes.id] = globalRes.Amount;

      // Only the difference is applied. A global amount of 100 first adds 100; if it later reads
      // 120, lastAdded is 100 and 20 more is added.
      res.Amount += globalRes.Amount - lastAdded;

      OnResourceChanged.Invoke(res);
    }

    void GlobalResourceSaturate(BattleResource resource)
    {
      int added;
      // Runs only when the battle amount has fallen below what came from the global store. For
      // example, 120 folded in with 50 spent leaves 70.
      if (this._addedGlobalResources.TryGetValue(resource.id, out added) && added > resource.Amount)
      {
        // The record is lowered before the global store is set, so any change that comes back into
        // GlobalResourceChange sees 70 minus 70 and adds nothing.
        this._addedGlobalResources[resource.id] = resource.Amount;
        Singleton<ResourcesManager>.Instance.SetResource(resource.id, resource.Amount);
      }
    }

    public override bool OnSerialize(NetworkWriter writer, bool forceAll)
    {
      // Any dirty bit, or a full initial send, writes the whole list; otherwise a single zero
      // count is written.
      bool dirty = forceAll || (syncVarDirtyBits != 0);

      if (dirty)
      {
        // Wire order: a one-byte count, then for each entry the team id as sbyte, the id string
        // and the amount as a 16-bit short. OnDeserialize reads the same order.
        writer.Write((byte)resources.Count);
        foreach (var res in resources)
        {
          writer.Write((sbyte)res.team.Id);
          writer.Write(res.id);
          writer.Write((short)res.Amount);
        }
      }
      else
      {
        writer.Write((byte)0);
      }
      return dirty;
    }

    public override void OnDeserialize(NetworkReader reader, bool initialState)
    {
      int count = reader.ReadByte();
      // A zero count means no update, so the current list is kept as is.
      if (count <= 0)
      {
        return;
      }
      // The list is rebuilt from scratch, and each received entry raises OnResourceChanged.
      resources.Clear();
      for (int i = 0; i < count; i++)
      {
        var team = new BattleManager.TeamId(reader.ReadSByte());
        var id = reader.ReadString();
        var amount = (int)reader.ReadInt16();

        var res = new BattleResource(team, id, amount);

        resources.Add(res);
        OnResourceChanged.Invoke(res);
      }
    }

    [System.Serializable]
    public class BattleResource : GameResource
    {
      public BattleManager.TeamId team;

      public BattleResource(BattleManager.TeamId team, string id, int amount = 0, int max = System.Int32.MaxValue)
        : base(id, amount, max)
      {
        this.team = team;
      }
    }


    private class UnityEventBattleResourcesManager : UnityEvent<BattleResourcesManager> {}

    private class UnityEventBattleResource : UnityEvent<BattleResource> {}
  }
}
