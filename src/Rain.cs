/*
 * Animates rain by scrolling the sprite material's texture offset at m_speed units per second.
 * Each axis is wrapped to a fraction of one tile, and the offset is reset when the component is
 * disabled.
 */
using UnityEngine;

public class Rain : MonoBehaviour {
    [SerializeField]
    private Vector2 m_speed;
    private Vector2 m_offset;
    private SpriteRenderer m_renderer;

    // Use this for initialization
    void Start () {
        m_renderer = GetComponent<SpriteRenderer>();
	    m_renderer.material.mainTextureOffset = Vector2.zero;
    }
	
	// Update is called once per frame
	void Update () {
	    m_offset += m_speed * Time.deltaTime;
	    m_renderer.material.mainTextureOffset = new Vector2(m_offset.x % 1, m_offset.y % 1);
	}

    void OnDisable() {
        m_renderer.material.mainTextureOffset = Vector2.zero;
    }
}
