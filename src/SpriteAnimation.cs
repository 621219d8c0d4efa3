using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Frame animator: plays one named clip at a time on the SpriteRenderer of its object, advancing
/// with game time. Play restarts the clip; a clip without loop holds its last frame. The end
/// callback runs once, when the clip has played through.
/// </summary>
public class SpriteAnimation : MonoBehaviour
{
    public List<SpriteAnimationData> m_animations = new List<SpriteAnimationData>();

    /// <summary>
    /// The frame the next Play starts on (callers set it, play, and set it back to 0).
    /// </summary>
    public int playFrom;

    private static List<string> s_missing = new List<string>();

    private SpriteAnimationData m_current;
    private string m_currentName = string.Empty;
    private int m_start;
    private int m_frame;
    private float m_time;
    private Action<SpriteAnimation, SpriteAnimationData> m_onEnd;
    private Action<SpriteAnimation, SpriteAnimationData, int, Sprite> m_onKeyFrame;

    public string currentAnimationName
    {
        get { return m_currentName; }
    }

    public void Play(string p_name)
    {
        m_onEnd = null;
        m_onKeyFrame = null;
        m_currentName = p_name;
        m_current = m_animations.Find(l_clip => l_clip.name == p_name);
        if (m_current == null && !s_missing.Contains(p_name))
        {
            s_missing.Add(p_name);
            Debug.LogWarningFormat("{0} has no animation {1}", name, p_name);
        }
        m_start = playFrom;
        m_time = 0f;
        showFrame(m_start);
    }

    public void PlayWithCallBack(string p_name, Action<SpriteAnimation, SpriteAnimationData> p_onEnd)
    {
        Play(p_name);
        m_onEnd = p_onEnd;
    }

    public void PlayWithOnKeyFrameEvent(string p_name, Action<SpriteAnimation, SpriteAnimationData, int, Sprite> p_onKeyFrame)
    {
        Play(p_name);
        m_onKeyFrame = p_onKeyFrame;
        if (frameCount() > 0)
        {
            m_onKeyFrame(this, m_current, frameIndex(), m_current.frames[frameIndex()]);
        }
    }

    /// <summary>
    /// Seconds the current clip takes from its first frame to its end.
    /// </summary>
    public float GetCurrentAnimationLength()
    {
        return frameCount() / getFps();
    }

    private void Update()
    {
        SpriteAnimationData l_clip = m_current;
        // A missing or empty clip ends at once, so whoever waits on its end still goes on.
        if (frameCount() > 0)
        {
            m_time += Time.deltaTime;
            float l_at = m_start + m_time * getFps();
            float l_last = l_clip.loop ? l_at : Mathf.Min(l_at, frameCount() - 1);
            // Every frame passed is shown in turn, so no key frame is skipped on a long step.
            while (m_current == l_clip && m_frame + 1 <= l_last)
            {
                showFrame(m_frame + 1);
                if (m_onKeyFrame != null)
                {
                    m_onKeyFrame(this, l_clip, frameIndex(), l_clip.frames[frameIndex()]);
                }
            }
            if (m_current != l_clip || l_at < frameCount())
            {
                return;
            }
        }
        Action<SpriteAnimation, SpriteAnimationData> l_onEnd = m_onEnd;
        m_onEnd = null;
        if (l_onEnd != null)
        {
            l_onEnd(this, l_clip);
        }
    }

    private void showFrame(int p_frame)
    {
        m_frame = p_frame;
        SpriteRenderer l_renderer = GetComponent<SpriteRenderer>();
        if (frameCount() > 0 && l_renderer != null)
        {
            l_renderer.sprite = m_current.frames[frameIndex()];
        }
    }

    /// <summary>
    /// Looping clips wrap round; the others hold their last frame.
    /// </summary>
    private int frameIndex()
    {
        return m_current.loop ? m_frame % frameCount() : Mathf.Min(m_frame, frameCount() - 1);
    }

    private int frameCount()
    {
        return (m_current == null || m_current.frames == null) ? 0 : m_current.frames.Length;
    }

    private float getFps()
    {
        return (m_current == null || m_current.fps <= 0f) ? 30f : m_current.fps;
    }
}
