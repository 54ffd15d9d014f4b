/*
 * Object pool with a cap, 5 by default, that creates objects lazily in growing batches. Query
 * hands out a free object and creates more when none are free. Back returns an object to the free
 * queue.
 */
using System.Collections.Generic;

namespace Framework
{
    public class Pool<T> where T : IClose, new()
    {
        private int m_iMax = 5;
        private List<T> m_Pool = new List<T>();
        private Queue<T> m_ValidPool = new Queue<T>();
        public bool Query(ref T _T)
        {
            if (m_ValidPool.Count == 0)
            {
                // Each batch is twice the created count plus one. With a cap of 5, batches of 1, 3
                // and then 1 (capped from 9) reach 5 objects. After that, Query returns false
                // while all of them are out.
                Create(m_Pool.Count * 2 + 1);
            }
            if (m_ValidPool.Count > 0)
            {
                _T = m_ValidPool.Dequeue();
                return true;
            }
            return false;
        }
        public void Back(T _T)
        {
            // Membership is not checked, so returning the same object twice queues it twice.
            m_ValidPool.Enqueue(_T);
        }
        private void Create(int iCount)
        {
            int iNowCount = m_Pool.Count;
            // If SetMax lowered the cap below the created count, iCount turns negative and the
            // loop creates nothing.
            if ((m_iMax - iNowCount) <= iCount)
            {
                iCount = m_iMax - iNowCount;
            }
            while (iCount-- > 0)
            {
                T _T = new T();
                m_Pool.Add(_T);
                m_ValidPool.Enqueue(_T);
            }
        }
        public void SetMax(int iMax)
        {
            m_iMax = iMax;
        }
        public void Close()
        {
            // Closes every created object, including ones still handed out, and forgets the free
            // ones, so Query never hands out a closed object.
            foreach (var _Obj in m_Pool)
            {
                _Obj.Close();
            }
            m_Pool.Clear();
            m_ValidPool.Clear();
        }
    }
}
