// Stand-in for Unity's Transform and RectTransform (headless, for this project).
// World position = parent's world position + local position; rotation and scale are plain stored values.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component, IEnumerable
    {
        internal Transform m_parent;
        internal List<Transform> m_children = new List<Transform>();

        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Vector3 localEulerAngles;

        internal void CopyFrom(Transform other)
        {
            m_parent = other.m_parent;
            m_children = other.m_children;
            foreach (Transform c in m_children) c.m_parent = this;
            if (m_parent != null) m_parent.m_children[m_parent.m_children.IndexOf(other)] = this;
            localPosition = other.localPosition;
            localScale = other.localScale;
            localEulerAngles = other.localEulerAngles;
        }

        public Vector3 position
        {
            get { return m_parent == null ? localPosition : m_parent.position + localPosition; }
            set { localPosition = m_parent == null ? value : value - m_parent.position; }
        }

        public Vector3 eulerAngles
        {
            // Parent and local angles are added per axis here; Unity composes the two rotations as
            // quaternions, so results differ once more than one axis turns.
            get { return m_parent == null ? localEulerAngles : m_parent.eulerAngles + localEulerAngles; }
            set { localEulerAngles = m_parent == null ? value : value - m_parent.eulerAngles; }
        }

        public Transform parent { get { return m_parent; } }

        public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }

        public int childCount { get { return m_children.Count; } }

        public Transform GetChild(int index) { return m_children[index]; }

        // Direct child by name; "a/b" walks a path.
        public Transform Find(string n)
        {
            Transform l_current = this;
            foreach (string l_part in n.Split('/'))
            {
                Transform l_next = null;
                foreach (Transform c in l_current.m_children)
                    if (c.name == l_part) { l_next = c; break; }
                if (l_next == null) return null;
                l_current = l_next;
            }
            return l_current;
        }

        public void SetParent(Transform p) { SetParent(p, true); }

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p != null && p.m_destroyed) p = null;
            if (m_parent == p) return;
            Vector3 l_world = position;
            Vector3 l_euler = eulerAngles;
            string l_scene = root.gameObject.m_scene;
            if (m_parent != null) m_parent.m_children.Remove(this);
            m_parent = p;
            if (p != null) p.m_children.Add(this);
            else gameObject.m_scene = l_scene;
            if (worldPositionStays)
            {
                position = l_world;
                eulerAngles = l_euler;
            }
            Life.Refresh(gameObject);
        }

        public IEnumerator GetEnumerator() { return new List<Transform>(m_children).GetEnumerator(); }
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }
}
