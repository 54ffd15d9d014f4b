/*
 * Keeps a list of handler objects and passes each event to all of them, logging an exception
 * instead of throwing it.
 */
using System;
using System.Collections.Generic;

namespace Framework
{
    public class EventObj<T>
    {
        List<IHandler<T>> m_Handlers = new List<IHandler<T>>();

        public void Add(IHandler<T> _Handler)
        {
            // Inserting at the front while Handle walks from the end makes handlers run in the
            // order they were added.
            m_Handlers.Insert(0, _Handler);
        }

        public void Remove(IHandler<T> _Handler = null)
        {
            if (null == _Handler)
                m_Handlers.Clear();
            else
                m_Handlers.Remove(_Handler);
        }

        public void Handle(T _Type, object _Data)
        {
            try
            {
                // When a handler throws, the loop ends and the handlers after it miss that event.
                for (int i = m_Handlers.Count - 1; i >= 0; --i)
                {
                    m_Handlers[i].Handle(_Type, _Data);
                }
            }
            catch (Exception ex)
            {
                DebugEx.Error("Faild Handle " + _Type + ", Ex is " + ex.Message);
                DebugEx.Error(ex.StackTrace);
            }

        }
    }
}
