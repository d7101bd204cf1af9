/*
 * Periodically highlights the local team's tower places with animated focus markers, and destroys
 * its own object once places were found and the list has become empty. Update waits for
 * _timeToActivate. It then lets FindTowerPlaces collect places, and SpawnFocuses clears old
 * markers and starts CreateFocusTowers, which adds markers one at a time. A tap on a TowerPlace
 * through PointerSelector delays the next pass by waitTime, can drop that place from the list, and
 * clears the markers. _towerFocuses holds the live marker animators, and ChangeFocus keeps it in
 * step as markers are shown or hidden.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TDCore;
using UnityEngine;

public partial class UIItemsFocus : MonoBehaviour
{
    [Header("editor")]
    
    public float firstWait = 1f;
    public float waitTime = 10f;
    public float activateTime = 1f;
    public float focusTime = 10f;
    public bool focusOnlyEmpty = true;

    [Header("runtime")]
    [SerializeField]
    private List<TowerPlace> _towerPlaces;
    
    [SerializeField]
    private List<Animator> _towerFocuses;

    public bool removeTouchedOnce;
    
    public static UIItemsFocus Instance;
    /// <summary>
    /// Time.time at which Update next acts; pushed forward by Start, taps, FindTowerPlaces and
    /// CreateFocusTowers.
    /// </summary>
    private float _timeToActivate;
    private static int _activateHash = Animator.StringToHash("activate");
    /// <summary>
    /// Set once a scene search returns at least one place; it stops further searches and allows
    /// Done to destroy the object.
    /// </summary>
    private bool _foundTowerPlaces;

    void Awake()
    {
        Instance = this;
    }
    
    void Start()
    {
        // The first pass runs firstWait seconds after Start.
        _timeToActivate = Time.time + firstWait;
        // OnEnable runs before Start and may already have subscribed, so removing first keeps
        // OnSelection from being registered twice.
        UnsubscribeEvents();
        SubscribeEvents();
    }

    void OnEnable()
    {
        SubscribeEvents();
    }

    void OnDisable()
    {
        UnsubscribeEvents();
    }

    private void SubscribeEvents()
    {
        if (PointerSelector.Instance != null)
        {
            PointerSelector.Instance.OnTap.AddListener(OnSelection);
        }
    }

    private void UnsubscribeEvents()
    {
        if (PointerSelector.Instance != null)
        {
            PointerSelector.Instance.OnTap.RemoveListener(OnSelection);
        }
    }
    
    public void FocusOnObject(GameObject target, Vector3 offset)
    {
        if (PlayerController.LocalInstance == null)
        {
            return;
        }
        if (target != null)
        {
            CreateFocus(target.transform, offset);
        }
    }

    private void OnSelection(PointerSelector.Event e)
    {
        if (e.startHitObject.transform == null)
        {
            return;
        }

        var towerPlace = e.startHitObject.transform.GetComponent<TowerPlace>();
        if (towerPlace == null)
        {
            return;
        }

        // Any tap on a tower place postpones the next highlight pass by waitTime seconds.
        _timeToActivate = Time.time + waitTime;
        if (removeTouchedOnce)
        {
            _towerPlaces.Remove(towerPlace);
        }
        DespawnFocuses();
    }

    void Update()
    {
        if (Time.time < _timeToActivate)
        {
            return;
        }

        FindTowerPlaces();
        SpawnFocuses();

        Done();
    }

    private void FindTowerPlaces()
    {
        if (_foundTowerPlaces || PlayerController.LocalInstance == null)
        {
            return;
        }
        // A serialized list with two or more entries is kept as set; with zero or one entry it is
        // replaced by a scene search.
        if (_towerPlaces != null && _towerPlaces.Count > 1)
        {
            return;
        }

        // Keeps only places whose GameObject tag, cast to TeamId, equals the local player's team.
        _towerPlaces = FindObjectsOfType<TowerPlace>().Where(t => (BattleManager.TeamId) t.gameObject.tag == PlayerController.LocalInstance.Team).ToList();
        // If places were found, the coroutine started by SpawnFocuses in this same Update
        // overwrites this; if none were found, the search retries 0.5 seconds later.
        _timeToActivate = Time.time + .5f;
        _foundTowerPlaces = _towerPlaces.Count > 0;
        
        Debug.Log("found tower places="+_towerPlaces.Count);
    }

    void Done()
    {
        if (!_foundTowerPlaces)
            return;
        // Destroys the object only when the list is non-null and empty, for example after
        // removeTouchedOnce removed every tapped place.
        if (_towerPlaces == null || _towerPlaces.Count > 0)
        {
            return;
        }
        Destroy(gameObject);
    }

    private void DespawnFocuses()
    {
        // Also cancels pending DelayedChangeFocus calls; the markers they would have hidden are
        // still in _towerFocuses and are hidden by the loop below.
        StopAllCoroutines();
        // Iterates over a copy because ChangeFocus removes entries from _towerFocuses.
        var towerFocuses = new List<Animator>(_towerFocuses);
        foreach (var focus in towerFocuses)
        {
            ChangeFocus(focus, false);
        }
    }

    private void SpawnFocuses()
    {
        if (_towerPlaces == null || _towerPlaces.Count < 1)
        {
            return;
        }
        DespawnFocuses();
        StartCoroutine(CreateFocusTowers());
    }

    private bool CanBuildSmth()
    {
        var towersProgressManager = Singleton<TowersProgressManager>.Instance;
        if (BattleResourcesManager.Instance == null || towersProgressManager == null)
        {
            return false;
        }
        return towersProgressManager.GetAvailableTowersInfo().Any(t => t.upgrades.Length > 0 && BattleResourcesManager.Instance.CanPay(t.upgrades[0].buildingCost));
    }

    private void CreateFocus(Transform target, Vector3 offset)
    {
        if (PlayerController.LocalInstance == null)
        {
            return;
        }
        GameObject go = Instantiate(_prefabTowerFocus, transform);
        var rt = go.GetComponent<RectTransform>();
        var followTransform = go.GetComponent<RectTransformFollowTransform>();
        // Gives each marker a random spin between -180 and 179 degrees.
        rt.Rotate(0, 0, Random.Range(-180, 180), Space.World);
        followTransform.target = target;
        followTransform.targetOffset = offset;
        var towerFocus = go.GetComponent<Animator>();
        ChangeFocus(towerFocus, true);
        // Hides the marker after focusTime - 1 seconds; with ChangeFocus's 1 second destroy delay
        // the object lasts about focusTime, e.g. hidden at 9 s, destroyed at 10 s.
        StartCoroutine(DelayedChangeFocus(towerFocus, false, focusTime - 1));
    }

    IEnumerator CreateFocusTowers()
    {
        // Set before the affordability check, so a pass that spawns nothing also waits, e.g. 1 +
        // 10 + 10 = 21 seconds.
        _timeToActivate = Time.time + activateTime + focusTime + waitTime;
        if (CanBuildSmth())
        {
            // Spreads spawning over activateTime, e.g. 1 s over 4 places is 0.25 s each; the count
            // is taken before nulls are removed, and skipped places add no wait.
            var waitSpawn = new WaitForSeconds(activateTime / _towerPlaces.Count);
            _towerFocuses = new List<Animator>();

            _towerPlaces.RemoveAll(t => t == null);
            foreach (var towerPlace in _towerPlaces)
            {
                if (focusOnlyEmpty && !towerPlace.IsEmpty)
                {
                    continue;
                }
                CreateFocus(towerPlace.transform, towerPlace.CenterOffset);
                yield return waitSpawn;
            }
        }
        yield return null;
    }

    void ChangeFocus(Animator focusAnimator, bool active)
    {
        if (focusAnimator == null)
        {
            return;
        }
        focusAnimator.SetBool(_activateHash, active);
        if (!active)
        {
            _towerFocuses.Remove(focusAnimator);
            // The 1 second delay leaves time for the deactivate animation before the marker is
            // removed.
            Destroy(focusAnimator.gameObject, 1);
        }
        else
        {
            _towerFocuses.Add(focusAnimator);
        }
    }

    IEnumerator DelayedChangeFocus(Animator focusAnimator, bool active, float time)
    {
        yield return new WaitForSeconds(time);
        ChangeFocus(focusAnimator, active);
    }
}
