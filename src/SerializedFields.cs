// The serialized fields (and runtime state) of the global partial classes, kept apart from their logic.
using System.Collections.Generic;
using UnityEngine;

public partial class CameraPan : MonoBehaviour
{
    /// <summary>
    /// This field is private and has no SerializeField, so Unity does not save it and it is runtime
    /// state only. The same holds for selectedGameObject, _currentViewPrefab, _currentHitPrefab and
    /// _initialPosition below.
    /// </summary>
    private Vector3 moveVelocity;
}

public partial class DebugBattleInitEditor : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty list, so a component added in code has a list to read before anything
    /// fills it.
    /// </summary>
    public List<GameObject> initPrefabs = new List<GameObject>();
}

public partial class BoostBase : MonoBehaviour
{
    /// <summary>
    /// SerializeField makes Unity save this protected field and show it in the Inspector.
    /// </summary>
    [SerializeField] protected GameObject _boostSpawnPrefab;
    protected GameObject selectedGameObject;
}

public partial class BoostEffectAirStrikeFX : MonoBehaviour
{
    public GameObject hitPrefab;
}

public partial class Beam : MonoBehaviour
{
    /// <summary>
    /// The default (1, 0, 1) leaves y out, so only x and z are compared.
    /// </summary>
    [Tooltip("axes compared by minAngle (1 = used, 0 = ignored)")]
    [SerializeField] private Vector3 minAngleAxis = new Vector3(1f, 0f, 1f);
}

public partial class BeamRangeScale : BeamRange
{
    /// <summary>
    /// Defaults to Vector3.one, so by the tooltip's rule no axis is multiplied by the range.
    /// </summary>
    [Tooltip("axes other than 1 are multiplied by the range")]
    [SerializeField] private Vector3 scaleFactor = Vector3.one;
}

public partial class TowerView : MonoBehaviour
{
    /// <summary>
    /// Starts as an empty array rather than null, so Length reads 0 until the Inspector fills it.
    /// TowerAttackView, TowerHitView and TowerShotView follow the same pattern.
    /// </summary>
    [SerializeField] private GameObject[] _levelPrefabs = new GameObject[0];
}

public partial class TowerAttackView : MonoBehaviour
{
    [SerializeField] private GameObject[] _levelPrefabs = new GameObject[0];
    private GameObject _currentViewPrefab;
}

public partial class TowerHitView : MonoBehaviour
{
    [SerializeField] private GameObject[] _levelPrefabs = new GameObject[0];
    private GameObject _currentHitPrefab;
}

public partial class TowerShotView : MonoBehaviour
{
    [SerializeField] private GameObject[] _levelPrefabs = new GameObject[0];
}

public partial class CreepsInfo : ScriptableObject
{
    public partial class Creep
    {
        public GameObject prefab;
    }
}

public partial class AutoMoveTo : MonoBehaviour
{
    public Vector3 targetPoint;
    private Vector3 _initialPosition;
}

public partial class RectTransformFollowTransform : MonoBehaviour
{
    public Vector3 targetOffset;
}

public partial class SetWorldPositionOnAwake : MonoBehaviour
{
    public Vector3 newPosition;
}

public partial class UIHeroSelector : MonoBehaviour
{
    public GameObject check;
}

public partial class UIItemsFocus : MonoBehaviour
{
    [SerializeField] private GameObject _prefabTowerFocus;
}

public partial class UILeaderboardItem : MonoBehaviour
{
    public GameObject border;
}

public partial class UILeaderboardTable : UILoadingContentAbstract
{
    public GameObject topUsersButton;
    public GameObject nearUsersButton;
}

public partial class UILoading : Singleton<UILoading>
{
    public GameObject loadingUI;
}

public partial class UILoadingContentAbstract : MonoBehaviour
{
    public GameObject mainContent;
    public GameObject loadingIcon;
}

public partial class UIMultiplayerRoom : MonoBehaviour
{
    public GameObject loadingStub;
    public GameObject mainContent;
    public GameObject errorMessage;
}

public partial class UIShopItem : MonoBehaviour
{
    public GameObject discountContainer;
    public GameObject bestOfferContainer;
}

public partial class UITowerInfoPropery : MonoBehaviour
{
    public GameObject upgradeIcon;
}

public partial class UITowerItem : MonoBehaviour
{
    [SerializeField] private GameObject _iconUpgrade;
    [SerializeField] private GameObject _iconBuy;
}
