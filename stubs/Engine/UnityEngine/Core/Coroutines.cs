// Stand-in for the Unity engine's coroutine types (outside code): the yield instructions that the frame loop
// understands, the Coroutine handle and AsyncOperation.
using System.Collections;

namespace UnityEngine
{
    public class YieldInstruction
    {
        internal virtual bool KeepWaiting()
        {
            return false;
        }
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        readonly float m_Until;

        /// <summary>
        /// The deadline is set at construction, so a reused instance stops waiting after its first
        /// deadline; Unity starts the wait anew each time it is yielded.
        /// </summary>
        public WaitForSeconds(float seconds)
        {
            m_Until = Time.time + seconds;
        }

        internal override bool KeepWaiting()
        {
            return Time.time < m_Until;
        }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction
    {
    }

    public sealed class WaitForFixedUpdate : YieldInstruction
    {
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour m_Owner;
        internal readonly System.Collections.Generic.Stack<IEnumerator> m_Stack = new System.Collections.Generic.Stack<IEnumerator>();
        internal object m_Waiting;
        internal int m_LastFrame;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        internal override bool KeepWaiting()
        {
            return !m_Done;
        }
    }

    public class AsyncOperation : YieldInstruction
    {
        internal bool m_IsDone;

        internal override bool KeepWaiting()
        {
            return !m_IsDone;
        }
    }
}
