/*
 * Shared gameplay components and helpers. A camera rig pans, pinch-zooms and coasts over the
 * ground using pointer-selector drag events, and is clamped inside frustum-derived bounds. A
 * spinning camera, rating and online-path helpers, debug tools, and layer, RectTransform and
 * Transform extensions follow.
 */
using System.Collections.Generic;
using UnityEngine;
using TDCore;
using UnityEngine.Events;
using UnityEngine.Advertisements;
using System.Text.RegularExpressions;
using Firebase;

#region COMMON GAME
public partial class CameraPan : MonoBehaviour
{
    /// <summary>
    /// When left unassigned, this falls back to the main camera in Awake.
    /// </summary>
    public Camera camera;
    [Range(1f, 25f)]
    public float stoppingSpeed = 10f;
    /// <summary>
    /// The max is replaced in Awake by the starting height, so the rig can never rise above where
    /// it begins.
    /// </summary>
    public RangeFloat yRange = new RangeFloat(5f, 20f);

    /// <summary>
    /// Holds the active drags keyed by pointer id. A drag is added only if it started on ground and
    /// is removed when it ends.
    /// </summary>
    Dictionary<int, TDCore.PointerSelector.Event> touchEvents = new Dictionary<int, TDCore.PointerSelector.Event>();

    [Range(0.5f, 5f)]
    public float lookTargetSpeed = 2;
    public Transform lookTarget;
    private void Awake()
    {
        if (!camera)
        {
            camera = Camera.main;
        }
        // This must run before UpdateBounds in Start, which builds the height planes from this
        // value.
        yRange.max = transform.position.y;
    }

    private void Start()
    {
        if (PointerSelector.Instance)
        {
            PointerSelector.Instance.OnDragStart.AddListener(OnPointerSelectorDragStart);
            PointerSelector.Instance.OnDragEnd.AddListener(OnPointerSelectorDragEnd);
        }

        UpdateBounds();
    }

    void OnDestroy()
    {
        if (PointerSelector.Instance)
        {
            PointerSelector.Instance.OnDragStart.RemoveListener(OnPointerSelectorDragStart);
            PointerSelector.Instance.OnDragEnd.RemoveListener(OnPointerSelectorDragEnd);
        }    
    }

    void OnPointerSelectorDragStart(TDCore.PointerSelector.Event e)
    {
        if (e.startHitGround.transform)
        {
            touchEvents[e.id] = e;
        }
    }

    void OnPointerSelectorDragEnd(TDCore.PointerSelector.Event e)
    {
        touchEvents.Remove(e.id);
    }
    
