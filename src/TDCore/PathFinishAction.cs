#if UNITY_EDITOR
using UnityEditor;
#endif
using UnityEngine;
using UnityEngine.AI;
using UnityEngine.Events;

namespace TDCore
{
  [RequireComponent(typeof(Move))]
  [AddComponentMenu("TDCore/Unit/Logic/PathFinishAction")]
  public class PathFinishAction : MonoBehaviour
  {
    public int heartsToChange = -1;
    public bool despawn = true;
    
    protected virtual void Awake()
    {
      var move = GetComponent<Move>();
      move.OnPathFinish.AddListener(OnPathFinish);
    }

    private void OnPathFinish()
    {
      if (heartsToChange != 0)
      {
        var nextPlayer = (BattleManager.TeamId)tag;
        nextPlayer.Next();

        BattleResourcesManager.Instance.AddResource(GameResource.Id.Heart.ToString(), heartsToChange, nextPlayer );
      }

      if (despawn && BattleManager.Instance)
        BattleManager.Instance.ProcessUnitDespawn(gameObject, true);
    }
  }
}
