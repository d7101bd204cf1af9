using UnityEngine;namespace TDCore{/// <summary>
/// The unit gradually recovers health
/// </summary>
 [AddComponentMenu("TDCore/Unit/HealthRegeneration")] [RequireComponent(typeof(Health))]public class HealthRegeneration:MonoBehaviour{protected Health health;[Range(0,10)]public float rate=1;protected virtual void Awake(){health=GetComponent<Health>();}private void FixedUpdate(){if(health.IsAlive&&!health.IsFull){health.Change(rate*Time.deltaTime,Health.ChangeCause.Regeneration);}}}}
