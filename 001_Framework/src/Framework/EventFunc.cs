/*
 * Maps each key to one multicast delegate. Add combines callbacks under a repeated key. Remove
 * either drops the whole key or unsubscribes one callback. Handle invokes the key's delegate and
 * logs any exception instead of letting it propagate.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Framework
{
    public class EventFunc<T>
    {
        Dictionary<T, OnEvent> m_Callbacks = new Dictionary<T, OnEvent>();

        public void Add(T _Type, OnEvent _Func)
        {
            if (m_Callbacks.ContainsKey(_Type))
            {
                m_Callbacks[_Type] += _Func;
            }
            else
            {
                m_Callbacks.Add(_Type, _Func);
            }
        }

        public void Remove(T _Type, OnEvent _Func = null)
        {
            // With no callback given, every callback for the key is dropped at once.
            if (null == _Func)
            {
                m_Callbacks.Remove(_Type);
            }
            else if (m_Callbacks.ContainsKey(_Type))
            {
                m_Callbacks[_Type] -= _Func;
                // Delegate subtraction gives null once the last subscriber is gone, so the key is
                // removed instead of being left mapped to null.
                if (null == m_Callbacks[_Type])
                    m_Callbacks.Remove(_Type);
            }
        }

        public void Handle(T _Type, object _Data)
        {
            OnEvent action = null;
            if (!m_Callbacks.TryGetValue(_Type, out action))
                return;
            try
            {
                // Because the callbacks form one multicast delegate, a throwing subscriber stops
                // the ones after it for this call.
                action(_Data);
            }
            catch (Exception ex)
            {
                DebugEx.Error("Faild Call EventFunc " + _Type + ", Ex is " + ex.Message);
                DebugEx.Error(ex.StackTrace);
            }
        }
    }
}
