/*
 * Displays one hero's image, name, level, badge count and an animated experience slider. Setting
 * HeroIndex clears the cached progress and redraws everything without animation. While enabled,
 * the widget listens to HeroesProgressManager progress changes for its hero and compares each one
 * with the stored previous progress. It then queues slider tweens, with the level text, a badge
 * increment and a sound fired at each level boundary. The stored Clone() of the new progress
 * becomes the baseline for the next change.
 */
using UnityEngine;
using UnityEngine.UI;

using TDCore;

/// <summary>
/// Shows hero experience.
/// </summary>

public class UIHero : MonoBehaviour
{
    [Header("Editor")]
    public Image image;
    public Text title;
    public UIAnimatedSlider heroExperienceSlider;
    public UIAnimatedText heroLevel;
    public UIAnimatedNumberText heroBadges;

    public bool setImageNativeSize = true;

    public Audible upgradeAudio;

    int heroIndex;

    public int HeroIndex
    {
        get { return heroIndex; }
        set
        {
            heroIndex = value;
            // Clearing the cache makes the next update jump straight to the new values instead of
            // animating from another hero's progress.
            currentProgress = null;
            UpdateAppearence();
        }
    }

    HeroesProgressManager.HeroProgress currentProgress;

    private void OnEnable()
    {
        if (Singleton<HeroesProgressManager>.Instance != null)
        {
            Singleton<HeroesProgressManager>.Instance.OnHeroProgressChanged.AddListener(OnHeroProgressChanged);
        }
    }

    private void OnDisable()
    {
        if (Singleton<HeroesProgressManager>.Instance != null)
        {
            Singleton<HeroesProgressManager>.Instance.OnHeroProgressChanged.RemoveListener(OnHeroProgressChanged);
        }
    }

    void UpdateAppearence()
    {
        if (HeroesProgressManager.Instance == null)
            return;

        // Forced, so the hero-index filter is skipped and the level and badge texts are set
        // directly.
        OnHeroProgressChanged(heroIndex, HeroesProgressManager.Instance.GetProgress(heroIndex), force: true);

        var heroInfo = Infos.Instance.heroesInfo.heroes[heroIndex];

        if (image != null)
        {
            image.sprite = heroInfo.image;
            if(setImageNativeSize)
                image.SetNativeSize();
        }

        if (title != null)
            title.text = heroInfo.Name;
    }

    void OnHeroProgressChanged(int heroIndex, HeroesProgressManager.HeroProgress newProgress, bool force)
    {
        // Without a slider nothing is updated, including the texts and the cached progress.
        if ((!force && this.heroIndex != heroIndex) || heroExperienceSlider == null)
            return;
        
        // Levels gained since the last seen progress; 0 on the first update.
        int levelOffset = (currentProgress == null) ? 0 : newProgress.Level - currentProgress.Level;

        // A drop in badges is applied at once, because the tween callbacks can only increment the
        // counter.
        if (currentProgress != null && currentProgress.badges > newProgress.badges) 
            UpdateHeroBadgesText (newProgress.badges, animate: false);         
            
        if (currentProgress == null)
        {
            heroExperienceSlider.heroIndex = heroIndex;
            heroExperienceSlider.Value = newProgress.CurrentLevelProgress;
            heroExperienceSlider.Stop();
        }
        else
        {
            if (levelOffset == 0)
            {
                heroExperienceSlider.AddTween(new RangeFloat(currentProgress.CurrentLevelProgress, newProgress.CurrentLevelProgress));
                // Within the same level, the texts are reset only if the badge count changed.
                force = currentProgress.badges != newProgress.badges;
            }
            else
            {
                int currentLevel = currentProgress.Level;
                // Example: going from level 3 at 0.6 to level 5 at 0.2 gives levelOffset 2 and
                // queues three tweens: 0.6→1 with a callback, 0→1 with a callback, then 0→0.2 with
                // none.
                for (int i = 0; i <= levelOffset; i++)
                {
                    // The shown level is Level + 1, so crossing the boundary after level
                    // currentLevel + i shows currentLevel + i + 2; in the example above, 5 and
                    // then 6.
                    int nextLevel = currentLevel + i + 2;

                    if (i == 0)
                        heroExperienceSlider.AddTween(new RangeFloat(currentProgress.CurrentLevelProgress, 1.0f),
                            () => { 
                                UpdateHeroLevelText(nextLevel); 
                                IncrementHeroBadgesText();
                                PlayUpgradeSound();
                            }
                        );
                    else if (i == levelOffset)
                        heroExperienceSlider.AddTween(new RangeFloat(0.0f, newProgress.CurrentLevelProgress));
                    else
                        heroExperienceSlider.AddTween(new RangeFloat(0.0f, 1.0f),
                            () => { 
                                UpdateHeroLevelText(nextLevel); 
                                IncrementHeroBadgesText();
                                PlayUpgradeSound();
                            });
                }
            }
        }

        // Reached on a forced update or a same-level badge change; level-up animations leave the
        // texts to the tween callbacks.
        if (force)
        {
            UpdateHeroLevelText(newProgress.Level + 1, animate: false);
            UpdateHeroBadgesText(newProgress.badges, animate: false);
        }

        // The next change is compared against this Clone() result.
        currentProgress = newProgress.Clone();
    }

    void UpdateHeroLevelText(int newValue, bool animate = true)
    {
        if (heroLevel != null)
            heroLevel.SetValue(newValue.ToString(), animate);
    }

    void UpdateHeroBadgesText(int newValue, bool animate = true)
    {
        if (heroBadges != null)
            heroBadges.SetValue(newValue, animate);
    }

    void IncrementHeroBadgesText()
    {
        // Compared against currentProgress as it stands when the tween callback runs, so the
        // counter stops at the stored badge count.
        if (heroBadges != null && currentProgress != null && currentProgress.badges > heroBadges.numberValue)
            heroBadges.Increment(true);
    }

    void PlayUpgradeSound()
    {
        if (upgradeAudio)
            upgradeAudio.PlayAudio();
    }

    void OnHeroProgressChanged(int heroIndex, HeroesProgressManager.HeroProgress newProgress)
    {
        // Event listener signature; unforced, so changes for other heroes are ignored.
        OnHeroProgressChanged(heroIndex, newProgress, false);
    }
}