    /// <summary>
    /// One drag is processed only if it is unclaimed or already claimed by this rig, and the rig
    /// then claims it. Two or more drags are always processed as a pan or pinch.
    /// </summary>
    private void LateUpdate()
    {
        bool proccessAnyTouch = touchEvents.Count >= 2;

        if (!proccessAnyTouch)
        {
            foreach (var e in touchEvents)
            {
                if (e.Value.handler == null || e.Value.handler as CameraPan == this)
                {
                    proccessAnyTouch = true;
                    e.Value.handler = this;
                    break;
                }
            }
        }

        if (proccessAnyTouch)
        {
            // Touch input cancels any look target.
            lookTarget = null;
            Vector3 startAverage = Vector3.zero;
            Vector3 currentAverage = Vector3.zero;

            var pointPairs = new List<KeyValuePair<Vector3, Vector3>>(touchEvents.Count);
            foreach (var e in touchEvents)
            {
                // If a point missed ground, the screen ray is intersected with the y=0 plane
                // instead, so every touch gets a world point.
                var startPoint = e.Value.startHitGround.transform ? e.Value.startHitGround.point : Geometry.IntersectRayWithPlane(camera.ScreenPointToRay(e.Value.startTouch.position), Vector3.zero, Vector3.up);
                startAverage += startPoint;
                var currentPoint = e.Value.hitGround.transform ? e.Value.hitGround.point : Geometry.IntersectRayWithPlane(camera.ScreenPointToRay(e.Value.touch.position), Vector3.zero, Vector3.up);
                currentAverage += currentPoint;
                pointPairs.Add(new KeyValuePair<Vector3, Vector3>(startPoint, currentPoint));
            }
            startAverage /= touchEvents.Count;
            currentAverage /= touchEvents.Count;

            float startDistance = 0;
            float currentDistance = 0;
            foreach (var pair in pointPairs)
            {
                startDistance += Vector3.Distance(startAverage, pair.Key);
                currentDistance += Vector3.Distance(currentAverage, pair.Value);
            }

            // Moving by start minus current average keeps the grabbed ground under the fingers.
            // Growth in finger spread moves along forward. For example, two fingers whose distance
            // from their centre grows from 2+2 to 3+3 move the rig 2 units forward.
            Vector3 delta = startAverage - currentAverage + transform.forward * (currentDistance - startDistance);
            transform.position += delta;
            // The last drag velocity is kept so the rig coasts after the fingers lift.
            moveVelocity = delta / Time.deltaTime;
        }
        else
        {
            if (lookTarget)
            {
                // Velocity is proportional to the ground offset between the screen centre and the
                // target, so it slows as it arrives. Its y is zeroed to keep height.
                Ray ray = camera.ViewportPointToRay(Vector3.one * 0.5f);
                var hitPoint = Geometry.IntersectRayWithPlane(ray, lookTarget.position, Vector3.up);
                moveVelocity = (lookTarget.position - hitPoint) * lookTargetSpeed;
                moveVelocity.y = 0;
            }
            else
            {
                // The decay factor per frame is (1-dt)^stoppingSpeed. At dt 0.02 and speed 10 it
                // is about 0.817.
                moveVelocity *= Mathf.Pow(1f - Time.deltaTime, stoppingSpeed);
            }

            // If any component is infinite, the move is skipped for this frame.
            if (!float.IsInfinity(moveVelocity.x) && !float.IsInfinity(moveVelocity.y) && !float.IsInfinity(moveVelocity.z))
            {
                transform.position += moveVelocity * Time.deltaTime;
            }
        }

        // update
        transform.position = FitBounds(transform.position);
    }

    #region world-bounds
    private const int boundIndexLeft = 0;
    private const int boundIndexRight = 1;
    private const int boundIndexDown = 2;
    private const int boundIndexUp = 3;
    private const int boundIndexNear = 4;
    private const int boundIndexFar = 5;
    /// <summary>
    /// Frustum planes of the camera at startup. The near and far slots are reused as height limits
    /// and the side planes as horizontal limits.
    /// </summary>
    Plane[] bounds;
    [ContextMenu("UpdateBounds")]
    void UpdateBounds()
    {
        bounds = GeometryUtility.CalculateFrustumPlanes(camera);
        // A downward normal at yRange.max gives negative distance above max. An upward normal at
        // yRange.min gives negative distance below min.
        bounds[boundIndexNear].SetNormalAndPosition(Vector3.down, new Vector3(0, yRange.max, 0));
        bounds[boundIndexFar].SetNormalAndPosition(Vector3.up, new Vector3(0, yRange.min, 0));

        // Sums of opposite plane distances give a width and a height. When width/height is below
        // the golden ratio, each side distance becomes height times 0.809. For example, a height
        // sum of 10 sets each side to 8.09, for a total width of 16.18.
        Vector2 Hsize = new Vector2(bounds[boundIndexLeft].distance + bounds[boundIndexRight].distance, bounds[boundIndexDown].distance + bounds[boundIndexUp].distance);
        const float minAspect = 1.618034f; // gold
        float aspectH = Hsize.x / Hsize.y;
        if (aspectH < minAspect)
        {
            Hsize.x = Hsize.y * minAspect * 0.5f;
            bounds[boundIndexRight].distance = bounds[boundIndexLeft].distance = Hsize.x;
            Debug.LogFormat("Bounds aspect {0} is too low, enlarged to {1}", aspectH, minAspect);
        }
    }

