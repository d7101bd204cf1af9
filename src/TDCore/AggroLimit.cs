/*
 * Counts the aggressors holding this unit and refuses Retain once aggroMax is reached; with
 * aggroMax 0 every Retain fails. Release never takes the count below zero.
 */
using UnityEngine;

namespace TDCore
{
  [AddComponentMenu("TDCore/Unit/Logic/AggroLimit")]
  public class AggroLimit : MonoBehaviour
  {
    private int currentAggred;
    [Range(0f, 10f)]
    [SerializeField]
    private int aggroMax = 3;

    public bool Retain()
    {
      if (currentAggred >= aggroMax)
        return false;

      ++currentAggred;
      return true;
    }

    public void Release()
    {
      currentAggred = Mathf.Max(0, currentAggred - 1);
    }
  }
}
