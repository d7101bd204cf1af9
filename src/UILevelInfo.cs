/*
 * Level details panel that shows the selected level's title, preview, earned stars, difficulty
 * toggles, reward, cost and the chosen hero with ability descriptions. Setting ShowLevelNumber
 * writes the number to both _level and BattleManager.currentLevel, looks up the LevelInfo and
 * refreshes every section. ChangeDifficulty does the same for difficulty and refreshes only
 * rewards and stars. Visibility follows GUIEvents: OnToggleLevelInfo activates or deactivates the
 * object, OnCloseAll asks for it to be hidden, and OnToggleHeroRoom refreshes the hero. While
 * enabled it also listens to LevelsProgressManager.OnChange so the stars follow progress for the
 * shown level.
 */
using System.Collections.Generic;
using TDCore;
using UnityEngine;
using UnityEngine.UI;

public class UILevelInfo : MonoBehaviour
{
    [Header("runtime"), SerializeField]
    private LevelDescriptor _level;
    

    [SerializeField, Header("editor")]
    private Transform _abilitiesDescriptionPivot;

    [SerializeField]
    private UIHeroAbilityDescription _abilityDescriptionPrefab;
    
    [SerializeField]
    private LevelsInfo _levelsInfo;
    [SerializeField]
    private Text _title;
    [SerializeField]
    private RawImage _levelImage;
    [SerializeField]
    private Text _labelReward;
    [SerializeField]
    private Text _labelCost;
    [SerializeField]
    private Toggle[] _starsToggles;
    [SerializeField]
    private Toggle[] _difficultyToggles;
    [SerializeField]
    private float disabledTogglerAlpha = .1f;
    [SerializeField]
    private Image heroImage;
    
    
    private LevelsInfo.LevelInfo _levelInfo;
    public const string RESOURCES_PATH = "sprites/levels/Level";

    void Start()
    {
        var events = Singleton<GUIEvents>.Instance;
        if (events != null)
        {
            events.OnToggleLevelInfo.AddListener(OnLevelInfo);
            events.OnCloseAll.AddListener(OnCloseAll);
            events.OnToggleHeroRoom.AddListener(OnToggleHeroRoom);
            // Starts hidden; the listeners are added in Start and removed in OnDestroy rather than
            // on enable and disable, so a hidden panel still hears the request to open.
            events.OnToggleLevelInfo.Invoke(false);
        }
    }

    void OnDestroy()
    {
        var events = Singleton<GUIEvents>.Instance;
        if (events != null)
        {
            events.OnToggleLevelInfo.RemoveListener(OnLevelInfo);
            events.OnToggleHeroRoom.RemoveListener(OnToggleHeroRoom);
            events.OnCloseAll.RemoveListener(OnCloseAll);
        }
    }

    void OnEnable()
    {
        // Resets difficulty to 0, then assigns ShowLevelNumber to itself: the getter reads
        // BattleManager.currentLevel.Number, so the setter copies it into _level and refreshes
        // every section.
        ChangeDifficulty(0);
        ShowLevelNumber = ShowLevelNumber;
        var progress = Singleton<LevelsProgressManager>.Instance;
        if (progress != null)
        {
            progress.OnChange.AddListener(OnProgressChanged);
        }
        UpdateStars();
      
    }

    private void OnToggleHeroRoom(bool isOn)
    {
        UpdateHero();
    }

    void OnProgressChanged(int level)
    {
        // Progress changes for other levels are ignored.
        if (_level.Number != level)
        {
            return;
        }
        UpdateStars();
    }
    
    void OnDisable()
    {
        LevelsProgressManager progress = Singleton<LevelsProgressManager>.Instance;
        if (progress != null)
        {
            progress.OnChange.RemoveListener(OnProgressChanged);
        }
    }

    public int ShowLevelNumber
    {
        get { return BattleManager.currentLevel.Number; }
        set
        {
            // Keeps the battle's current level and this panel's descriptor on the same number.
            BattleManager.currentLevel.Number = _level.Number = value;
            _levelInfo = LevelsInfo.GetLevel(_level.Number, _levelsInfo);
            UpdateTitle();
            UpdateLevelImage();
            UpdateStars();
            UpdateDifficulty();
            UpdateRewards();
            UpdateCosts();
            UpdateHero();
        }
    }

