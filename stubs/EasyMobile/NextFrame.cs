// Stand-in for EasyMobile's asynchronous answers (headless, for this project): runs a service's
// answer on the next frame, as the real services answer later rather than inside the call.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace EasyMobile
{
    static class NextFrame
    {
        static readonly List<KeyValuePair<int, Action>> s_pending = new List<KeyValuePair<int, Action>>();

        static NextFrame() { Engine.Resetting += () => s_pending.Clear(); }

        public static void Run(Action p_action)
        {
            s_pending.Add(new KeyValuePair<int, Action>(Engine.FrameCount, p_action));
            Engine.Ticked -= tick;
            Engine.Ticked += tick;
        }

        static void tick(float dt)
        {
            foreach (var l_entry in s_pending.ToArray())
            {
                if (l_entry.Key >= Engine.FrameCount) continue;
                s_pending.Remove(l_entry);
                l_entry.Value();
            }
        }
    }
}
