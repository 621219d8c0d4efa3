/*
 * Flashes a sprite white by swapping materials, then restores the normal material after 0.1
 * seconds.
 */
using DG.Tweening;
using UnityEngine;

public class FlashWhiteEffect : MonoBehaviour
{
	public SpriteRenderer m_renderer;

	public Material m_normalMat;

	public Material m_whiteMat;

	public void flash()
	{
		m_renderer.material = m_whiteMat;
		DOVirtual.DelayedCall(0.1f, delegate
		{
			m_renderer.material = m_normalMat;
		});
	}
}
