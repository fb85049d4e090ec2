using net.fendenor.ginrummy;
using UnityEngine;

namespace GinRummy.Player
{
    /// <summary>
    /// What the engine does when it opens the root scene: the root GameObject with GinRummyRoot,
    /// whose Awake creates the game's context. The player and the tests start the game here.
    /// </summary>
    public static class Game
    {
        public const string RootObjectName = "GinRummyRoot";

        public static GinRummyRoot Start()
        {
            GameObject root = new GameObject(RootObjectName);
            return root.AddComponent<GinRummyRoot>();
        }
    }
}
