/*
 * Forwards resource unloading and lookup to Unity's Resources API behind IResources, and wraps the
 * unload operation in UnityAsyncOperation so callers can poll it.
 */
using UnityEngine;

namespace net.fendenor.ginrummy.director
{
    public class UnityResources : IResources
    {
        public IAsyncOperation UnloadUnusedAssets() {
            AsyncOperation operation = Resources.UnloadUnusedAssets();
            return new UnityAsyncOperation(operation);
        }

        public void UnloadAsset(Object asset) {
            Resources.UnloadAsset(asset);
        }

        public T[] FindObjectsOfTypeAll<T>() where T : Object {
            return Resources.FindObjectsOfTypeAll<T>();
        }
    }
}