    /// <summary>
    /// Up to three passes push the position back inside each violated plane. The passes stop early
    /// once no plane is violated, because one correction can push the point through another plane.
    /// </summary>
    Vector3 FitBounds(Vector3 position)
    {
        int iter = 3;
        int violationsCount;
        do
        {
            violationsCount = 0;
            for (int i = 0; i < bounds.Length; i++)
            {
                float penetrationDistance = bounds[i].GetDistanceToPoint(position);
                if (penetrationDistance < 0f)
                {
                    violationsCount++;
                    // Side planes tilt with the camera, so the push is flattened to horizontal.
                    // Dividing by the cosine of the tilt restores a full normal-wise correction.
                    // For example, a normal 60° from horizontal and a penetration of 1 give a
                    // horizontal move of 2.
                    Vector3 reculMovementdDirection = bounds[i].normal;
                    if (i != boundIndexNear && i != boundIndexFar)
                    {
                        reculMovementdDirection.y = 0;
                        reculMovementdDirection.Normalize();
                        reculMovementdDirection /= Mathf.Cos(Vector3.Angle(reculMovementdDirection, bounds[i].normal) * Mathf.Deg2Rad);
                    }
                    // The penetration is negative, so subtracting it moves the point along the
                    // normal back onto the plane.
                    position -= penetrationDistance * reculMovementdDirection;
                }
            }

            if (violationsCount <= 0)
                break;
        } while (--iter > 0);

        return position;
    }
    #endregion
}

public class CameraSpin : MonoBehaviour
{
    public RangeFloat rotateRangeY;
    [Range(0.1f, 10)]
    public float timePeriod = 1;
    private void Update()
    {
        // PingPong sweeps 0→1→0 once every 2×timePeriod seconds, and SmoothStep eases the ends.
        // Unscaled time keeps the motion running when timeScale is 0.
        float value = Mathf.SmoothStep(0, 1, Mathf.PingPong(Time.unscaledTime / timePeriod, 1));
        transform.rotation = Quaternion.Euler(0, Mathf.Lerp(rotateRangeY.min, rotateRangeY.max, value), 0);
    }
}
#endregion

#region ONLINE
static public class Formulas
{
    /// <summary>
    /// Wins are worth 10, draws 5 and defeats −5, with a floor of 0. For example, 3 wins, 10
    /// defeats and 1 draw give 30−50+5 = −15, which becomes 0.
    /// </summary>
    public static int UserRating(int wins, int defeats, int draws)
    {
        return Mathf.Max(0, wins * 10 + defeats * -5 + draws * 5);
    }
}

static public class FirebaseConstants
{
    public const string DB_URL = "https://game-database.example/";
    public const string USERS_ROUTE = "users";
    public const string LEADERBOARD_ROUTE = "leaderboard";
    public const string LEADERBOARD_MAX_RANK_ROUTE = "leaderboardMaxRank";

    /// <summary>
    /// The result is the users route path with the uid appended as the final segment.
    /// </summary>
    public static string GetUserReferenceURL(string uid)
    {
        return string.Format("{0}/{1}", GetUsersReferenceURL(), uid);
    }

    public static string GetUsersReferenceURL()
    {
        return string.Format("{0}/{1}", DB_URL, USERS_ROUTE);
    }

    public static string GetLeaderboardItemReferenceURL(string uid)
    {
        return string.Format("{0}/{1}", GetLeaderboardReferenceURL(), uid);
    }

    public static string GetLeaderboardReferenceURL()
    {
        return string.Format("{0}/{1}", DB_URL, LEADERBOARD_ROUTE);
    }

