/*
 * Mirrors three Unity Resources calls; Object here is UnityEngine.Object.
 */
using UnityEngine;

namespace net.fendenor.ginrummy.director
{
    public interface IResources
    {
        IAsyncOperation UnloadUnusedAssets();
        void UnloadAsset(Object asset);
        T[] FindObjectsOfTypeAll<T>() where T : Object;
    }
}
