/*
 * Extension methods register SceneListener objects with the director held in GinCamera.Director.
 * Predicates test a SceneMeta.Type against a single type or against a public/private pair.
 */
namespace net.fendenor.ginrummy.director
{
    public static class PeakDirectorExtension
    {
        public static void Register(this SceneListener listener, SceneMeta.Type type)
        {
            // Unlike Unregister, this assumes the director exists.
            GinCamera.Director.RegisterListener(type, listener);
        }

        public static void Unregister(this SceneListener listener, SceneMeta.Type type)
        {
            // Returns quietly when there is no director, so unregistering still works after the
            // director is gone.
            if (GinCamera.Director == null)
                return;

            GinCamera.Director.UnregisterListener(type, listener);
        }

        public static void MeldSceneRegister(this SceneListener listener) {
            // Registers for both meld types, so the listener hears changes to either one;
            // MeldSceneUnregister removes both registrations.
            Register(listener, SceneMeta.Type.PRIVATE_MELD);
            Register(listener, SceneMeta.Type.PUBLIC_MELD);
        }

        public static void MeldSceneUnregister(this SceneListener listener) {
            Unregister(listener, SceneMeta.Type.PRIVATE_MELD);
            Unregister(listener, SceneMeta.Type.PUBLIC_MELD);
        }

        public static void GameSceneRegister(this SceneListener listener) {
            // Registers for both game types; GameSceneUnregister removes both registrations.
            Register(listener, SceneMeta.Type.PRIVATE_GAME);
            Register(listener, SceneMeta.Type.PUBLIC_GAME);
        }
        
        public static void GameSceneUnregister(this SceneListener listener) {
            Unregister(listener, SceneMeta.Type.PRIVATE_GAME);
            Unregister(listener, SceneMeta.Type.PUBLIC_GAME);
        }

        public static bool IsMeld(this SceneMeta.Type type)
        {
            // Groups the public and private variants. IsGame is false for LOBBY, even though LOBBY
            // shares GameScene with the games.
            return type == SceneMeta.Type.PUBLIC_MELD || type == SceneMeta.Type.PRIVATE_MELD;
        }
        
        public static bool IsGame(this SceneMeta.Type type)
        {
            return type == SceneMeta.Type.PUBLIC_GAME || type == SceneMeta.Type.PRIVATE_GAME;
        }

        public static bool IsInbox(this SceneMeta.Type type)
        {
            return type == SceneMeta.Type.INBOX;
        }

        public static bool IsLobby(this SceneMeta.Type type)
        {
            return type == SceneMeta.Type.LOBBY;
        }
        
        public static bool IsTournament(this SceneMeta.Type type)
        {
            // Equals on an enum compares values, the same as ==.
            return type.Equals(SceneMeta.Type.TOURNAMENT);
        }

        public static bool IsBuyCoins(this SceneMeta.Type type)
        {
            return type == SceneMeta.Type.BUY_COINS;
        }

        public static bool IsIntro(this SceneMeta.Type type)
        {
            return type == SceneMeta.Type.INTRO;
        }

        public static bool IsTransition(this SceneMeta.Type type)
        {
            return type == SceneMeta.Type.TRANSITION;
        }
        
        public static bool IsWheelOfFortune(this SceneMeta.Type type)
        {
            return type == SceneMeta.Type.WHEEL_OF_FORTUNE;
        }
        
        public static bool IsChestInfo(this SceneMeta.Type type)
        {
            return type.Equals(SceneMeta.Type.CHEST_INFO);
        }
        
        public static bool IsChest(this SceneMeta.Type type)
        {
            return type.Equals(SceneMeta.Type.CHEST);
        }
    }
}
