/*
 * Pulses a sprite's alpha forever. With the defaults it fades from 1 to 0.5 over 9×0.04 = 0.36 s
 * and back over 7×0.04 = 0.28 s, making a 16-frame loop.
 */
using DG.Tweening;
using UnityEngine;

public class Glow : MonoBehaviour
{
	public const float FRAME_TIME = 0.04f;

	public float totalFrames = 16f;

	public float midFrame = 9f;

	public float toAlphaValue = 0.5f;

	public float fromAlphaValue = 1f;

	private SpriteRenderer m_renderer;

	private void Start()
	{
		m_renderer = GetComponent<SpriteRenderer>();
		m_renderer.color = new Color(1f, 1f, 1f, fromAlphaValue);
		Sequence s = DOTween.Sequence();
		s.Append(m_renderer.DOFade(toAlphaValue, midFrame * FRAME_TIME));
		s.Append(m_renderer.DOFade(fromAlphaValue, (totalFrames - midFrame) * FRAME_TIME));
		s.SetLoops(-1);
	}
}
