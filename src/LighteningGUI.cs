/*
 * A time-based lightning effect run by Unity's Start and Update. It uses the main camera and
 * counts down 24 seconds of deltaTime. It then flashes the camera background white and black
 * twice, plays the strike animation and resets the timer.
 */
using UnityEngine;
using DG.Tweening;

public class LighteningGUI : MonoBehaviour
{
	public const float STRIKE_DELAY = 24;
	private float m_delay;
	private SpriteAnimation m_animator;
	private Camera m_cam;

	// Use this for initialization
	public void Start()
	{
		m_delay = STRIKE_DELAY;
		m_animator = GetComponent<SpriteAnimation>();
		m_cam = Camera.main;

		setupPosition();
	}

	void setupPosition()
	{
		// Height scales with the object. Example: with half-height 5 and scale 1, y = (5 + 25 ×
		// 0.0625) × 1 = 6.5625.
		transform.localPosition = new Vector3(0, (m_cam.orthographicSize + 25f * 0.0625f) * transform.localScale.y, 10f);
	}

	// Update is called once per frame
	public void Update()
	{
		m_delay -= Time.deltaTime;

		if (m_delay <= 0.0f)
		{
			strike();
		}
	}

	public void strike()
	{
		SingletonBehaviour<AudioManager>.Instance.play("Gameplay/LighteningStrike");
		Sequence seq = DOTween.Sequence();
		seq.Append(m_cam.DOColor(Color.white, GameController.FRAME_TIME).SetEase(Ease.Flash));
		seq.Append(m_cam.DOColor(Color.black, GameController.FRAME_TIME).SetEase(Ease.Flash));
		seq.Append(m_cam.DOColor(Color.white, GameController.FRAME_TIME).SetEase(Ease.Flash));
		seq.Append(m_cam.DOColor(Color.black, GameController.FRAME_TIME).SetEase(Ease.Flash));

		m_animator.Play("STRIKE");
		m_delay = STRIKE_DELAY;
	}

}
