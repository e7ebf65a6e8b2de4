// Stand-in helper shared by the plug-in stand-ins (not part of any real plug-in): raises the
// plug-ins' callbacks on a later frame of the engine loop, as the native SDKs do when they call back
// into the game. Engine.Reset drops the callbacks still waiting.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace UnityStubs.Plugins
{
    internal static class PluginLoop
    {
        static readonly List<KeyValuePair<int, Action>> s_Queue = new List<KeyValuePair<int, Action>>();
        static bool s_Hooked;

        /// <summary>Runs the action on the next frame's update (after the scripts' Update).</summary>
        public static void NextFrame(Action action)
        {
            lock (s_Queue)
            {
                if (!s_Hooked)
                {
                    Engine.OnUpdate += Run;
                    Engine.OnReset += () => { lock (s_Queue) s_Queue.Clear(); };
                    s_Hooked = true;
                }
                s_Queue.Add(new KeyValuePair<int, Action>(Time.frameCount, action));
            }
        }

        static void Run()
        {
            List<Action> due = new List<Action>();
            lock (s_Queue)
            {
                for (int i = 0; i < s_Queue.Count; i++)
                {
                    if (s_Queue[i].Key == Time.frameCount) continue;
                    due.Add(s_Queue[i].Value);
                    s_Queue.RemoveAt(i--);
                }
            }
            foreach (var action in due)
            {
                try { action(); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
