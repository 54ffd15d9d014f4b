/*
 * Message bus that sends each message to its handler objects (EventObj) and then to its per-key
 * callbacks (EventFunc). Post queues a message until the next parameterless Handle() call, and
 * Call delivers it at once. Posted messages arrive only if Handle() is called regularly. For
 * example, Post(A) followed by Call(B) delivers B first, and A only when Handle() runs.
 */
using System.Collections.Generic;

namespace Framework
{
    public class MiniBus<T>
    {
        /// <summary>
        /// One queued message: the key to route it by and its payload.
        /// </summary>
        public class MsgData
        {
            public T _Type;
            public object _Data;
        }

        EventObj<T> m_Obj = new EventObj<T>();
        EventFunc<T> m_Func = new EventFunc<T>();

        /// <summary>
        /// Holds only messages from Post. Call never touches this list.
        /// </summary>
        List<MsgData> m_MsgList = new List<MsgData>();

        public void Add(IHandler<T> _Handler)
        {
            m_Obj.Add(_Handler);
        }

        public void Add(T _Type, OnEvent _Func)
        {
            m_Func.Add(_Type, _Func);
        }

        public void Remove(IHandler<T> _Handler = null)
        {
            m_Obj.Remove(_Handler);
        }

        public void Remove(T _Type, OnEvent _Func = null)
        {
            m_Func.Remove(_Type, _Func);
        }

        public void Post(T _MsgType, object _MsgData = null)
        {
            Handle(_MsgType, _MsgData);
        }

        public void Call(T _MsgType, object _MsgData = null)
        {
            Handle(_MsgType, _MsgData, false);
        }

        /// <summary>
        /// Delivers queued messages in posting order, then removes them from the queue. A message
        /// posted by a handler meanwhile waits for the next Handle() call.
        /// </summary>
        public void Handle()
        {
            int _Count = m_MsgList.Count;
            for (int i = 0; i < _Count; i++)
            {
                Handle(m_MsgList[i]._Type, m_MsgList[i]._Data, false);
            }
            m_MsgList.RemoveRange(0, _Count);
        }

        /// <summary>
        /// _InUpdate true queues the message and false delivers it now. Post relies on the default
        /// true, while Call and the queue drain pass false.
        /// </summary>
        void Handle(T _MsgType, object _MsgData, bool _InUpdate = true)
        {
            if (_InUpdate)
            {
                MsgData msg = new MsgData();
                msg._Type = _MsgType;
                msg._Data = _MsgData;
                m_MsgList.Add(msg);
            }
            else
            {
                m_Obj.Handle(_MsgType, _MsgData);
                m_Func.Handle(_MsgType, _MsgData);
            }

        }

    }
}
