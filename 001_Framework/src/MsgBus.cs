/*
 * Routes messages to a bus by the runtime type name of the message key. SysEvent keys go to one
 * static MiniBus, while GameEvent and any other type are ignored. Post and Call both forward to
 * that bus, and Update drives its Handle; MG registers Update to run every frame.
 */
using UnityEngine;
using Framework;

//! 消息总线
public class MsgBus
{
    private static MiniBus<SysEvent> s_SysBus = new MiniBus<SysEvent>();
    
    public static void Post(object _MsgType, object _MsgData = null)
    {
        string _TypeName = _MsgType.GetType().Name;
        switch(_TypeName)
        {
            case "SysEvent":
            s_SysBus.Post((SysEvent)_MsgType, _MsgData);
            break;
            case "GameEvent":
            break;
        }
    }

    public static void Call(object _MsgType, object _MsgData = null)
    {
        string _TypeName = _MsgType.GetType().Name;
        switch(_TypeName)
        {
            case "SysEvent":
            s_SysBus.Call((SysEvent)_MsgType, _MsgData);
            break;

            case "GameEvent":
            break;
        }
    }

    public static void Update()
    {
        s_SysBus.Handle();
    }
}