    private void UpdateHero()
    {
        var nullableInfos = NullableSingleton<Infos>.Instance;
        if (heroImage && nullableInfos && nullableInfos.heroesInfo && nullableInfos.abilitiesInfo)
        {
            
            // HeroesProgressManager.ChoosenHeroIndex must be a valid index into heroesInfo.heroes.
            var hero = nullableInfos.heroesInfo.heroes[HeroesProgressManager.ChoosenHeroIndex];
            heroImage.sprite = hero.image;
            if (_abilitiesDescriptionPivot && _abilityDescriptionPrefab)
            {
                // Only children that carry UIHeroAbilityDescription are removed; other children
                // under the pivot stay.
                var toDestroy = new List<Transform>();
                for (var i = 0; i < _abilitiesDescriptionPivot.childCount; i++)
                {
                    if (_abilitiesDescriptionPivot.GetChild(i).GetComponent<UIHeroAbilityDescription>() != null)
                    {
                        toDestroy.Add(_abilitiesDescriptionPivot.GetChild(i));
                    }
                }

                foreach (var child in toDestroy)
                {
                    Destroy(child.gameObject);
                }
                foreach (var ability in hero.abilities)
                {
                    // Every ability is looked up, but only active or passive ones get a
                    // description entry.
                    AbilitiesInfo.AbilityInfo abilityInfo = NullableSingleton<Infos>.Instance.abilitiesInfo[ability];
                    if (ability is AbilityActive || ability is AbilityPassive)
                    {
                        UIHeroAbilityDescription desc =
                            Instantiate(_abilityDescriptionPrefab, _abilitiesDescriptionPivot);
                        desc.Build(abilityInfo);
                    }
                }
            }
        }
    }

    private void UpdateCosts()
    {
        if (_labelCost == null || _levelInfo == null)
        {
            return;
        }
        _labelCost.text = _levelInfo.cost.amount + "";
    }

    private void UpdateRewards()
    {
        // Skips when the selected difficulty has no entry, e.g. Difficulty 2 with only two
        // difficulties defined.
        if (_labelReward == null || _levelInfo == null || _levelInfo.difficulties == null || _levelInfo.difficulties.Length <= _level.Difficulty)
        {
            return;
        }
        var reward = LevelsInfo.GetLevelReward(_level, BattleManager.Outcome.Win, GameResource.Id.Soft);
        if (VIPManager.Instance)
        {
            // VIP scaling rounds to the nearest integer, e.g. 100 with a ratio of 1.25 shows 125.
            reward.amount = Mathf.RoundToInt(reward.amount * VIPManager.RewardRatio);
        }
        _labelReward.text = reward.amount.ToString();
    }

    public void ChangeDifficulty(int difficulty)
    {
        // Keeps the battle's current level and this panel's descriptor on the same difficulty.
        BattleManager.currentLevel.Difficulty = _level.Difficulty = difficulty;
        UpdateRewards();
        UpdateStars();
    }

    void UpdateDifficulty()
    {
        var progress = Singleton<LevelsProgressManager>.Instance;
        //show difficulties
        for (int i = 0; i < _difficultyToggles.Length; i++)
        {
            var toggle = _difficultyToggles[i];
            if (toggle == null)
            {
                continue;
            }
            // Exactly one toggle, the one matching the selected difficulty, is switched on.
            toggle.isOn = i == _level.Difficulty;

            
            //first is always active
            if (i > 0)
            {
                // Every higher difficulty unlocks together once the level has at least one star on
                // difficulty 0.
                var active = progress && progress.GetStars(_level.Number, 0) > 0;
                _difficultyToggles[i].interactable = active;
                var texts = _difficultyToggles[i].GetComponentsInChildren<Text>(true);
                foreach (var text in texts)
                {
                    // For a locked toggle, its own graphic text is hidden and its other texts fade
                    // to disabledTogglerAlpha.
                    if (text == _difficultyToggles[i].graphic)
                    {
                        text.gameObject.SetActive(active);
                    }
                    else
                    {
                        text.color = new Color(text.color.r, text.color.g, text.color.b, active ? 1 : disabledTogglerAlpha);
                    }
                }
            }
        }
    }

    void UpdateStars()
    {
        int stars = 0;
        if (Singleton<LevelsProgressManager>.Instance != null)
        {
            // Stays at 0 when there is no progress manager, so every star toggle ends up off.
            stars = Singleton<LevelsProgressManager>.Instance.GetStars(_level);
        }
        for (int i = 0; i < _starsToggles.Length; i++)
        {
            var toggle = _starsToggles[i];
            if (toggle == null)
            {
                continue;
            }
            // The first `stars` toggles are on, e.g. 2 stars of 3 turns on indices 0 and 1.
            toggle.isOn = i < stars;
        }
    }

    void UpdateLevelImage()
    {
        if (_levelImage == null)
        {
            return;
        }
        _levelImage.texture = _levelInfo.preview;
    }

    void UpdateTitle()
    {
        if (_title)
        {
            // Builds the title from the current level's prefix wrapped in # marks, then the level
            // number.
            _title.text = string.Format("#{0}# {1}", BattleManager.currentLevel.Prefix, ShowLevelNumber);
        }
    }

    public void OnLevelInfo(bool isShowed)
    {
        gameObject.SetActive(isShowed);
    }

    void OnCloseAll()
    {
        // Does nothing when the panel is already hidden.
        if (!gameObject.activeSelf)
        {
            return;
        }
        
        GUIEvents events = Singleton<GUIEvents>.Instance;
        if (events != null)
        {
            events.OnToggleLevelInfo.Invoke(false);
        }
    }

    public override string ToString()
    {
        return "Level Info: " + _level;
    }

    public void OpenHeroRoom()
    {
        var events = Singleton<GUIEvents>.Instance;
        if (events != null)
        {
            events.OnToggleHeroRoom.Invoke(true);
        }
    }
}
