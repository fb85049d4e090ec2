// Stand-in for the Unity engine's built-in components: Camera, Canvas, CanvasGroup,
// AudioSource, Animator (with StateMachineBehaviour), ParticleSystem, renderers and colliders.
// Nothing is drawn, played, animated or simulated; each holds its values. Camera keeps the
// projection maths that the code reads back (world, viewport and screen points).
using System;

namespace UnityEngine
{
    public enum RenderMode
    {
        ScreenSpaceOverlay,
        ScreenSpaceCamera,
        WorldSpace
    }

    public sealed class Camera : Behaviour
    {
        private float m_FieldOfView = 60f;
        private float m_OrthographicSize = 5f;
        private bool m_Orthographic;

        // The scene's main camera; with no scene here, a blank one tagged MainCamera is made
        // the first time it is asked for.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in GameObject.FindGameObjectsWithTag("MainCamera"))
                {
                    Camera camera = go.GetComponent<Camera>();
                    if (camera != null && camera.enabled)
                    {
                        return camera;
                    }
                }
                GameObject made = new GameObject("Main Camera");
                made.tag = "MainCamera";
                Object.DontDestroyOnLoad(made);
                return made.AddComponent<Camera>();
            }
        }

        public float fieldOfView
        {
            get { return m_FieldOfView; }
            set { m_FieldOfView = value; }
        }

        public bool orthographic
        {
            get { return m_Orthographic; }
            set { m_Orthographic = value; }
        }

        public float orthographicSize
        {
            get { return m_OrthographicSize; }
            set { m_OrthographicSize = value; }
        }

        public float aspect
        {
            get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; }
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float halfHeight = m_Orthographic ? m_OrthographicSize : Math.Max(Math.Abs(local.z), 1e-6f) * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * aspect;
            return new Vector3(0.5f + local.x / (2f * halfWidth), 0.5f + local.y / (2f * halfHeight), local.z);
        }

        public Vector3 ViewportToWorldPoint(Vector3 position)
        {
            float halfHeight = m_Orthographic ? m_OrthographicSize : Math.Max(Math.Abs(position.z), 1e-6f) * Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
            float halfWidth = halfHeight * aspect;
            Vector3 local = new Vector3((position.x - 0.5f) * 2f * halfWidth, (position.y - 0.5f) * 2f * halfHeight, position.z);
            return transform.position + transform.rotation * local;
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 viewport = WorldToViewportPoint(position);
            return new Vector3(viewport.x * Screen.width, viewport.y * Screen.height, viewport.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float w = Screen.width == 0 ? 1f : Screen.width;
            float h = Screen.height == 0 ? 1f : Screen.height;
            return ViewportToWorldPoint(new Vector3(position.x / w, position.y / h, position.z));
        }
    }

    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public RenderMode renderMode { get; set; }
        public Camera worldCamera { get; set; }
        public int sortingOrder { get; set; }
        public float planeDistance { get; set; }
    }

    public sealed class CanvasGroup : Behaviour
    {
        private float m_Alpha = 1f;
        private bool m_Interactable = true;
        private bool m_BlocksRaycasts = true;

        public float alpha
        {
            get { return m_Alpha; }
            set { m_Alpha = Mathf.Clamp01(value); }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public bool blocksRaycasts
        {
            get { return m_BlocksRaycasts; }
            set { m_BlocksRaycasts = value; }
        }
    }

    public sealed class AudioSource : Behaviour
    {
        private float m_Volume = 1f;

        public AudioClip clip { get; set; }
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool isPlaying { get; private set; }

        public float volume
        {
            get { return m_Volume; }
            set { m_Volume = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// isPlaying stays true after Play until Stop is called, because no clip here ever runs to
        /// its end, unlike Unity, where it turns false when the clip finishes.
        /// </summary>
        public void Play()
        {
            isPlaying = (object)clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip clip)
        {
        }
    }

    public struct AnimatorStateInfo
    {
    }

    public sealed class Animator : Behaviour
    {
        private float m_Speed = 1f;

        public float speed
        {
            get { return m_Speed; }
            set { m_Speed = value; }
        }

        public static int StringToHash(string name)
        {
            // FNV-1a over the UTF-16 characters: a stable id for a name.
            unchecked
            {
                int hash = (int)2166136261;
                foreach (char c in name ?? string.Empty)
                {
                    hash = (hash ^ c) * 16777619;
                }
                return hash;
            }
        }

        public void SetTrigger(string name)
        {
        }

        public void SetTrigger(int id)
        {
        }

        public void SetInteger(int id, int value)
        {
        }

        public void Play(string stateName)
        {
        }

        public void Play(string stateName, int layer, float normalizedTime)
        {
        }

        public void StopPlayback()
        {
        }
    }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }

    public sealed class ParticleSystem : Component
    {
        private EmissionModule m_Emission = new EmissionModule();

        public bool isPlaying { get; private set; }
        /// <summary>
        /// This always reports 0, unlike Unity, which gives the system's configured duration.
        /// </summary>
        public float duration { get { return 0f; } }
        public float time { get; set; }

        public EmissionModule emission
        {
            get { return m_Emission; }
        }

        public void Play()
        {
            isPlaying = true;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        /// <summary>
        /// withChildren is ignored and only this system's flag is cleared, unlike Unity, which also
        /// stops child systems when it is true.
        /// </summary>
        public void Stop(bool withChildren)
        {
            isPlaying = false;
        }

        public void Simulate(float t)
        {
            time = t;
        }

        public struct MinMaxCurve
        {
            public float constantMax { get; set; }
        }

        // Holds its values in a shared box, as the engine's module is a view on the system.
        public struct EmissionModule
        {
            private Box m_Box;

            private sealed class Box
            {
                public MinMaxCurve Rate;
            }

            public MinMaxCurve rate
            {
                get { return m_Box == null ? new MinMaxCurve() : m_Box.Rate; }
                set
                {
                    if (m_Box == null)
                    {
                        m_Box = new Box();
                    }
                    m_Box.Rate = value;
                }
            }
        }
    }

    public class Renderer : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public int sortingLayerID { get; set; }
        public int sortingOrder { get; set; }
        public Material material { get; set; }
    }

    public sealed class SpriteRenderer : Renderer
    {
        private Color m_Color = Color.white;

        public Sprite sprite { get; set; }

        public Color color
        {
            get { return m_Color; }
            set { m_Color = value; }
        }
    }

    public sealed class MeshRenderer : Renderer
    {
    }

    public sealed class MeshFilter : Component
    {
        private Mesh m_Mesh;

        public Mesh mesh
        {
            get
            {
                if ((object)m_Mesh == null)
                {
                    m_Mesh = (Mesh)Placeholders.BlankAsset(typeof(Mesh), name);
                }
                return m_Mesh;
            }
            set { m_Mesh = value; }
        }
    }

    public class Collider : Component
    {
        private bool m_Enabled = true;

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }
    }

    public sealed class BoxCollider : Collider
    {
    }
}
