// Stand-in for ProCamera2D (Com.LuisPedroFonseca.ProCamera2D) (headless, for this project): the
// camera centre follows its target every frame, clamped within its numeric boundaries.
using UnityEngine;

namespace Com.LuisPedroFonseca.ProCamera2D
{
    public class ProCamera2D : MonoBehaviour
    {
        public static ProCamera2D Instance;

        Transform m_target;
        Vector2 m_offset;

        void Awake() { Instance = this; }

        public void AddCameraTarget(Transform targetTransform, float targetInfluenceH = 1, float targetInfluenceV = 1, float duration = 0, Vector2 targetOffset = default(Vector2))
        {
            Engine.Print("ProCamera2D: target " + targetTransform.name);
            // Keeps just this one target, ignoring influences and duration, and follow snaps to it
            // each frame, whereas ProCamera2D adds to a list of weighted targets and follows
            // smoothly.
            m_target = targetTransform;
            m_offset = targetOffset;
        }

        public void CenterOnTargets() { follow(); }

        public void MoveCameraInstantlyToPosition(Vector2 cameraPos)
        {
            transform.position = new Vector3(cameraPos.x, cameraPos.y, transform.position.z);
        }

        void Update() { follow(); }

        void follow()
        {
            if (m_target == null) return;
            Vector3 l_position = m_target.position;
            float l_x = l_position.x + m_offset.x, l_y = l_position.y + m_offset.y;
            ProCamera2DNumericBoundaries l_bounds = GetComponent<ProCamera2DNumericBoundaries>();
            if (l_bounds != null)
            {
                if (l_bounds.LeftBoundary < l_bounds.RightBoundary) l_x = Mathf.Clamp(l_x, l_bounds.LeftBoundary, l_bounds.RightBoundary);
                if (l_bounds.BottomBoundary < l_bounds.TopBoundary) l_y = Mathf.Clamp(l_y, l_bounds.BottomBoundary, l_bounds.TopBoundary);
            }
            transform.position = new Vector3(l_x, l_y, transform.position.z);
        }
    }

    public class ProCamera2DNumericBoundaries : MonoBehaviour
    {
        public float TopBoundary, BottomBoundary, LeftBoundary, RightBoundary;
    }
}
