/*
 * Scrolls the sprite's texture left by 12 texels per second, frame-rate independent through
 * Time.deltaTime.
 */
using UnityEngine;

public class CloudGUI : MonoBehaviour
{
	public const float PIXELS_PER_FRAME = 12f;
	private float m_pixelSize;
	private SpriteRenderer m_renderer;

	private void Start()
	{
		m_renderer = GetComponent<SpriteRenderer>();
		m_pixelSize = 1f / m_renderer.sprite.texture.width;
		m_renderer.material.mainTextureOffset = Vector2.zero;
	}

	private void Update()
	{
		move();
	}

	public void move()
	{
		// The offset accumulates instead of being derived from turns.
		m_renderer.material.mainTextureOffset += new Vector2(-m_pixelSize * PIXELS_PER_FRAME * Time.deltaTime, 0f);
	}
}
