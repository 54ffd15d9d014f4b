/*
 * Holds a value that calls its registered handlers on every assignment, even when the value is
 * unchanged, and converts implicitly to T for reading. The property has only a setter, so reads go
 * through that conversion.
 */
using Framework;

public class ResponseData<T>
{
    public delegate void DataHandler(T _Ins);
    
    private T m_Value;
    private DataHandler m_Func;
    public T Value 
    {
        set
        {
            m_Value = value;
            if(null != m_Func)
            {
                m_Func(value);
            }
        }
    }

    public static implicit operator T(ResponseData<T> _Value)
    {
        return _Value.m_Value;
    }

    //! 添加委托
    public void AddFunc(DataHandler _Func)
    {
        m_Func += _Func;
    } 

    //! 删除委托
    public void DeleteFunc(DataHandler _Func)
    {
        m_Func -= _Func;  
    } 

    //! 清空委托
    public void ClearFunc()
    {
        m_Func = null;
    }
} 
