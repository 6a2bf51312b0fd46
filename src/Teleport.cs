/*
 * Exposes one public method per destination, each raising a load request on the shared
 * SceneLoadEvent with a preset GameSceneEvent. Every request asks for a screen fade except
 * GoToMainScene.
 */
using UnityEngine;

public class Teleport : MonoBehaviour
{
    public SceneLoadEvent sceneLoadEvent;
    /// <summary>
    /// Per-instance targets for Transition and BackToPreviousScene.
    /// </summary>
    public GameSceneEvent sceneToGo;
    public GameSceneEvent sceneToBack;

    [Header("全部场景")]
    public GameSceneEvent mainScene;
    public GameSceneEvent menuScene;
    public GameSceneEvent trainScene;
    public GameSceneEvent guideScene;

    public void Transition()
    {
        sceneLoadEvent.RaiseLoadRequestEvent(sceneToGo, true);
    }

    public void BackToPreviousScene()
    {
        sceneLoadEvent.RaiseLoadRequestEvent(sceneToBack, true);
    }
    public void GoToMainScene()
    {
        sceneLoadEvent.RaiseLoadRequestEvent(mainScene, false);
    }

    public void GoToMenu()
    {
        sceneLoadEvent.RaiseLoadRequestEvent(menuScene, true);
    }

    public void GoToTrain()
    {
        sceneLoadEvent.RaiseLoadRequestEvent(trainScene, true);

    }

    public void GoToGuide()
    {
        sceneLoadEvent.RaiseLoadRequestEvent(guideScene, true);
    }
}
