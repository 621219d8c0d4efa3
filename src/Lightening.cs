/*
 * A background lightning effect timed by frames. update, a plain method that Unity doesn't call
 * itself, counts down 600 calls. strike then flashes the camera background white and black twice,
 * one frame time per step, plays the strike animation and restarts the count.
 */
using UnityEngine;
using DG.Tweening;

public class Lightening : MonoBehaviour {

	public const int STRIKE_DELAY = 600;
    private int m_delay;
    private SpriteAnimation m_animator;
    private Camera m_cam;

    public Lightening(){

    }

    public void initialize(GameController p_controller){
        m_delay = STRIKE_DELAY;
        m_animator = GetComponent<SpriteAnimation> ();
        m_cam = p_controller.cam;

        setupPosition ();
    }

    void setupPosition(){

        // Sits 7.5 × 0.0625 = 0.46875 units above the camera's orthographic half-height, at z 10.
        transform.localPosition = new Vector3(0, m_cam.orthographicSize + 7.5f * 0.0625f, 10f);
    }

	public void update () {
        m_delay --;

        if(m_delay <= 0){
            strike ();
        }
	}

    public void strike(){
      SingletonBehaviour<AudioManager>.Instance.play("Gameplay/LighteningStrike");
      Sequence seq = DOTween.Sequence ();
      seq.Append (m_cam.DOColor (Color.white, GameController.FRAME_TIME).SetEase(Ease.Flash)); 
      seq.Append (m_cam.DOColor (Color.black, GameController.FRAME_TIME).SetEase(Ease.Flash));
      seq.Append (m_cam.DOColor (Color.white, GameController.FRAME_TIME).SetEase(Ease.Flash));
      seq.Append (m_cam.DOColor (Color.black, GameController.FRAME_TIME).SetEase(Ease.Flash));

      m_animator.Play ("STRIKE");
      m_delay = STRIKE_DELAY;
    }
}
