/*
 * Static helpers that move between the tournament, lobby and private game scenes. Tournament and
 * lobby open through the animated coin transition. The game scene is set directly on the camera,
 * with a coroutine that places the camera at the scene's stored transform in one step.
 */
using net.fendenor.ginrummy.director;
using System.Collections;
using UnityEngine;
namespace net.fendenor.ginrummy.tournament {
    public class TournamentSceneManager {
        public static void ChangeSceneToTournament () {
            // Skipping when the top scene is already the tournament or a transition keeps repeated
            // calls from stacking transitions.
            if (GinCamera.GetTopScene ().IsTournament () ||
                GinCamera.GetTopScene ().IsTransition ()) {
                return;
            }
            AnimatedSceneTransition.OpenScene (global::net.fendenor.ginrummy.director.SceneMeta.Type.TOURNAMENT, null, TransitionType.Coins, null);
        }
        public static void ChangeSceneToLobby (string reason = null) {
            AnimatedSceneTransition.OpenScene (global::net.fendenor.ginrummy.director.SceneMeta.Type.LOBBY, null, TransitionType.Coins, reason);
        }
        public static void ChangeSceneToGame () {
            GinCamera.SetScene (global::net.fendenor.ginrummy.director.SceneMeta.Type.PRIVATE_GAME, null, TournamentToGameTranslation);
        }
        /// <summary>
        /// Returns at once when the camera already matches. Otherwise it applies the rotation,
        /// position and field of view only when the scene defines them, and it always applies both
        /// orthographic settings.
        /// </summary>
        private static IEnumerator TournamentToGameTranslation (Camera directorCam, global::net.fendenor.ginrummy.director.SceneMeta sceneMeta) {
            if (sceneMeta.IsTransformEquals (directorCam)) {
                yield break;
            }
            if (sceneMeta.rotation != null) {
                directorCam.transform.eulerAngles = sceneMeta.rotation.Value;
            }
            if (sceneMeta.position != null) {
                directorCam.transform.position = sceneMeta.position.Value;
            }
            if (sceneMeta.fov != null) {
                directorCam.fieldOfView = sceneMeta.fov.Value;
            }
            directorCam.orthographic = sceneMeta.isOrtographic;
            directorCam.orthographicSize = sceneMeta.ortographicSize;
        }
    }
}
