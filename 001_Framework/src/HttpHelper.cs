/*
 * Sends POST requests through UnityWebRequest coroutines and reports each outcome as a NetRes
 * passed to an OnNetRes callback. The public methods differ only in base address and body: form
 * posts go to a fixed base or to AppConst.HttpPre, and JSON posts go to AppConst.HttpPre or, in
 * PostJson2SydaRo, to the address exactly as given. Both coroutines count only status 200 as
 * success; any other code stores the request's error text in ErrStr. Because the coroutines run on
 * this component, they stop if its object is destroyed.
 */
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Networking;
/// <summary>
/// Code holds the HTTP status and stays 0 when no response arrives; Result holds the body and
/// ErrStr an error message.
/// </summary>
public class NetRes
{
    public long Code = 0;
    public string Result = "";
    public string ErrStr = "";
}
public class HttpHelper : MonoBehaviour
{
    public static HttpHelper Ins { get { return Framework.Single<HttpHelper, Framework.ScriptMGCreator<HttpHelper>>.Ins; } }
    public void Post(string url, WWWForm form,OnNetRes onRes)
    {
        StartCoroutine(_Post("http://api.musicbox.example/box/" + url, form, onRes));
    }

    public void Post(string url, WWWForm form, OnNetRes onRes,string token)
    {
        StartCoroutine(_Post(AppConst.HttpPre + url,form, onRes,token));
    }

    public void PostJson(string url, string json, OnNetRes onRes, string token)
    {
        StartCoroutine(_PostJson(AppConst.HttpPre + url, json, onRes, token));
    }

    public void PostJson2SydaRo(string url, string json, OnNetRes onRes, string token)
    {
        StartCoroutine(_PostJson(url, json, onRes, token));
    }

    IEnumerator _Post(string url, WWWForm form, OnNetRes onRes,string token = "")
    {
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            // The bearer header and the 5-second timeout are both set only for a non-empty token;
            // with the default empty string neither is applied.
            if (token != "")
            {
                request.SetRequestHeader("authorization", "Bearer " + token);

                request.timeout = 5;
            }
            yield return request.SendWebRequest();

            NetRes res = new NetRes();
            res.Code = request.responseCode;
            if (request.responseCode == 200)
            {
                string txt = request.downloadHandler.text;
                if (txt != null)
                    res.Result = txt;
                else
                {
                    res.ErrStr = "返回值为空";
                }
            }
            else
            {
                res.ErrStr = request.error;
            }
            // The callback runs after the request finishes but inside the using block, before the
            // request is disposed.
            if (onRes != null)
                onRes(res);
        }
    }
    IEnumerator _PostJson(string url, string json, OnNetRes onRes, string token = "")
    {
        // JSON is sent as UTF-8 on every platform.
        byte[] jsonByte = Encoding.UTF8.GetBytes(json);

        using (UnityWebRequest request = new UnityWebRequest(url, "POST"))
        {
            request.uploadHandler = new UploadHandlerRaw(jsonByte);
            request.downloadHandler = new DownloadHandlerBuffer();
            request.SetRequestHeader("Content-Type", "application/json");

            if (token != "")
            {
                request.SetRequestHeader("authorization", "Bearer " + token);
                request.timeout = 5;
            }

            yield return request.SendWebRequest();

            NetRes res = new NetRes();
            res.Code = request.responseCode;
            if (request.responseCode == 200)
            {
                string txt = request.downloadHandler.text;
                if (txt != null)
                    res.Result = txt;
                else
                {
                    res.ErrStr = "返回值为空";
                }
            }
            else
            {

                res.ErrStr = request.error;
                // Unlike the form post, a failed JSON post also keeps the response body, so a
                // callback can read an error payload from the server.
                res.Result = request.downloadHandler.text;
           
            }
            if (onRes != null)
                onRes(res);
        }
    }
}
