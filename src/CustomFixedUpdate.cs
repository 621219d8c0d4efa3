using System;
using UnityEngine;

/// <summary>
/// Calls its action once per fixed step of game time, however long the render frames are.
/// </summary>
public class CustomFixedUpdate
{
    private float m_step;
    private float m_time;
    private Action<float> m_action;

    public CustomFixedUpdate(float p_step, Action<float> p_action)
    {
        m_step = p_step;
        m_action = p_action;
    }

    public void Update()
    {
        m_time += Time.deltaTime;
        while (m_time >= m_step)
        {
            m_time -= m_step;
            m_action(m_step);
        }
    }
}
