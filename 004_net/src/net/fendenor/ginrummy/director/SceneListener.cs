/*
 * Receives scene lifecycle callbacks keyed by SceneMeta.Type: loading, loaded (with its load
 * duration), shown, unloading and unloaded.
 */
namespace net.fendenor.ginrummy.director
{
    public interface SceneListener
    {
        void SceneLoading(SceneMeta.Type type);
        void SceneLoaded(SceneMeta.Type type, float sceneLoadDuration);
        void SceneShown(SceneMeta.Type type);
        void SceneUnloading(SceneMeta.Type type);
        void SceneUnloaded(SceneMeta.Type type);
    }
}
