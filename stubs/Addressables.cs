// Stand-in for Unity's SceneManagement and the Addressables package: an AssetReference names a scene
// that the host registered; loading builds it on a later frame, then raises Completed.
using System;
using System.Collections;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.ResourceManagement.ResourceProviders;
using UnityEngine.SceneManagement;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }
}

namespace UnityEngine.ResourceManagement.ResourceProviders
{
    public struct SceneInstance
    {
        public string name;
    }
}

namespace UnityEngine.ResourceManagement.AsyncOperations
{
    public struct AsyncOperationHandle<T> : IEnumerator
    {
        readonly AsyncOp op;
        internal AsyncOperationHandle(AsyncOp op) { this.op = op; }
        public bool IsDone => op.done;
        /// <summary>
        /// Unsubscribing does nothing in this stub, unlike Addressables, where -= removes the
        /// handler.
        /// </summary>
        public event Action<AsyncOperationHandle<T>> Completed
        {
            add { var self = this; op.OnComplete(() => value(self)); }
            remove { }
        }
        public bool MoveNext() => !op.done;
        public object Current => null;
        public void Reset() { }
    }
}

namespace UnityEngine
{
    internal sealed class AsyncOp
    {
        internal bool done;
        Action completed;
        internal void OnComplete(Action a) { if (done) a(); else completed += a; }
        internal void Complete() { done = true; completed?.Invoke(); completed = null; }
    }
}

namespace UnityEngine.AddressableAssets
{
    public class AssetReference
    {
        public readonly string sceneName;
        public AssetReference(string sceneName) { this.sceneName = sceneName; }

        public AsyncOperationHandle<SceneInstance> LoadSceneAsync(LoadSceneMode mode = LoadSceneMode.Single, bool activateOnLoad = true) =>
            new AsyncOperationHandle<SceneInstance>(Host.LoadScene(sceneName, mode));

        /// <summary>Destroys the scene's objects at the end of the frame; done on a later frame.</summary>
        public AsyncOperationHandle<SceneInstance> UnLoadScene() =>
            new AsyncOperationHandle<SceneInstance>(Host.UnloadScene(sceneName));
    }

    public static class Addressables
    {
        /// <summary>
        /// Only an AssetReference works as the key here. A string address, which Addressables
        /// accepts, throws InvalidCastException on the cast.
        /// </summary>
        public static AsyncOperationHandle<SceneInstance> LoadSceneAsync(object key, LoadSceneMode mode = LoadSceneMode.Single, bool activateOnLoad = true) =>
            ((AssetReference)key).LoadSceneAsync(mode, activateOnLoad);
    }
}
