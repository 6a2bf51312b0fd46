/*
 * Swaps additively loaded Addressables scenes in response to requests broadcast on a shared
 * SceneLoadEvent. Awake loads the main menu scene and records it as current; each accepted request
 * stores its target and fade flag in fields, optionally fades to black, waits, unloads the current
 * scene, then loads the new one. OnLoadCompleted reads those fields back, fades out if asked,
 * clears the busy flag and, for non-menu scenes, raises the after-load and new-game events.
 * Requests arriving during a load are dropped, not queued.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

public class SceneLoader : MonoBehaviour
{
    [Header("要加载的场景")]
    public GameSceneEvent mainmenuScene;
    public GameSceneEvent menuLoadScene;
    /// <summary>
    /// Scene now loaded additively; it is the one unloaded on the next request.
    /// </summary>
    private GameSceneEvent currentLoadScene;
    
    
    [Header("临时变量")]
    private GameSceneEvent sceneToLoad;
    private bool fadeScreen;
    
    [Header("加载时的参数")]
    public float fadeDuration;
    /// <summary>
    /// Set when a request is accepted and cleared only in OnLoadCompleted.
    /// </summary>
    private bool isLoading;

    [Header("广播")]
    public VoidEvent afterLoadedEvent;
    public VoidEvent newGameEvent;
    public FadeEvent fadeEvent;
    
    [Header("事件监听")]
    public SceneLoadEvent loadEvent;

    private void Awake()
    {
        currentLoadScene = mainmenuScene;
        // Additive mode keeps the already loaded scene that holds this loader alive.
        currentLoadScene.sceneReference.LoadSceneAsync(LoadSceneMode.Additive, true);
    }
    
    private void Start()
    {
        
    }

    private void OnEnable()
    {
        loadEvent.LoadRequestEvent += OnLoadRequestEvent;
    }
    
    private void OnDisable()
    {
        loadEvent.LoadRequestEvent -= OnLoadRequestEvent;
    }

    private void OnLoadRequestEvent(GameSceneEvent sceneToLoad,bool fadeScreen)
    {
        // A second request during a load is ignored, so sceneToLoad and fadeScreen cannot be
        // overwritten before OnLoadCompleted reads them.
        if (isLoading)
            return;

        isLoading = true;
        
        this.sceneToLoad = sceneToLoad;
        this.fadeScreen = fadeScreen;

        // Without a current scene there is nothing to fade out of or unload, so loading starts at
        // once.
        if (currentLoadScene != null)
        {
            StartCoroutine(UnLoadPreviousScene());
        }
        else
        {
            LoadNewScene(sceneToLoad);
        }
    }

    private IEnumerator UnLoadPreviousScene()
    {

        if (fadeScreen)
        {
            fadeEvent.FadeIn(fadeDuration);
        }
        // The wait runs even when no fade was requested, and uses real time so it still elapses
        // when timeScale is 0.
        yield return new WaitForSecondsRealtime(fadeDuration);
        
        if (currentLoadScene != null)
        {
            // Restores normal time before unloading, so a scene left paused does not carry
            // timeScale 0 into the next one.
            Time.timeScale = 1;
            // Yielding the unload handle holds the coroutine until the old scene is gone, so two
            // gameplay scenes are not loaded together.
            yield return currentLoadScene.sceneReference.UnLoadScene();
        }
        
        LoadNewScene(sceneToLoad);
        
    }
    
    private void LoadNewScene(GameSceneEvent newScene)
    {
        var loadingOption = newScene.sceneReference.LoadSceneAsync(LoadSceneMode.Additive, true);
        // Completion is handled by callback rather than by yielding, so this method also works
        // when called outside a coroutine.
        loadingOption.Completed += OnLoadCompleted;
    }

    private void OnLoadCompleted(AsyncOperationHandle<SceneInstance> handle)
    {
        // Reads the field saved by the request; the handle itself is not inspected.
        currentLoadScene = sceneToLoad;
        
        if (fadeScreen)
        {
            fadeEvent.FadeOut(fadeDuration);
        }
        
        isLoading = false;
            
        // Menu scenes skip the gameplay broadcasts.
        if (currentLoadScene.sceneType != SceneType.Menu)
        {
            afterLoadedEvent.RaisedEvent();
            newGameEvent.RaisedEvent();
        }
    }
}
