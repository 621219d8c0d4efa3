/*
 * Level goal that lights up and completes the level when the player reaches it. checkCollision
 * triggers on the exit's own tile or the tile just to its right. It then enables the light,
 * particle and flame objects.
 */
using UnityEngine;
using System;

public class Exit : Entity
{
	[SerializeField]
	private SpriteRenderer m_alterLight;

	[SerializeField]
	private SpriteAnimation m_lightParticles;

	[SerializeField]
	private SpriteAnimation[] m_flameParticles;

	public override void initialize(GameController p_controller, int p_layer)
	{
		base.initialize(p_controller, p_layer);

		id = Entities.EXIT;
		team = Entity.PLAYER;

		// The light sorts one step behind the exit sprite and stays hidden until the finish.
		m_renderer.sortingOrder = 106;
		m_alterLight.sortingOrder = 105;
		m_alterLight.enabled = false;

		indestructible = true;
	}

	public override void checkCollision(bool init = false)
	{
		if(position.Equals(m_controller.player.position) || position.Equals(m_controller.player.position + Vector2.left))
		{
			playFinishAnimation();
			m_controller.levelComplete();
		}
	}

	private void playFinishAnimation()
	{
		m_alterLight.enabled = true;
		m_lightParticles.gameObject.SetActive(true);

		for (int i = 0; i < m_flameParticles.Length; i++) {
			
			GameObject l_fire = m_flameParticles[i].gameObject;
			SpriteRenderer l_fireRenderer = l_fire.GetComponent<SpriteRenderer>();

			l_fireRenderer.sortingOrder = m_renderer.sortingOrder + 1;
			l_fire.SetActive(true);
		}
	}
}
