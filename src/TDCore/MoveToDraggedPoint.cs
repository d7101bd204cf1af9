/*
 * Moves the unit when a drag ends rather than on a tap. A touch or drag that starts on this unit
 * marks it as navigating and claims the pointer event. Releasing the drag on it passes the event
 * to OnTap, which sends the unit to the ground point under the pointer.
 */
namespace TDCore
{
  public class MoveToDraggedPoint : MoveToPoint
  {
    private bool isNavigating = false;

    /// <summary>
    /// Replaces the base handler without calling it, so plain taps no longer move this unit.
    /// </summary>
    protected override void OnEnable()
    {
      if (PointerSelector.Instance)
      {
        PointerSelector.Instance.OnTouchBegan.AddListener(CheckForNavigationg);
        PointerSelector.Instance.OnDragStart.AddListener(CheckForNavigationg);
        PointerSelector.Instance.OnDragEnd.AddListener(OnDragEnd);
      }

      if (ui)
        ui.SetActive(true);
    }

    protected override void OnDisable()
    {
      if (PointerSelector.Instance)
      {
        PointerSelector.Instance.OnTouchBegan.RemoveListener(CheckForNavigationg);
        PointerSelector.Instance.OnDragStart.RemoveListener(CheckForNavigationg);
        PointerSelector.Instance.OnDragEnd.RemoveListener(OnDragEnd);
      }

      if (ui)
        ui.SetActive(false);
    }

    void CheckForNavigationg(PointerSelector.Event e)
    {
      if (e.startHitObject.transform)
      {
        isNavigating = e.startHitObject.transform.root == transform;
        
        if (isNavigating)
          e.handler = this;
      }
    }

    void OnDragEnd(PointerSelector.Event e)
    {
      isNavigating = false;

      if (e.startHitObject.transform)
        if (e.startHitObject.transform.root == transform)
          OnTap(e);
    }
  }
}
