/*
 * Loads scenes through a coroutine and reports progress with events. Load records the previous and
 * current scene names and starts LoadSceneAsync. That coroutine raises the start event and polls
 * the operation each frame for progress. It then raises the end event, or, for a scene missing
 * from the build, restores CurrentScene and raises the error event. IsLoading is true only while
 * the coroutine runs.
 */
using System.Collections;
using TDCore;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;


public class SceneLoader : Singleton<SceneLoader>
{
    public readonly UnityEventString OnSceneLoadStart = new UnityEventString();
    public readonly UnityEventFloat OnSceneLoadProgress = new UnityEventFloat();
    public readonly UnityEventString OnSceneLoadEnd = new UnityEventString();
    public readonly UnityEventString OnSceneLoadError = new UnityEventString();

    public int Level { get; private set; }

    public bool IsLoading { get; private set; }

    public string PreviousScene { get; private set; }
    
    public string CurrentScene { get; private set; }

    [ContextMenu("Debug info")]
    public void DebugInfo()
    {
        Debug.LogFormat("SceneLoader debug: LoadedCount={0} Active={1} [{2}/{3}]",
            SceneManager.sceneCount, SceneManager.GetActiveScene().name,
            SceneManager.GetActiveScene().buildIndex, SceneManager.sceneCountInBuildSettings);
    }

    IEnumerator LoadSceneAsync(string sceneName, bool isAdditive = false, bool autoActivate = true)
    {
        OnSceneLoadStart.Invoke(sceneName);
        OnSceneLoadProgress.Invoke(0);
        IsLoading = true;

        var ao = SceneManager.LoadSceneAsync(sceneName,
            isAdditive
                ? LoadSceneMode.Additive
                : LoadSceneMode.Single);
        
        if (ao == null)
        {
            IsLoading = false;
            CurrentScene = PreviousScene;
            OnSceneLoadError.Invoke(sceneName);
            Debug.Log("WARNING! No scene " + sceneName + " in build.");
            yield break;
        }

        ao.allowSceneActivation = autoActivate;
        // With activation held back, Unity stops progress at 0.9, so 0.9 becomes the full scale;
        // 0.45 then reports as 0.5.
        var progressMax = ao.allowSceneActivation ? 1f : 0.9f;

        // With activation on, the loop also waits for isDone. Without it, the loop ends once
        // loading reaches 0.9, and the scene stays unactivated.
        while (ao.progress < progressMax || ao.allowSceneActivation && !ao.isDone)
        {
            var progress = Mathf.Clamp01(ao.progress / progressMax);
            OnSceneLoadProgress.Invoke(progress);
            yield return new WaitForEndOfFrame();
        }

        if (ao.allowSceneActivation)
        {
            // Makes the loaded scene active, which matters for additive loads that would otherwise
            // leave the old scene active.
            if (SceneManager.GetActiveScene().name != sceneName)
            {
                SceneManager.SetActiveScene(SceneManager.GetSceneByName(sceneName));
            }
        }

        IsLoading = false;
        OnSceneLoadEnd.Invoke(sceneName);
    }

    public void Load(string sceneName, bool isAdditive = false, bool autoActivate = true)
    {
        PreviousScene = CurrentScene;
        CurrentScene = sceneName;
        
        Debug.Log("SceneLoader.Load: " + sceneName);
        StartCoroutine(LoadSceneAsync(sceneName, isAdditive, autoActivate));
    }

    public void Unload(string sceneName)
    {
        Debug.Log("SceneLoader.Unload: " + sceneName);
        // Leaves CurrentScene and PreviousScene unchanged.
        SceneManager.UnloadSceneAsync(sceneName);
    }
}
