/*
 * Declares the four log levels, an HTTP queue state, a helper that keeps one component of type T
 * on a shared GameObject, and NetHttp, which queues requests and sends them one at a time. Visit
 * only appends to the queue. Update starts the Query coroutine when idle, and Query sends the
 * front request, reports the result, then removes it and goes idle for the next one.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Values 0 to 3 index ScreenLog's per-level counters, flags and labels.
/// </summary>
public enum DebugLogLevel
{
    Trace = 0,
    Debug = 1,
    Info = 2,
    Error = 3,
}

// Unity3D依赖库
namespace XyLog
{
    public enum HttpState
    {
        None = 0,       // 空闲
        Doing = 1,      // 访问中
        Error = 2,      // 访问出错
        Waiting = 3,    // 等待访问
    }
    public delegate void OnHttpCallBack(object _Obj);

    // 脚本逐帧管理器
    public class ScriptMG<T> where T : MonoBehaviour
    {
        private static T s_Instance;
        public static T Ins
        {
            get
            {
                // Created on first read; after Dispose destroys the component, Unity's null check
                // on it turns true and a later read creates it again.
                if (null == s_Instance) ScriptMG<T>.Create("");
                return s_Instance;
            }
        }


        public static void Create(string _Name)
        {
            // The name passed in is always replaced, so every T shares the GameObject named MG.
            _Name = "MG";
            GameObject Obj = GameObject.Find(_Name);
            if (null == Obj) Obj = new GameObject(_Name);
            // DontDestroyOnLoad is only called in play mode, so objects created outside play mode
            // stay tied to the scene.
            if (Application.isPlaying) UnityEngine.Object.DontDestroyOnLoad(Obj);
            s_Instance = Obj.GetComponent<T>();
            // Reuses an existing component of type T on that object instead of adding a second
            // one.
            if (null == s_Instance) s_Instance = Obj.AddComponent<T>();
        }

        public static void Dispose()
        {
            UnityEngine.Object.Destroy(s_Instance);
        }
    }


    // 非阻塞的Http管理器 拒绝并发处理
    public class NetHttp : MonoBehaviour
    {
        // 访问请求
        public class Data
        {
            public string _URL = "";        // URL
            /// <summary>
            /// A non-null form makes Query send a POST; otherwise it sends a GET.
            /// </summary>
            public WWWForm _Param = null;   // Post参数
            public OnHttpCallBack _Func = null;
        }

        private UnityWebRequest m_WWW = null;
        private Data m_Current = null;
        private List<Data> m_Visits = new List<Data>();
        /// <summary>
        /// Doing while a request runs; Update only starts a new one from None.
        /// </summary>
        private HttpState m_State = HttpState.None;

        // 访问 URL _Callback回调至主线程
        public void Visit(string _URL, OnHttpCallBack _Callback = null, WWWForm _Form = null)
        {
            Data TempVisit = new Data();
            TempVisit._URL = _URL;
            TempVisit._Param = _Form;
            TempVisit._Func = _Callback;
            // Requests are served in the order Visit queued them.
            m_Visits.Add(TempVisit);
        }

        private void Update()
        {
            if (HttpState.None != m_State) return;
            if (m_Visits.Count <= 0) return;

            m_State = HttpState.Doing;      // 标记状态
            // The coroutine is started by name, and the Doing state keeps Update from starting a
            // second one.
            this.StartCoroutine("Query");   // 启动协程
        }

        private IEnumerator Query()
        {
            // The entry stays in m_Visits until its request finishes, so new Visits queue behind
            // it.
            m_Current = m_Visits[0];      // 取出数据

            // 访问web
            if (null != m_Current._Param) m_WWW = UnityWebRequest.Post(m_Current._URL, m_Current._Param);
            else m_WWW = UnityWebRequest.Get(m_Current._URL);

            // 阻塞等待返回
            yield return m_WWW.SendWebRequest();

            // Errors are only logged; the callback runs only on Success and receives the
            // UnityWebRequest itself.
            switch (m_WWW.result)   // 从协程处理返回
            {
                case UnityWebRequest.Result.DataProcessingError:
                case UnityWebRequest.Result.ConnectionError:
                    Debug.LogError("Visit " + m_Current._URL + " Error: " + m_WWW.error);
                    break;
                case UnityWebRequest.Result.ProtocolError:
                    Debug.LogError("Visit " + m_Current._URL + " HTTP Error: " + m_WWW.error);
                    break;
                case UnityWebRequest.Result.Success:
                    // An exception from the callback is logged, so the state below is still reset.
                    try { if (null != m_Current._Func) m_Current._Func(m_WWW); }    // 调用返回函数
                    catch (Exception _Exception) { Debug.LogError("Exception When Http Success " + _Exception.Message); }
                    break;
            }
            // The request is disposed one frame after the callback, so callbacks must read the
            // response before returning.
            yield return null;                          // 结束协程 清空数据

            m_WWW.Dispose();
            m_WWW = null;
            m_Current = null;
            // Removes the finished request and returns to None so the next Update can start the
            // next one.
            m_Visits.RemoveAt(0);
            m_State = HttpState.None;
        }

        // 摧毁则中断连接
        private void OnDestroy()
        {
            // An unfinished request is disposed and all queued requests are dropped.
            if (null != m_WWW) m_WWW.Dispose();
            m_WWW = null;
            m_Current = null;
            m_Visits.Clear();
            m_State = HttpState.None;
        }
    }
}
