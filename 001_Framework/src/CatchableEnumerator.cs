using System;
using System.Collections;

/// <summary>
/// Steps the inner routine and passes its Current through, so a yielded nested routine still
/// runs. An exception from a step goes to the handler as its message and ends the routine.
/// </summary>
public class CatchableEnumerator : IEnumerator
{
    private IEnumerator m_Inner;
    private Action<string> m_OnException;

    public CatchableEnumerator(IEnumerator inner, Action<string> onException)
    {
        m_Inner = inner;
        m_OnException = onException;
    }

    public object Current
    {
        get { return m_Inner.Current; }
    }

    public bool MoveNext()
    {
        try
        {
            return m_Inner.MoveNext();
        }
        catch (Exception e)
        {
            m_OnException?.Invoke(e.Message);
            return false;
        }
    }

    public void Reset()
    {
        m_Inner.Reset();
    }
}
