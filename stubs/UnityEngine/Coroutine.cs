// Stand-in for UnityEngine's YieldInstruction, Coroutine and WaitForSeconds (Unity 4 API).
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal bool done;
        // What the routine last yielded, and the earliest frame / time at which it may go on.
        internal object waitFor;
        internal int resumeFrame;
        internal float resumeTime;
        internal List<Coroutine> waiters = new List<Coroutine>();
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }
}
