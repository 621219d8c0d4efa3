// Stand-in for Unity's asset types and Resources (headless, for this project): blank placeholders with a name and a size;
// Resources.Load returns what the host registered at a path.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Texture2D : Object
    {
        public int width;
        public int height;

        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // The pivot is ignored in this stub, whereas Unity stores it on the sprite.
            return new Sprite { texture = texture, rect = rect, name = texture.name };
        }
    }

    public class Material : Object
    {
        internal Renderer m_owner;

        public Color color = Color.white;
        public Vector2 mainTextureOffset;

        public Material() { }

        /// <summary>
        /// Copies only the name, colour and texture offset, whereas Unity's copy constructor copies
        /// every property of the source material.
        /// </summary>
        public Material(Material source)
        {
            name = source.name;
            color = source.color;
            mainTextureOffset = source.mainTextureOffset;
        }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }

        public TextAsset(string text) { this.text = text; }
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, length = frequency > 0 ? (float)lengthSamples / frequency : 0f };
        }
    }

    public static class Resources
    {
        internal static readonly Dictionary<string, Object> s_prefabs = new Dictionary<string, Object>();

        /// <summary>Host-facing: makes prefab (and everything under it) an asset loadable at path.</summary>
        public static void Register(string path, Object prefab)
        {
            s_prefabs[path] = prefab;
            GameObject l_go = prefab is GameObject g ? g : (prefab as Component)?.gameObject;
            if (l_go == null) return;
            GameObject l_root = l_go.transform.root.gameObject;
            if (l_root.m_isAsset) return;
            l_root.m_isAsset = true;
            Life.Refresh(l_root);
        }

        public static T Load<T>(string path) where T : Object
        {
            Object l_found;
            if (!s_prefabs.TryGetValue(path, out l_found)) return null;
            if (l_found is T t) return t;
            GameObject l_go = l_found is GameObject g ? g : (l_found as Component)?.gameObject;
            if (l_go != null && typeof(T) == typeof(GameObject)) return l_go as T;
            if (l_go != null && typeof(Component).IsAssignableFrom(typeof(T))) return l_go.GetComponent<T>();
            return null;
        }

        /// <summary>
        /// Finishes at once and frees nothing here, whereas Unity's unload runs over later frames.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { isDone = true }; }
    }
}
