using UnityEngine;
using Framework;

public class MG : MonoBehaviour
{
    void Awake()
    {
        //  日志
        DebugEx.Init();
        //  消息
        UpdateMG.Ins.Add(MsgBus.Update);
    }

    // Update is called once per frame
    void Update()
    {
        // Runs every callback registered with UpdateMG once per frame, including MsgBus.Update.
        UpdateMG.Ins.Update();
    }

    void OnDestroy()
    { UpdateMG.Ins.Del(MsgBus.Update); }
}
