/*
 * Forwards scene loading, lookup and unloading to Unity's SceneManager behind ISceneManager. The
 * asynchronous calls return a UnityAsyncOperation, which exposes only isDone and progress of the
 * underlying AsyncOperation, so callers check those to follow a load or unload.
 */
using UnityEngine.SceneManagement;
using UnityEngine;

namespace net.fendenor.ginrummy.director
{
    public class UnitySceneManager : ISceneManager
    {
        public void LoadScene(int sceneBuildIndex, LoadSceneMode mode) {
            SceneManager.LoadScene(sceneBuildIndex, mode);
        }

        /// <summary>
        /// index runs over the scenes that are currently loaded, from 0 to the loaded scene count
        /// minus one, not over the build settings order.
        /// </summary>
        public string GetSceneNameAt(int index) {
            return SceneManager.GetSceneAt(index).name;
        }

        public bool SetActiveScene(Scene scene) {
            return SceneManager.SetActiveScene(scene);
        }

        public Scene GetSceneByName(string name) {
            return SceneManager.GetSceneByName(name);
        }

        public Scene GetActiveScene() {
            return SceneManager.GetActiveScene();
        }

        public IAsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) {
            AsyncOperation operation = SceneManager.LoadSceneAsync(sceneName, mode);
            return new UnityAsyncOperation(operation);
        }

        public IAsyncOperation UnloadSceneAsync(string scene) {
            AsyncOperation operation = SceneManager.UnloadSceneAsync(scene);
            return new UnityAsyncOperation(operation);
        }

        public IAsyncOperation UnloadUnusedAssets() {
            AsyncOperation operation = Resources.UnloadUnusedAssets();
            return new UnityAsyncOperation(operation);
        }
    }

    /// <summary>
    /// Adapter that exposes a Unity AsyncOperation through IAsyncOperation; it keeps the operation
    /// it was given and reads its live state on every property access.
    /// </summary>
    public class UnityAsyncOperation : IAsyncOperation
    {
        private readonly AsyncOperation _op;

        public UnityAsyncOperation(AsyncOperation op) {
            _op = op;
        }

        public bool isDone {
            get { return _op.isDone; }
        }

        public float progress {
            get { return _op.progress; }
        }
    }
}
