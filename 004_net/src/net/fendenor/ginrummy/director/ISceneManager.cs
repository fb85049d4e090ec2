/*
 * Mirrors Unity SceneManager calls behind an interface. The async load and unload return
 * IAsyncOperation, which callers can poll through isDone and progress.
 */
using UnityEngine.SceneManagement;

namespace net.fendenor.ginrummy.director
{
    public interface ISceneManager
    {
        void LoadScene(int sceneBuildIndex, LoadSceneMode mode);
        string GetSceneNameAt(int index);
        bool SetActiveScene(Scene scene);
        Scene GetSceneByName(string name);
        Scene GetActiveScene();
        IAsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode);
        IAsyncOperation UnloadSceneAsync(string scene);
    }

}
