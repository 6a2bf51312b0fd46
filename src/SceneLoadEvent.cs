/*
 * Asset channel relaying a target scene and a fade flag to load-request listeners; with none
 * attached, raising does nothing.
 */
using UnityEngine;
using UnityEngine.Events;

[CreateAssetMenu(menuName = "Event/SceneLoadEvent")]
public class SceneLoadEvent : ScriptableObject
{
    public UnityAction<GameSceneEvent, bool> LoadRequestEvent;

    public void RaiseLoadRequestEvent(GameSceneEvent SceneToGo,bool fadeScreen)
    {
        LoadRequestEvent?.Invoke(SceneToGo, fadeScreen);
    }
}
