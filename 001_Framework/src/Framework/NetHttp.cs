/*
 * Runs queued HTTP requests one at a time. Visit appends a request. Each Update that finds the
 * component idle takes the head of the list, marks the state busy and starts the Get or Post
 * coroutine by name. That coroutine sends the request, passes the result to a callback, then
 * removes the head and returns the state to idle so the next request can start. OnDestroy empties
 * the queue.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;

namespace Framework
{
    public class NetHttp : MonoBehaviour
    {
        /// <summary>
        /// One queued request, holding the URL, the method string, an optional form and the success
        /// and failure callbacks.
        /// </summary>
        public class Data
        {
            public string _URL = "";
            public string _Method = "";
            public WWWForm _Param = null;                          // 参数
            public OnHttpCallBack _Succ = null;                   // 成功的回调
            public OnHttpCallBack _Fail = null;                   // 失败的回调
        }
        /// <summary>
        /// Pending requests in arrival order; the one in flight stays at index 0 until its
        /// coroutine removes it.
        /// </summary>
        private List<Data> m_Visits = new List<Data>();

        private Data m_Current = null;
        /// <summary>
        /// None means idle; any other value stops Update from starting another request.
        /// </summary>
        private HttpState m_State = HttpState.None;
        /// <summary>
        /// Only enqueues; nothing is sent until a later Update finds the component idle, so no
        /// callback runs inside this call.
        /// </summary>
        public void Visit(string _URL, string _Method, OnHttpCallBack _Succ = null, OnHttpCallBack _Fail = null, WWWForm _Form = null)
        {
            Data _Data = new Data();
            _Data._URL = _URL;
            _Data._Param = _Form;
            _Data._Succ = _Succ;
            _Data._Fail = _Fail;
            _Data._Method = _Method;
            m_Visits.Add(_Data);
        }
        void Update()
        {
            if (m_State != HttpState.None) return;
            if (m_Visits.Count <= 0) return;

            // Example: if A and B are queued in one frame, Update starts A, and B waits until A's
            // coroutine has reset the state, two frames after A's response.
            m_Current = m_Visits[0];
            m_State = HttpState.Doing;
            // The comparison is case-sensitive: only exactly "Get" sends a GET, and any other
            // string, such as "get", goes to Post.
            if (m_Current._Method == "Get")
            {
                // Started by method name, so Get and Post must keep these exact names, or the
                // state stays busy and the queue stalls.
                StartCoroutine("Get");
            }
            else
            {
                StartCoroutine("Post");
            }
        }

        IEnumerator Get()
        {
            // The request is disposed when the coroutine leaves this block, after the two trailing
            // frames, so a callback must not keep it beyond then.
            using (UnityWebRequest _WWW = UnityWebRequest.Get(m_Current._URL))
            {
                yield return _WWW.SendWebRequest();
                // Connection, data-processing and HTTP-status errors all log and call the failure
                // callback; only Success reaches the success callback.
                switch (_WWW.result)
                {
                    case UnityWebRequest.Result.ConnectionError:
                    case UnityWebRequest.Result.DataProcessingError:
                        Debug.LogError("Visit " + m_Current._URL + " Error: " + _WWW.error);
                        if (m_Current._Fail != null)
                        {
                            CallFail();
                        }
                        break;
                    case UnityWebRequest.Result.ProtocolError:
                        Debug.LogError("Visit " + m_Current._URL + " HTTP Error: " + _WWW.error);
                        if (m_Current._Fail != null)
                        {
                            CallFail();
                        }
                        break;

                    case UnityWebRequest.Result.Success:
                        if (m_Current != null && m_Current._Succ != null)
                        {
                            try
                            {
                                // The success callback receives the whole request object, and its
                                // exceptions are logged, not rethrown, so the reset below still
                                // runs.
                                m_Current._Succ(_WWW);
                            }
                            catch (System.Exception _Exception)
                            {
                                Debug.LogError("Exception When Http Success " + _Exception.Message);
                            }
                        }
                        break;
                }

                // 请求结束；不管成功还是失败
                yield return null; // 一帧 交给得到结果的回调用去处理 这个结果

                m_Current = null;                   // 重置当前请求
                // Relies on the running request still being at index 0; Visit only appends, so its
                // position holds while it runs.
                m_Visits.RemoveAt(0);             // 请求结束从请求队列中删除自身

                m_State = HttpState.None;           // 重置请求状态至闲置
                yield return null;
            }
        }

        IEnumerator Post()
        {
            using (UnityWebRequest _WWW = UnityWebRequest.Post(m_Current._URL, m_Current._Param))
            {
                yield return _WWW.SendWebRequest();
                switch (_WWW.result)
                {
                    case UnityWebRequest.Result.ConnectionError:
                    case UnityWebRequest.Result.DataProcessingError:
                        Debug.LogError("Visit " + m_Current._URL + " Error: " + _WWW.error);
                        if (m_Current._Fail != null)
                        {
                            CallFail();
                        }
                        break;
                    case UnityWebRequest.Result.ProtocolError:
                        Debug.LogError("Visit " + m_Current._URL + " HTTP Error: " + _WWW.error);
                        if (m_Current._Fail != null)
                        {
                            CallFail();
                        }
                        break;
                    case UnityWebRequest.Result.Success:
                        if (m_Current._Succ != null)
                        {
                            try
                            {
                                m_Current._Succ(_WWW);
                            }
                            catch (System.Exception _Exception)
                            {
                                Debug.LogError("Exception When Http Success " + _Exception.Message);
                            }
                        }
                        break;
                }

                // 请求结束；不管成功还是失败
                yield return null; // 一帧 交给得到结果的回调用去处理 这个结果

                m_Current = null;                   // 重置当前请求
                m_Visits.RemoveAt(0);             // 请求结束从请求队列中删除自身

                m_State = HttpState.None;           // 重置请求状态至闲置
                yield return null;
            }
        }

        /// <summary>
        /// Called only when a failure callback exists; it passes null, so a failure handler gets no
        /// request object to read the error from.
        /// </summary>
        void CallFail()
        {
            // Exceptions from the failure callback are logged and swallowed like those from the
            // success callback, so the coroutine still reaches the reset and the queue keeps moving.
            try
            {
                m_Current._Fail(null);
            }
            catch (System.Exception _Exception)
            {
                Debug.LogError("Exception When Http Fail " + _Exception.Message);
            }
        }

        /// <summary>
        /// Drops every queued request without calling its callbacks and returns the state to idle.
        /// </summary>
        void OnDestroy()
        {
            StopCoroutine("Query");
            m_Current = null;
            m_Visits.Clear();
            m_State = HttpState.None;
        }
    }
}
