// Stand-in for the BeauRoutine library, which no registry here serves: a small working
// replacement written from its callers in src/ (calls deferred to the next frame). In Unity the
// engine's frame loop drives it; here the host calls Routine.RunFrame once a frame.
using System;
using System.Collections.Generic;

namespace BeauRoutine
{
    public struct Routine
    {
        private static readonly List<KeyValuePair<uint, Action>> s_Pending = new List<KeyValuePair<uint, Action>>();
        private static uint s_LastId;

        // Zero is the default handle, which never runs anything.
        private readonly uint m_Id;

        private Routine(uint inId)
        {
            m_Id = inId;
        }

        /// <summary>
        /// Runs the call at the next frame, not at once.
        /// </summary>
        public static Routine StartCall(Action inCall)
        {
            Routine routine = new Routine(++s_LastId);
            s_Pending.Add(new KeyValuePair<uint, Action>(routine.m_Id, inCall));
            return routine;
        }

        /// <summary>
        /// True while the call is pending.
        /// </summary>
        public static implicit operator bool(Routine inRoutine)
        {
            uint id = inRoutine.m_Id;
            return s_Pending.Exists(entry => entry.Key == id);
        }

        public void Stop()
        {
            uint id = m_Id;
            s_Pending.RemoveAll(entry => entry.Key == id);
        }

        /// <summary>
        /// Runs every call started before this frame; calls started meanwhile wait for the next.
        /// </summary>
        public static void RunFrame()
        {
            KeyValuePair<uint, Action>[] calls = s_Pending.ToArray();
            s_Pending.Clear();
            foreach (KeyValuePair<uint, Action> call in calls)
                call.Value();
        }
    }
}
