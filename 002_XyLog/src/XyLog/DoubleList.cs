using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace XyLog
{
    // 数据缓存器
    public class DoubleList<T>
    {
        public delegate void OnEach(T _Data);
        /// <summary>
        /// Producers take the lock to push. The consumer swaps the two queues under the same lock
        /// and then drains the one that was written to.
        /// </summary>
        private Queue<T> m_ReadList = new Queue<T>();       // 读写双列表
        private Queue<T> m_WriteList = new Queue<T>();
        private object m_Lock = new object();

        private void ChangePointer()
        {
            System.Threading.Monitor.Enter(m_Lock);
            Queue<T> Temp = m_ReadList;
            m_ReadList = m_WriteList;
            m_WriteList = Temp;
            System.Threading.Monitor.Exit(m_Lock);
        }
        public void Push(T _Data)
        {
            System.Threading.Monitor.Enter(m_Lock);        // 锁住写缓冲，当被占用时Push调用被阻塞直到锁被释放。
            m_WriteList.Enqueue(_Data);
            System.Threading.Monitor.Exit(m_Lock);      
        }

        public bool AnyData()
        {
            System.Threading.Monitor.Enter(m_Lock);     
            bool IsAny = m_WriteList.Count > 0;
            System.Threading.Monitor.Exit(m_Lock);        
            return IsAny;
        }

        /// <summary>
        /// _Func is called once per pushed item, oldest first. When nothing was pushed it returns
        /// at once.
        /// </summary>
        public void ForEach(OnEach _Func)
        {
            if (!AnyData()) return;

            ChangePointer();
            while (m_ReadList.Count > 0)
                _Func(m_ReadList.Dequeue());
        }
    }
}
