/*
 * Sets a beam's length from the first target its Sight reports. Sight toggles _activated. Each
 * frame, Update sets the BeamRange length to the target's distance, or zeroes it when the target
 * is gone or lies outside minAngle of the beam's forward. The BeamRange is searched for among the
 * children a couple of frames after start and after any tower level change.
 */
using System.Collections;
using TDCore;
using UnityEngine;

public partial class Beam : MonoBehaviour
{
    //  settings
    [Header("settings")]
    public float minAngle = 15f;

    //  runtime
    [Header("runtime")]
    public Transform targeted;

    [SerializeField] [Header("private")]
    private Sight _sight;
    [SerializeField]
    private BeamRange _beamRange;
    private bool _activated;

    
    //  steps
    
    private void Reset()
    {
        if (_sight == null)
        {
            _sight = GetComponent<Sight>();
        }
    }

    private void Awake()
    {
        Reset();
    }

    private IEnumerator Start()
    {
        // awake/start order problem fix
        
        yield return null;
        yield return null;
        
        if (_beamRange == null)
        {
            OnTowerLevelChange(0);
        }
    }

    private void OnEnable()
    {
        var upgradableTower = GetComponent<UpgradableTower>();
        if (upgradableTower != null)
        {
            upgradableTower.OnLevelChanged.AddListener(OnTowerLevelChange);
        }

        if (_sight != null)
        {
            _sight.OnSee.AddListener(OnSightChanged);
        }
    }

    private void OnDisable()
    {
        var upgradableTower = GetComponent<UpgradableTower>();
        if (upgradableTower != null)
        {
            upgradableTower.OnLevelChanged.RemoveListener(OnTowerLevelChange);
        }

        if (_sight != null)
        {
            _sight.OnSee.RemoveListener(OnSightChanged);
        }
    }

    private void OnSightChanged(bool detected)
    {
        _activated = detected;
    }
    
    private void Update()
    {
        if (_beamRange == null)
        {
            return;
        }

        // While the beam is inactive or nothing is in sight, the range keeps its last value.
        if (!_activated || _sight == null || _sight.InSight.Count < 1)
        {
            return;
        }

        targeted = _sight.InSight[0];

        if (targeted == null)
        {
            _beamRange.Range = 0;
            return;
        }
        
        var t = _beamRange.transform;
        var direction = targeted.position - t.position;
        // Both vectors are scaled component-wise by minAngleAxis, so a zero component drops that
        // axis; with (1,0,1), only the horizontal angle and distance count.
        direction.x *= minAngleAxis.x;
        direction.y *= minAngleAxis.y;
        direction.z *= minAngleAxis.z;
        var forward = t.forward;
        forward.x *= minAngleAxis.x;
        forward.y *= minAngleAxis.y;
        forward.z *= minAngleAxis.z;
        float angle = Vector3.Angle(forward, direction);

        if (angle > minAngle)
        {
            _beamRange.Range = 0;
            return;
        }

        _beamRange.Range = direction.magnitude;
    }

    //  handle

    private void OnTowerLevelChange(int towerLevel)
    {
        Refresh(towerLevel);
    }

    public void Refresh(int level = 0)
    {
        // Cancels any pending search so only the latest level change completes. This also ends
        // Start if it is still waiting, and Start's fallback would only repeat the same search.
        StopAllCoroutines();
        StartCoroutine(DelayedRefresh(level));
    }

    private IEnumerator DelayedRefresh(int level = 0)
    {
        yield return null;
        yield return null;
        
        // Passing true includes inactive children, so a disabled beam is still found.
        _beamRange = GetComponentInChildren<BeamRange>(true);
    }
}
