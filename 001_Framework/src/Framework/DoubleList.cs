/*
 * Double-buffered queue: producers Push into the write queue under a lock, and ForEach swaps the
 * two queues under the same lock and then drains the old write queue. Items pushed while a drain
 * runs land in the other queue and wait for the next ForEach.
 */
using System.Collections.Generic;
using System.Threading;

namespace Framework
{
    public class DoubleList<T>
    {
        public delegate void OnEach(T _Data);
        Queue<T> m_ReadList = new Queue<T>();
        Queue<T> m_WriteList = new Queue<T>();
        object m_Lock = new object();

        /// <summary>
        /// Only the references are swapped, so the swap costs the same however many items are
        /// queued.
        /// </summary>
        void ChangePointer()
        {
            Monitor.Enter(m_Lock);
            var temp = m_ReadList;
            m_ReadList = m_WriteList;
            m_WriteList = temp;
            Monitor.Exit(m_Lock);
        }

        public void Push(T _Data)
        {
            // Push, AnyData and the swap lock one fixed object, so a push never reaches the queue
            // being drained.
            Monitor.Enter(m_Lock);
            m_WriteList.Enqueue(_Data);
            Monitor.Exit(m_Lock);
        }

        public bool AnyData()
        {
            Monitor.Enter(m_Lock);
            bool isAny = m_WriteList.Count > 0;
            Monitor.Exit(m_Lock);
            return isAny;
        }

        public void ForEach(OnEach _Func)
        {
            // When nothing was pushed, ForEach returns without swapping, so an empty call leaves
            // both queues as they are.
            if (!AnyData()) return;
            ChangePointer();
            while (m_ReadList.Count > 0)
            {
                _Func(m_ReadList.Dequeue());
            }
        }
    }
}