    /// <summary>
    /// Removes every non-alphanumeric character and uses the application identifier as the domain.
    /// For example, "ab-12_C" becomes "ab12C@" plus the identifier.
    /// </summary>
    public static string EmailFromID(string id)
    {
        const string regexPattern = "[^a-zA-Z0-9]";
        string normalized = (new Regex(regexPattern)).Replace(id, string.Empty);
        return normalized + "@" + Application.identifier;
    }
    /// <summary>
    /// The same id always yields the same password, so it can be rebuilt on each sign-in.
    /// </summary>
    public static string PasswordFromID(string id)
    {
        return id.GetStableHashCode().ToString();
    }
}
#endregion

#region DEBUG

public class DebugAllTowers : MonoBehaviour
{
    /// <summary>
    /// These are captured once in Start, so towers created later are not affected. Destroyed
    /// entries are skipped by the null check.
    /// </summary>
    TowerAnimator[] _animators;

    void Start()
    {
        _animators = FindObjectsOfType<TowerAnimator>();
    }

    public void ToggleFire(bool isFire)
    {
        Debug.Log("toggle of tower fire=" + isFire);
        foreach (var t in _animators)
        {
            if (t != null)
            {
                t.Attack = isFire;
            }
        }
    }
}

public partial class DebugBattleInitEditor : MonoBehaviour
{
    [Range(0.1f, 10)]
    public float timeScale = 1f;
    [Header("Test Level:")]
    public bool testLevelEnabled = false;
    [Range(1, 30)]
    public int level = 1;
    [Range(0,1)]
    public int difficulty = 0;

    void Start()
    {
        // The listener logs each lifecycle event of every BattleManager that becomes the current
        // instance.
        BattleManager.OnInstanceChanged.AddListener((BattleManager battle) =>
        {
            if (battle == null)
            {
                Debug.Log("There is no Battle Manager instances");
                return;
            }

            Debug.Log("New Battle Manager Instanced");
            battle.OnStart.AddListener(() => { Debug.Log("Battle Manager Start"); });
            battle.OnFinish.AddListener(() => { Debug.Log("Battle Manager Finish"); });
            battle.OnPause.AddListener((bool p) => { Debug.Log("Battle Manager " + (p ? "Paused" : "Unpaused")); });
            battle.OnWin.AddListener(() => { Debug.Log("Battle Manager Win"); });
            battle.OnLose.AddListener(() => { Debug.Log("Battle Manager Lose"); });
            battle.OnQuit.AddListener(() => { Debug.Log("Battle Manager Quit"); });
        });

        TestLevel();
    }

    void TestLevel()
    {
        if (!testLevelEnabled)
        {
            return;
        }

        // This aborts and disables the component when a NetworkManager already exists, so a real
        // networked session is not duplicated.
        var networkManager = FindObjectOfType<UnityEngine.Networking.NetworkManager>();
        if (networkManager != null)
        {
            Debug.Log("DEBUG: BATTLE INIT ABORT. Another NetworkManager exist");
            enabled = false;
            return;
        }

        // The level is set before the init prefabs are instantiated, so they can read it.
        BattleManager.currentLevel = new LevelDescriptor(level, "Level", difficulty, 1);
        Debug.Log("DEBUG: BATTLE LEVEL: " + BattleManager.currentLevel);

        foreach (var prefab in initPrefabs)
        {
            if (prefab == null)
                continue;

            var go = GameObject.Instantiate(prefab);
            Debug.Log("DEBUG: BATTLE INSTANTIATED " + go);
        }
    }

    /// <summary>
    /// Inspector edits during play apply the time scale immediately.
    /// </summary>
    void OnValidate()
    {
        if (Application.isPlaying)
            Time.timeScale = timeScale;
    }
}

public class DebugForward : MonoBehaviour
{
    public float distance = 30;
    public Color color = Color.red;

