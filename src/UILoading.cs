/*
 * Drives a loading screen and its progress bar from SceneLoader events. A Battle load fills the
 * first half of the bar and leaves the screen up. Any other scene except Map then fills the second
 * half and hides the screen when it ends. A Map load uses the whole bar.
 */
using UnityEngine;
using UnityEngine.UI;

public partial class UILoading : Singleton<UILoading> {

    public Slider progressSlider;
    private Mode mode;

    private void Start()
    {
        var sceneLoader = Singleton<SceneLoader>.Instance;
        if (sceneLoader != null)
        {
            sceneLoader.OnSceneLoadStart.AddListener(OnSceneLoadStart);
            sceneLoader.OnSceneLoadEnd.AddListener(OnSceneLoadEnd);
            sceneLoader.OnSceneLoadError.AddListener(OnSceneLoadError);
            sceneLoader.OnSceneLoadProgress.AddListener(OnSceneLoadProgress);
        }
    }

    void OnDestroy()
    {
        var sceneLoader = Singleton<SceneLoader>.Instance;
        if (sceneLoader != null)
        {
            sceneLoader.OnSceneLoadStart.RemoveListener(OnSceneLoadStart);
            sceneLoader.OnSceneLoadEnd.RemoveListener(OnSceneLoadEnd);
            sceneLoader.OnSceneLoadError.RemoveListener(OnSceneLoadError);
            sceneLoader.OnSceneLoadProgress.RemoveListener(OnSceneLoadProgress);
        }
    }

    public float Progress
    {
        get
        {
            return progressSlider ? progressSlider.value : 0;
        }
        set
        {
            if (progressSlider)
            {
                // Maps load progress p onto the slider, e.g. p = 0.6 gives 0.3 in FirstPart, 0.8
                // in LastPart and 0.6 in Whole.
                progressSlider.value = mode == Mode.FirstPart ? value * .5f : (mode == Mode.LastPart ? value * .5f + .5f : value);
            }
        }
    }

    void OnSceneLoadProgress(float progress)
    {
        Progress = progress;
    }

    void OnSceneLoadStart(string sceneName)
    {
        if (sceneName == "Battle")
        {
            mode = Mode.FirstPart;
            loadingUI.SetActive(true);
        }
        else
        if (sceneName == "Map")
        {
            mode = Mode.Whole;
            loadingUI.SetActive(true);
        }
        else
        {
            // LastPart does not activate the screen; it continues the one left open by a Battle
            // load.
            mode = Mode.LastPart;
        }
    }

    void OnSceneLoadEnd(string sceneName)
    {
        // After Battle the screen stays up for the follow-up load.
        if (sceneName != "Battle")
        {
            loadingUI.SetActive(false);
        }
    }

    void OnSceneLoadError(string sceneName)
    {
        // Any load error hides the screen regardless of mode.
        loadingUI.SetActive(false);
    }

    private enum Mode
    {
        Whole,
        FirstPart,
        LastPart
    }
}
