using System;
using UnityEngine;

/// <summary>
/// One clip of a SpriteAnimation: its frames shown at fps, looping or holding the last frame.
/// </summary>
[Serializable]
public class SpriteAnimationData
{
    public string name;
    public Sprite[] frames;
    public float fps = 30;
    public bool loop;
}
