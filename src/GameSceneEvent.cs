/*
 * Data asset pairing a scene's Addressables reference with the SceneType the loader checks.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

[CreateAssetMenu(menuName = "Event/GameSceneEvent")]
public class GameSceneEvent : ScriptableObject
{
    public SceneType sceneType;
    
    public AssetReference sceneReference;
}
