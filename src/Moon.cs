/*
 * Sets the moon's y to the camera's orthographic half-height minus 3, keeping its x.
 */
using UnityEngine;

public class Moon : MonoBehaviour
{
    [SerializeField]
    private Camera m_camera;

    private void Start()
    {
        transform.position = new Vector3(transform.position.x, m_camera.orthographicSize - 3f);
    }

}
