// The serialized fields (and runtime state) of the TDCore partial classes, kept apart from their logic.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace TDCore
{
    public partial class Path : MonoBehaviour
    {
        /// <summary>
        /// Serialized list of points; it starts empty, so it is never null before the inspector
        /// fills it.
        /// </summary>
        [SerializeField] private List<Vector3> points = new List<Vector3>();
    }

    public partial class WaveLauncher : MonoBehaviour
    {
        public GameObject buttonPrefab;
    }

    public partial class SimpleSpawner : MonoBehaviour
    {
        /// <summary>
        /// An empty array by default, so code reading it before any assignment sees zero entries
        /// rather than null.
        /// </summary>
        public GameObject[] prefabs = new GameObject[0];
    }

    public partial class MoveToPoint : MonoBehaviour
    {
        public GameObject ui;
    }

    public partial class Death : NetworkBehaviour
    {
        public GameObject deathPrefab;
    }

    public partial class Aim : MonoBehaviour
    {
        public Vector3 aimOffset;
        /// <summary>
        /// Serialized though protected; it defaults to one on each axis.
        /// </summary>
        [SerializeField] protected Vector3 aimAxis = Vector3.one;
    }

    public partial class Aggro : MonoBehaviour
    {
        /// <summary>
        /// Private with no SerializeField, so this and basePosition are runtime state that Unity
        /// does not save or show in the inspector.
        /// </summary>
        private Vector3 targetPosition;
        private Vector3 basePosition;
    }

    public partial class RocketFly : MonoBehaviour
    {
        public GameObject missEffectPrefab;
        /// <summary>
        /// Runtime state only: velocity and targetPosition are private and not serialized.
        /// </summary>
        private Vector3 velocity;
        private Vector3 targetPosition;
    }

    public partial class ChangeMoveSpeed : Executable
    {
        [SerializeField] private GameObject _prefabVfx;
    }

    public partial class TowersInfo : ScriptableObject
    {
        public partial class TowerInfo
        {
            public GameObject prefab;
        }
    }

    public partial class HeroesInfo : ScriptableObject
    {
        public partial class HeroInfo
        {
            public GameObject prefab;
        }
    }

    public abstract partial class AbilityBase : NetworkBehaviour
    {
        public GameObject effectPrefab;
        /// <summary>
        /// Runtime-only owner reference, not serialized, unlike the public effectPrefab above it.
        /// </summary>
        private GameObject _owner;
    }

    public partial class HeroesSpawner : NetworkBehaviour
    {
        public UnityEventGameObject OnHeroSpawned;
    }

    public partial class BoostsManager : NullableSingleton<BoostsManager>
    {
        /// <summary>
        /// Private but serialized, so the list is filled in the inspector while staying hidden from
        /// other code.
        /// </summary>
        [SerializeField] private List<GameObject> _boostsPrefabs;
    }

    public partial class UIPointerNavigation : MonoBehaviour
    {
        public GameObject targetMarker;
        public GameObject targetLinePivot;
        public GameObject targetLine;
    }

    public partial class UISelectable : MonoBehaviour
    {
        /// <summary>
        /// Both marker arrays default to empty, so a selectable with no markers assigned has
        /// nothing to iterate instead of null.
        /// </summary>
        public GameObject[] dragMarkers = new GameObject[0];
        public GameObject[] tapMarkers = new GameObject[0];
    }

    public partial class BaseIconsDrawer : MonoBehaviour
    {
        public GameObject baseIcon;
    }
}