    private void OnDrawGizmos()
    {
        Gizmos.color = color;
        Gizmos.DrawRay(transform.position, transform.forward * distance);
    }
}

public class DebugFrustumPlanes : MonoBehaviour
{
    void Start()
    {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(Camera.main);

        for (int i = 0; i < 6; i++)
        {
            GameObject plane = GameObject.CreatePrimitive(PrimitiveType.Plane);
            plane.name = "Plane " + i;

            // A plane satisfies dot(n,x)+d=0, so −n·d is its point nearest the origin. The
            // primitive is rotated so its up axis matches the normal.
            plane.transform.position = -planes[i].normal * planes[i].distance;
            plane.transform.rotation = Quaternion.FromToRotation(Vector3.up, planes[i].normal);
        }
    }
}

public class DebugResourcesManager : MonoBehaviour
{
    [System.Serializable]
    public class AddResource
    {
        public string id;
        public int amount;
        public GameResource.Id resource = GameResource.Id.Build;
    }
    [System.Serializable]
    public class AddBoost
    {
        public string id;
        public int amount;
        public GameBoosts boost = GameBoosts.Turret;
    }

    public List<AddResource> resourcesAtStart = new List<AddResource>();
    public List<AddBoost> boostsAtStart = new List<AddBoost>();

    [ContextMenu("Add 5000 each resource")]
    public void AddAllResources5k()
    {
        AddAllResources(5000);
    }

    /// <summary>
    /// Adds the amount to every id the manager reports. Nothing happens if no manager exists.
    /// </summary>
    public void AddAllResources(int amount)
    {
        var resourcesManager = Singleton<ResourcesManager>.Instance;
        if(resourcesManager == null)
            return;

        List<string> resourcesIDs = resourcesManager.GetResourcesIDs();
        foreach (var resource in resourcesIDs)
        {
            resourcesManager.AddResource(resource, amount);
        }
    }
}

public class GameObjectReplacer : MonoBehaviour 
{
    [Tooltip("leave empty to strict replace by prefabs names")]
    public string searchInName = string.Empty;
}

public class BestiaryPreviewInfo : MonoBehaviour
{
    public bool enableEffects = true;
}
#endregion

#region EXTENSIONS
// ExtensionLayers
public static class ExtensionLayers
{
    public static bool IsEmpty(this LayerMask mask)
    {
        return mask.value < 1;
    }

    public static bool In(this LayerMask mask, GameObject gameObject)
    {
        return Has(mask, gameObject.layer);
    }

    public static bool In(this LayerMask mask, int layer)
    {
        return Has(mask, layer);
    }

    /// <summary>
    /// Tests bit number layer. For example, a mask of 0b1000 has layer 3 and lacks layer 2.
    /// </summary>
    public static bool Has(this LayerMask mask, int layer)
    {
        int v = mask.value;
        return (v == (v | (1 << layer)));
    }

    /// <summary>
    /// One entry per bit of the 32-bit mask value. Entry i is true when bit i is set.
    /// </summary>
    public static bool[] ToBoolArray(this LayerMask mask)
    {
        const int size = 8 * 4;
        var res = new bool[size];

        for (int i = 0; i < size; i++)
        {
            if ((int)mask == ((int)mask | (1 << i)))
            {
                res[i] = true;
            }
        }

        return res;
    }
}

// ExtensionRectTransform
public static class ExtensionRectTransform
{
    /// <summary>
    /// Anchors are normalized viewport coordinates, so both anchors go to the projected point.
    /// Zeroing anchoredPosition puts the pivot exactly there.
    /// </summary>
    public static void AnchorWorld(this RectTransform rect, Vector3 pos, Camera camera = null)
    {
        if (camera == null)
        {
            camera = Camera.main;
            if (camera == null)
                return;
        }
        var vp = camera.WorldToViewportPoint(pos);

        rect.anchoredPosition = Vector2.zero;
        rect.anchorMin = vp;
        rect.anchorMax = vp;
    }

