/*
 * Makes a unit destroy itself by attacking. Each time its Damage executes, its Health drops to
 * zero.
 */
using UnityEngine;
using UnityEngine.Events;

namespace TDCore
{
  [AddComponentMenu("TDCore/Unit/Logic/AIDieOnAttack")]
  [RequireComponent(typeof(Health))]
  [RequireComponent(typeof(Damage))]
  public class AIDieOnAttack : MonoBehaviour
  {
    private void Awake()
    {
      var damage = GetComponent<Damage>();
      damage.OnExecute.AddListener(OnDoAttack);
    }

    private void OnDoAttack()
    {
      var health = GetComponent<Health>();
      // Subtracting the full current value leaves exactly zero, with cause Other.
      health.Change(-health.Current, Health.ChangeCause.Other);
    }
  }
}
