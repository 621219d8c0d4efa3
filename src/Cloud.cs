/*
 * Cloud strip that spans the level width plus one tile on each side and sits 2.5 units above the
 * camera. initialize caches the map and camera and sizes the sprite. move repositions the strip
 * and sets its texture offset from the controller's turnFrames. undo leaves a fading copy of the
 * current sprite.
 */
using UnityEngine;
using DG.Tweening;

public class Cloud : MonoBehaviour
{
	private float m_pixelSize;
	private SpriteRenderer m_renderer;
	private float m_targetPosition;

	private GameController m_controller;
	private MapController m_map;
	private Camera m_cam;

	public void initialize(GameController p_controller)
	{
		m_controller = p_controller;

		m_renderer = GetComponent<SpriteRenderer>();
		// One texel in UV units; e.g. a 64-pixel texture at turnFrames 8 gives an offset of -0.25.
		m_pixelSize = 1f / m_renderer.sprite.texture.width;
		m_renderer.material.mainTextureOffset = Vector2.zero;

		m_map = m_controller.map;
		m_cam = m_controller.cam;

		calculateSize();
	}

	public void undo()
	{
		if(gameObject.activeInHierarchy)
		{
			string l_name = string.Format("undo_{0}", name);

			GameObject l_ghost = new GameObject(l_name, typeof(SpriteRenderer));
			
			l_ghost.transform.position = m_renderer.transform.position;
			l_ghost.transform.localScale = transform.localScale;

			SpriteRenderer l_ghostRenderer = l_ghost.GetComponent<SpriteRenderer>();
			l_ghostRenderer.sprite = m_renderer.sprite;
			l_ghostRenderer.drawMode = m_renderer.drawMode;
			l_ghostRenderer.size = m_renderer.size;

			l_ghostRenderer.material = m_renderer.material;
			l_ghostRenderer.material.mainTextureOffset = m_renderer.material.mainTextureOffset;

			l_ghostRenderer.sortingOrder = m_renderer.sortingOrder + 1;
		
			l_ghostRenderer.material.DOFade(0.0f, GameController.UNDO_GHOST_FADE_DURATION).OnComplete(
			() => {
				Destroy(l_ghost);
			});
		}
	}

	public void move()
	{
		updatePosition();
		m_renderer.material.mainTextureOffset = new Vector2(-m_pixelSize * 2f * m_controller.turnFrames, 0f);
	}

	public void calculateSize()
	{
		m_renderer.size = new Vector2(m_map.level.width + 2, m_renderer.size.y);
	}

	public void updatePosition()
	{
		// Centres the strip over tiles 0 to width - 1, e.g. x 4.5 for a 10-wide level.
		transform.position = new Vector2((m_map.level.width * 0.5f) - 0.5f, m_cam.transform.position.y + 2.5f);
	}
}
