/*
 * One level button on the level map. It shows the level label, pushes its total stars and a "last
 * passed" flag into Animator parameters, can be pressed only when the previous button has stars,
 * and grows a WayToNext bar toward the next button. Neighbours come from sibling order in Reset,
 * which Awake also calls. While enabled, it listens for progress changes and refreshes when a
 * level next to its own changes. A click selects the level and opens the level info panel.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using TDCore;
using System.Collections;

[RequireComponent (typeof(Button), typeof(Animator))]
public class UIButtonLevelInfo : MonoBehaviour
{
    [SerializeField] LevelDescriptor level;

    [SerializeField] Text _label;

    [SerializeField] UIButtonLevelInfo nextButton;
    [SerializeField] UIButtonLevelInfo prevButton;
    RectTransform wayToNext;
    [Range(0.1f, 10f)]
    [SerializeField] float wayToNextTime = 1f;

    Animator animator;
    Button button;
    RectTransform rectTransform;

    public int LevelNumber
    {
        get
        {
            return level.Number;
        }
        // The label becomes "#Prefix# Number" when the level has a number, e.g. "#Level# 5", and
        // just the prefix otherwise.
        set
        {
            level.Number = value;

            if (_label != null)
                _label.text = level.HasNumber ? string.Format("#{0}# {1}", level.Prefix, level.Number) : level.Prefix;
        }
    }

    public int Stars
    {
        // Adds the stars of difficulties 0 and 1. For example, 2 and 3 stars give 5. Returns 0
        // when there is no progress manager.
        get
        {
            if (Singleton<LevelsProgressManager>.Instance == null)
                return 0;

            int stars = 0;
						
						LevelDescriptor l = level;
						for(l.Difficulty = 0; l.Difficulty <= 1; l.Difficulty++)
						{
								stars += Singleton<LevelsProgressManager>.Instance.GetStars(l);
						}

            return stars;
        }

        // The setter only feeds the Animator, so "Stars = Stars" pushes the computed total into
        // the animation.
        set
        {
            animator.SetInteger("Stars", value);
        }
    }

    public bool LastPassed
    {
        // True only for the furthest level with stars: it has stars and the next button is missing
        // or has none.
        get
        {
            return Stars > 0 && (nextButton == null || nextButton.Stars <= 0);
        }

        set
        {
            animator.SetBool("LastPassed", value);
        }
    }

    /// <summary>
    /// Unity calls this when the component is reset in the editor, and Awake calls it at runtime.
    /// It fills in only the references that are still empty.
    /// </summary>
    void Reset()
    {
        if(_label == null)
            _label = GetComponentInChildren<Text>();
        
        if (LevelNumber <= 0)
        {
            // Takes the first run of digits in the object name, e.g. "Level12" gives 12. If there
            // are no digits, TryParse leaves 0.
            string digits = System.Text.RegularExpressions.Regex.Match(name, @"\d+").Value;
            int.TryParse(digits, out level.Number);
        }
        
        // Assigning the value to itself runs the setter, which refreshes the label.
        LevelNumber = LevelNumber;

        if (nextButton == null)
        {
            // The next and previous levels are the adjacent siblings. A sibling without this
            // component leaves the reference null.
            int nextIndex = transform.GetSiblingIndex() + 1;
            if (nextIndex < transform.parent.childCount)
                nextButton = transform.parent.GetChild(nextIndex).GetComponent<UIButtonLevelInfo>();
        }

        if (prevButton == null)
        {
            int prevIndex = transform.GetSiblingIndex() - 1;
            if (prevIndex >= 0)
                prevButton = transform.parent.GetChild(prevIndex).GetComponent<UIButtonLevelInfo>();
        }

        if(wayToNext == null)
        {
            Transform t = transform.Find("WayToNext");
            if (t != null)
                wayToNext = t.GetComponent<RectTransform>();
        }
    }

    void Awake()
    {
        animator = GetComponent<Animator>();

        button = GetComponent<Button>();
        // The click listener is added before Reset, so it is in place whatever Reset finds.
        button.onClick.AddListener(OnButtonClick);

        rectTransform = GetComponent<RectTransform>();

        Reset();
    }

    void Start()
    {
        UpdateState();
    }

    void OnEnable()
    {
        var manager = Singleton<LevelsProgressManager>.Instance;
        if (manager != null)
            manager.OnChange.AddListener(OnProgressChanged);
    }

    void OnDisable()
    {
        var manager = Singleton<LevelsProgressManager>.Instance;
        if (manager != null)
            manager.OnChange.RemoveListener(OnProgressChanged);
    }

    /// <summary>
    /// Updates for the changed level and its neighbours, e.g. level 4 refreshes buttons 3, 4 and 5.
    /// This is needed because a button's interactable state depends on the previous level and its
    /// LastPassed on the next.
    /// </summary>
    void OnProgressChanged(int level)
    {
        if (level - 1 <= LevelNumber && LevelNumber <= level + 1)
            UpdateState();
    }

    void UpdateState()
    {
        Stars = Stars;
        LastPassed = LastPassed;

        // The first button, which has no previous button, is always pressable.
        button.interactable = prevButton == null || prevButton.Stars > 0;

        if (wayToNext != null)
        {
            if (nextButton && Stars > 0)
            {
                Vector2 delta = nextButton.rectTransform.anchoredPosition - rectTransform.anchoredPosition;
                // Points the bar at the next button, e.g. a delta of (100, 100) gives 45°, and its
                // length becomes the distance between the two buttons.
                wayToNext.rotation = Quaternion.Euler(0, 0, Mathf.Atan2(delta.y, delta.x) * Mathf.Rad2Deg);

                StartCoroutine(WayToNextRoutine(delta.magnitude));
            }
            else
                wayToNext.sizeDelta = new Vector2(0f, wayToNext.sizeDelta.y);
        }
    }

    /// <summary>
    /// Only the last passed level animates its bar; all others snap straight to the target width.
    /// </summary>
    IEnumerator WayToNextRoutine(float width)
    {
        if (wayToNext == null)
            yield break;

        if (LastPassed)
        {
            // Example: width 200 and time 1 give 200 units per second. At 1/60 s per frame, the
            // stop threshold is about 6.7, roughly two frames of travel, so the loop cannot
            // overshoot forever. Sign lets the bar shrink as well as grow.
            float weidthPerSec = width / wayToNextTime;
            float threshold = 2f * weidthPerSec * Time.smoothDeltaTime;
            Vector2 sizeDelta = wayToNext.sizeDelta;
            while (Mathf.Abs(width - sizeDelta.x) > threshold)
            {
                wayToNext.sizeDelta = sizeDelta;
                yield return null;
                sizeDelta.x += Mathf.Sign(width - sizeDelta.x) * weidthPerSec * Time.deltaTime;
            }
        }
        // Snaps to the exact width after the animation or right away.
        wayToNext.sizeDelta = new Vector2(width, wayToNext.sizeDelta.y);
    }

    void OnButtonClick()
    {
        // Builds a new descriptor from this button's number rather than using the serialized
        // level.
        BattleManager.currentLevel = new LevelDescriptor(LevelNumber, "Level", 0, 1);

        var events = GUIEvents.Instance;

        if (events != null)
            events.OnToggleLevelInfo.Invoke(true);
    }
}
