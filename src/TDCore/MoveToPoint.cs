/*
 * Lets the local player move a unit of their own team by tapping it. The component stays enabled
 * only when the local player's team name equals the unit's tag. It then sends a HeroMove toward
 * the tapped ground point. That point is snapped to the nav mesh and cut off at the last path
 * corner still inside the camera view.
 */
using System;
using TDCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.AI;
using UnityEngine.Networking;

namespace TDCore
{
  [AddComponentMenu("TDCore/Unit/Logic/MoveToPointer")]
  [RequireComponent(typeof(Move))]
  public partial class MoveToPoint : MonoBehaviour
  {
    private Health health;
    private Move move;

    private void Awake()
    {
      health = GetComponent<Health>();
      if (health)
        health.onHealthChange.AddListener(OnHealthChanged);
      move = GetComponent<Move>();
    }

    private void OnHealthChanged(float delta, Health health, Health.ChangeCause cause)
    {
      // A dead unit is stopped at once, and OnTap ignores it afterwards.
      if (!health.IsAlive)
        move.CurrentMode = Move.Mode.Stop;
    }

    private void Start()
    {
      UseLocalPlayer(PlayerController.LocalInstance);
    }

    private void UseLocalPlayer(PlayerController player)
    {
      // With no local player yet, this waits for one and runs again; the listener is removed once
      // a player is found.
      if (player)
        PlayerController.OnLocalInstanceChanged.RemoveListener(UseLocalPlayer);
      else
        PlayerController.OnLocalInstanceChanged.AddListener(UseLocalPlayer);

      UseTag(tag);
    }

    private void UseTag(string tag)
    {
      var tagSync = GetComponent<TagNetworkSync>();
      if (tagSync)
      {
        // An untagged unit keeps listening for its synced tag and re-checks when the tag arrives.
        if(tag == "Untagged")
          tagSync.OnTagChanged.AddListener(UseTag);
        else
          tagSync.OnTagChanged.RemoveListener(UseTag);
      }
      enabled = PlayerController.LocalInstance && PlayerController.LocalInstance.Team.Name == tag;
    }

    protected virtual void OnEnable()
    {
      if (PointerSelector.Instance)
        PointerSelector.Instance.OnTap.AddListener(OnTap);

      if (ui)
        ui.SetActive(true);
    }

    protected virtual void OnDisable()
    {
      if (PointerSelector.Instance)
        PointerSelector.Instance.OnTap.RemoveListener(OnTap);

      if (ui)
        ui.SetActive(false);
    }

    protected virtual void OnTap(PointerSelector.Event e)
    {
      if (health && !health.IsAlive)
        return;

      if (e.startHitObject.transform && e.startHitObject.transform.root == transform)
        if (PlayerController.LocalInstance)
          MoveTo(e.hitGround.point);
    }

    private void MoveTo(Vector3 target)
    {
      var camera = Camera.main;
      var path = new NavMeshPath();

      NavMeshHit onNavMesh;
      if (NavMesh.SamplePosition(target, out onNavMesh, float.MaxValue, NavMesh.AllAreas))
        target = onNavMesh.position;

      // Clipping applies only when the unit itself is on screen and a path exists. Otherwise the
      // snapped target is sent as it is.
      if (camera.rect.Contains(camera.WorldToViewportPoint(transform.position)) && NavMesh.CalculatePath(transform.position, target, NavMesh.AllAreas, path))
      {
        target = transform.position;

        foreach (var point in path.corners)
        {
          var isVisible = camera.rect.Contains(camera.WorldToViewportPoint(point));
          Debug.DrawLine(target, point, isVisible ? Color.green : Color.red, 1f);

          // Walks the corners outward from the unit and stops at the first off-screen one. With
          // corners A and B visible and C off-screen, the target is B.
          if (isVisible)
            target = point;
          else
            break;
        }
      }
      else
        Debug.DrawLine(transform.position, target, Color.magenta, 1f);

      PlayerController.LocalInstance.HeroMove(gameObject, target);
    }
  }
}
