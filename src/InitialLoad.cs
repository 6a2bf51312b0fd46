/*
 * On Awake, loads the persistent scene through Addressables in Single mode, replacing loaded
 * scenes, and activates it immediately.
 */
using UnityEngine;
using UnityEngine.AddressableAssets;

public class InitialLoad : MonoBehaviour
{
    public AssetReference persistentScene;

    private void Awake()
    {
        Addressables.LoadSceneAsync(persistentScene, UnityEngine.SceneManagement.LoadSceneMode.Single, true);
    }
}
