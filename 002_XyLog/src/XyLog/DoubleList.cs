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
        /// Producers lock the write queue to push. The consumer swaps the two queues and then
        /// drains the one that was written to.
        /// </summary>
        private Queue<T> m_ReadList = new Queue<T>();       // 读写双列表
        private Queue<T> m_WriteList = new Queue<T>();

        private void ChangePointer()
        {
            Queue<T> Temp = m_ReadList;
            m_ReadList = m_WriteList;
            m_WriteList = Temp;
        }
        public void Push(T _Data)
        {
            System.Threading.Monitor.Enter(m_WriteList);        // 锁住写缓冲，当被占用时Push调用被阻塞直到锁被释放。
            m_WriteList.Enqueue(_Data);
            System.Threading.Monitor.Exit(m_WriteList);      
        }

        public bool AnyData()
        {
            System.Threading.Monitor.Enter(m_WriteList);     
            bool IsAny = m_WriteList.Count > 0;
            System.Threading.Monitor.Exit(m_WriteList);        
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
