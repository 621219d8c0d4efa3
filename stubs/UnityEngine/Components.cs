// Stand-in for Unity's Camera, Renderer, SpriteRenderer, AudioSource, Animator and CanvasGroup (headless, for this project):
// they hold their values; AudioSource prints what it is asked to play, Animator records the state it is asked to play.
using System.Globalization;

namespace UnityEngine
{
    public enum CameraClearFlags { Skybox = 1, Color = 2 }

    /// <summary>
    /// This enum is empty here, while Unity's SpriteDrawMode has Simple (0), Sliced and Tiled.
    /// </summary>
    public enum SpriteDrawMode { }

    public enum SpriteMaskInteraction { None = 0, VisibleOutsideMask = 2 }

    public class Camera : Behaviour
    {
        public float aspect = 16f / 9f;
        public float orthographicSize = 5f;
        public Color backgroundColor = Color.black;
        public CameraClearFlags clearFlags = CameraClearFlags.Skybox;

        /// <summary>Orthographic projection onto the 16:9 screen (pixels from the bottom left).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            // The projection is always orthographic and ignores the camera's rotation. Unity uses
            // the camera's own projection, perspective included.
            Vector3 l_d = position - transform.position;
            float l_halfHeight = orthographicSize;
            float l_halfWidth = orthographicSize * aspect;
            return new Vector3((l_d.x / l_halfWidth + 1f) * 0.5f * Screen.width, (l_d.y / l_halfHeight + 1f) * 0.5f * Screen.height, l_d.z);
        }

        /// <summary>The first live camera tagged "MainCamera", else the first live camera.</summary>
        public static Camera main
        {
            // Falls back to the first live enabled camera when none is tagged MainCamera. In the
            // same case Unity returns null.
            get
            {
                Camera l_first = null;
                foreach (GameObject go in Engine.s_objects)
                {
                    if (!go.isLive) continue;
                    Camera c = go.GetComponent<Camera>();
                    if (c == null || !c.enabled) continue;
                    if (go.tag == "MainCamera") return c;
                    if (l_first == null) l_first = c;
                }
                return l_first;
            }
        }
    }

    public class Renderer : Component
    {
        Material m_material;

        public bool enabled = true;
        public int sortingOrder;

        /// <summary>As in the engine: the first read gives this renderer its own copy of the material.</summary>
        public Material material
        {
            get
            {
                if (m_material == null || m_material.m_owner != this)
                {
                    m_material = m_material == null ? new Material() : new Material(m_material);
                    m_material.m_owner = this;
                }
                return m_material;
            }
            set { m_material = value; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;
        public Vector2 size = new Vector2(1f, 1f);
        public SpriteDrawMode drawMode;
        public SpriteMaskInteraction maskInteraction;
    }

    public class AudioSource : Behaviour
    {
        bool m_playing;
        float m_startTime;

        public AudioClip clip;
        public float volume = 1f;
        public bool loop;

        public bool isPlaying
        {
            get
            {
                if (!m_playing) return false;
                if (!loop && clip != null && clip.length > 0f && Time.time - m_startTime >= clip.length) m_playing = false;
                return m_playing;
            }
        }

        public void Play()
        {
            m_playing = true;
            m_startTime = Time.time;
            Report(clip, volume);
        }

        public void Stop() { m_playing = false; }
        public void Pause() { m_playing = false; }
        public void UnPause() { if (clip != null) m_playing = true; }

        /// <summary>
        /// Only prints the clip and volume and ignores the position. Unity also creates a temporary
        /// object with an AudioSource at that point.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume = 1f) { Report(clip, volume); }

        static void Report(AudioClip clip, float volume)
        {
            string l_name = clip == null ? "null" : clip.name;
            Engine.Print("Audio: play " + l_name + " volume " + volume.ToString("0.###", CultureInfo.InvariantCulture));
        }
    }

    public struct AnimatorStateInfo
    {
        internal string m_name;

        public bool IsName(string name) { return m_name == name; }
    }

    public class Animator : Behaviour
    {
        /// <summary>The state last asked for by Play (recorded, not printed).</summary>
        public string lastState { get; private set; }

        public void Play(string stateName) { lastState = stateName; }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) { return new AnimatorStateInfo { m_name = lastState }; }
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1f;
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}