    /// <summary>
    /// Nothing changes when there is no camera or no parent Canvas. Otherwise the anchors are set
    /// to the viewport point.
    /// </summary>
    public static void AlignWorldToCanvas(this RectTransform rect, Vector3 pos, RectTransform canvasRect = null, Camera camera = null)
    {
        if (camera == null)
        {
            camera = Camera.main;
            if (camera == null)
                return;
        }

        if (canvasRect == null)
        {
            Canvas canvas = rect.GetComponentInParent<Canvas>();
            if (canvas == null)
                return;

            canvasRect = canvas.GetComponent<RectTransform>();
        }

        var temp = camera.WorldToViewportPoint(pos);

        rect.anchorMin = temp;
        rect.anchorMax = temp;
    }

    public static void AlignWorld(this RectTransform rect, Vector3 pos, Camera camera = null)
    {
        if (camera == null)
        {
            camera = Camera.main;
            if (camera == null)
                return;
        }
        // The screen position is in pixels, and z holds depth from the camera, so z is cleared
        // before assigning.
        Vector3 temp = camera.WorldToScreenPoint(pos);
        temp.z = 0;
        rect.position = temp;
    }

    public static void AlignWorldAnchored(this RectTransform rect, Vector3 pos, Camera camera = null)
    {
        if (camera == null)
        {
            camera = Camera.main;
            if (camera == null)
                return;
        }

        Vector3 temp = camera.WorldToScreenPoint(pos);
        temp.z = 0;
        rect.anchoredPosition = temp;
    }

    /// <summary>
    /// The anchors span the viewport projections of the bounds' min and max corners.
    /// </summary>
    public static void FitBounds(this RectTransform rect, Bounds bounds, Camera camera = null)
    {
        if (camera == null)
        {
            camera = Camera.main;
            if (camera == null)
                return;
        }

        var min = camera.WorldToViewportPoint(bounds.min);
        var max = camera.WorldToViewportPoint(bounds.max);

        rect.anchorMin = min;
        rect.anchorMax = max;
    }

    public static void AdjustCameraToCanvas(this RectTransform rect, Vector3 point)
    {
    }

}

// ExtensionTransform
public static class ExtensionTransform
{
    public static void ResetLocal(this Transform trans)
    {
        trans.localPosition = Vector3.zero;
        trans.localRotation = Quaternion.identity;
        trans.localScale = Vector3.one;
    }

    /// <summary>
    /// GetComponentsInChildren includes this transform itself and inactive-free descendants in
    /// hierarchy order. The first exact, case-sensitive name match is returned, or null if none
    /// matches.
    /// </summary>
    public static Transform FindInChildrens(this Transform trans, string name)
    {
        var allChildren = trans.GetComponentsInChildren<Transform>();

        foreach (var child in allChildren)
        {
            if (child == null)
                continue;

            if (string.Equals(child.name, name))
                return child;
        }

        return null;
    }

    public static void RemoveAllChilds(this Transform trans)
    {
        // Destroy takes effect at the end of the frame, so children keep their indices while this
        // loop runs.
        int childCount = trans.childCount;
        for (int i = 0; i < childCount; i++)
        {
            var child = trans.GetChild(i);
            if (child == null)
                continue;

            Object.Destroy(child.gameObject);
        }
    }

    public static Quaternion ToLocalRotation(this Transform trans, Quaternion globalRotation)
    {
        if (trans.parent == null)
            return globalRotation;

        // Removing the parent's world rotation leaves the rotation relative to the parent. With no
        // parent, world and local are the same.
        return Quaternion.Inverse(trans.parent.rotation) * globalRotation;
    }

    [ContextMenu("CONTEXT/Transform/Random Rotation")]
    public static void RandomRotation(this Transform trans)
    {
        trans.rotation = Random.rotation;
    }
}
#endregion
