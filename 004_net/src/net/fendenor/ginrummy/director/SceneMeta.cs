/*
 * Describes one scene entry: the Unity scene it lives in, the camera pose and projection to move
 * to, atlas names to free on unload, loading widget and anti-aliasing choices, and a check whether
 * the camera already sits at the pose.
 */
using UnityEngine;

namespace net.fendenor.ginrummy.director
{
    public class SceneMeta
    {
        public enum Type
        {
            NONE,
            INTRO,
            LOBBY,
            PUBLIC_GAME,
            PRIVATE_GAME,
            INBOX,
            BUY_COINS,
            PUBLIC_MELD,
            PRIVATE_MELD,
            WHEEL_OF_FORTUNE,
            TRANSITION,
            SETTINGS,
            TOURNAMENT,
            CHEST_INFO,
            CHEST,
        }

        public Type type;
        public string scene;
        /// <summary>
        /// A null position, rotation or fov means the camera keeps that part of its pose;
        /// IsTransformEquals ignores the field too.
        /// </summary>
        public Vector3? position; 
        public Vector3? rotation;
        public float? fov;
        public float duration;
        public string[] resources;
        /// <summary>
        /// Defaults to true, so an entry shows the loading widget unless it sets this to false.
        /// </summary>
        public bool loading = true;
        public bool isTransitionScene;
        public bool isOrtographic;
        public float ortographicSize;
        public bool doNotChangeProjection;
        public int antiAliasingLevel;

        public bool IsTransformEquals(Camera camera)
        {
            // Unity's Vector3 == tolerates tiny differences. eulerAngles is reported in the 0–360
            // range, so a rotation must be written in that range to match.
            if (position != null && position.Value != camera.transform.position)
            {
                return false;
            }
            if (rotation != null && rotation.Value != camera.transform.eulerAngles)
            {
                return false;
            }
            if (fov != null && !Mathf.Approximately(fov.Value, camera.fieldOfView))
            {
                return false;
            }

            return true;
        }
    }
}
