/*
 * Buffs nearby allies. Units entering this object's Sight get the factor written into each
 * IInspirable component of the types a subclass lists; units leaving are reset to 1. Disabling the
 * component resets everyone in sight, empties the sight list and turns Sight off. Enabling turns
 * Sight back on so it can report them again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TDCore
{
  [RequireComponent(typeof(Sight))]
  public abstract class Inspiration : MonoBehaviour, IUpgradableComponent
  {
    public interface IInspirable
    {
      float InspirationFactor { get; set; }
    }

    private Sight _sight;
    private Health _health;

    public float[] upgrades;
    public float inspirationFactor = 1.5f;

    protected List<Type> affectingComponentsTypes = new List<Type>();

    public void ApplyLevel(int level)
    {
      inspirationFactor = GetUpgrade(level);
    }

    public float GetUpgrade(int level)
    {
      // Levels past the end of the array fall back to the current factor, so ApplyLevel then
      // leaves it unchanged.
      if(upgrades != null && upgrades.Length > level)
        return upgrades[level];
      return inspirationFactor;
    }

    private void Awake()
    {
      _sight = GetComponent<Sight>();
      if (_sight != null)
        _sight.OnSightChanged.AddListener(OnSightChanged);

      InitAffectingComponentsTypes();
    }

    private void OnEnable()
    {
      if (_sight != null)
        _sight.enabled = true;
    }

    /// <summary>
    /// Called once, in Awake. Subclasses add the component types the factor is written to.
    /// </summary>
    protected virtual void InitAffectingComponentsTypes() { }

    private void AffectInspiration(List<Transform> transforms, float value)
    {
      foreach (var compoType in affectingComponentsTypes)
        foreach (var transform in transforms)
        {
          if (transform == null)
            continue;

          var component = transform.GetComponent(compoType);

          // Each listed type is looked up separately, so a unit with both Sight and Damage has
          // both updated.
          if (component != null && component is IInspirable)
            (component as IInspirable).InspirationFactor = value;
        }
    }

    private void OnDisable()
    {
      if (_sight != null)
      {
        AffectInspiration(_sight.InSight, 1f);
        _sight.InSight.Clear();
        _sight.enabled = false;
      }
    }

    private void OnSightChanged(List<Transform> added, List<Transform> removed)
    {
      AffectInspiration(added, inspirationFactor);
      AffectInspiration(removed, 1f);
    }
  }

  public class InspirationAttack : Inspiration
  {
    protected override void InitAffectingComponentsTypes()
    {
      affectingComponentsTypes.Add(typeof(Attack));
    }
  }

  public class InspirationSightAndDamage : Inspiration
  {
    protected override void InitAffectingComponentsTypes()
    {
      affectingComponentsTypes.Add(typeof(Sight));
      affectingComponentsTypes.Add(typeof(Damage));
    }
  }
}
