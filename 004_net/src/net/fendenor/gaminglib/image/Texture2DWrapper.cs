using UnityEngine;

namespace net.fendenor.gaminglib.image
{
    /// <summary>
    /// Wrapper class for <see cref="Texture2D"/>
    /// </summary>
    public class Texture2DWrapper
    {
        /// <summary>
        /// Holds a texture in the memory cache together with the flag that decides whether the
        /// cache may destroy it on removal.
        /// </summary>
        public readonly Texture2D Texture;
        
        /// <summary>
        /// if it's set to <c>true</c>, <see cref="Texture"/> will not be destroyed when removed from <see cref="Cache"/>
        /// </summary>
        public readonly bool DontDestroyOnCacheRemove;

        /// <summary>
        /// Constructor of <see cref="Texture2DWrapper"/> 
        /// </summary>
        /// <param name="texture">Texture of object</param>
        /// <param name="dontDestroyOnCacheRemove">If true,<see cref="Texture"/> will not be destroyed when removed from <see cref="Cache"/></param>
        public Texture2DWrapper(Texture2D texture, bool dontDestroyOnCacheRemove)
        {
            Texture = texture;
            DontDestroyOnCacheRemove = dontDestroyOnCacheRemove;
        }
    }
}
