/*
 * A physics-layer reflector tile whose sprite is rotated to one of four diagonal facings and which
 * can play a one-off hit effect with sound at its position.
 */
using UnityEngine;

public class ReflectorMC : Entity
{
    /// <summary>
    /// Each constant maps to a sprite rotation in applyReflectDirection: 0 to 0°, 1 to 270°, 2 to
    /// 180° and 3 to 90°; any other value leaves the rotation as it was.
    /// </summary>
    public const int REFLECT_UP_RIGHT = 0;
    public const int REFLECT_UP_LEFT = 3;
    public const int REFLECT_DOWN_RIGHT = 1;
    public const int REFLECT_DOWN_LEFT = 2;

    public SpriteAnimation m_reflectEffect;
    protected int m_reflectDirection;

    public int reflectDirection { get { return m_reflectDirection; } }

    public override void initialize(GameController p_controller, int p_layer)
    {
        base.initialize(p_controller, p_layer);
        id = 0xC000;
        layer = MapController.PHYSICS_LAYER;
        // Random.Range with ints excludes 15, so each reflector starts its idle clip at a frame
        // from 0 to 14 and reflectors do not animate in step.
        m_animator.playFrom = UnityEngine.Random.Range(0,15);
        m_animator.Play("idle");
        m_animator.playFrom = 0;
    }

    public void setReflectDirection(int p_reflectDirection)
    {
        m_reflectDirection = p_reflectDirection;
        applyReflectDirection();
    }

    public void applyReflectDirection()
    {
        if (m_reflectDirection == REFLECT_UP_RIGHT)
            m_renderer.transform.eulerAngles = new Vector3(0, 0, 0);
        else if (m_reflectDirection == REFLECT_DOWN_RIGHT)
            m_renderer.transform.eulerAngles = new Vector3(0, 0, 270);
        else if (m_reflectDirection == REFLECT_DOWN_LEFT)
            m_renderer.transform.eulerAngles = new Vector3(0, 0, 180);
        else if (m_reflectDirection == REFLECT_UP_LEFT)
            m_renderer.transform.eulerAngles = new Vector3(0, 0, 90);
    }

    public void playHitEffect()
    {
        GameObject effect = Object.Instantiate(m_reflectEffect.gameObject);
        effect.transform.position = position;
        SpriteAnimation anim = effect.GetComponent<SpriteAnimation>();
        anim.Play("explode");
        SingletonBehaviour<AudioManager>.Instance.playDistanceSound("reflector", m_controller.player.position, position, 0);
        // The effect copy is destroyed once its clip length has elapsed.
        Object.Destroy(effect, anim.GetCurrentAnimationLength());
    }
}
