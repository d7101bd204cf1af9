/*
 * Base class for battle-time behaviours. Unless BattleOnly is overridden to false, the component
 * starts disabled when no battle is running. It registers enable with BattleManager's OnStart so
 * the battle can switch it on.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TDCore
{
  public class Logic : MonoBehaviour
  {
    protected virtual bool BattleOnly
    {
      get
      {
        return true;
      }
    }

    protected virtual void Awake()
    {
      if (BattleOnly)
      {
        var manager = BattleManager.Instance;

        if (!manager || !manager.Running)
          enabled = false;

        BattleManager.SafeSubscribe(b => b.OnStart, enable);
      }
    }

    private void enable()
    {
      enabled = true;
    }
  }
}
