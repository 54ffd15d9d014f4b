/*
 * Keeps the audio config list in step with the server and fills the shared Data singleton with it.
 * Init posts the version cached in PlayerPrefs. The reply either loads the cached AudioList.json,
 * or downloads a new file from the CDN, saves it and loads it from memory. Every success path ends
 * in ParseItemConfig, which builds the ID lookup, and then calls the OnFinish callback. Request
 * failures fall back to the cached file, and the version key is cleared whenever that cache cannot
 * be used, so the next Init sends "0".
 */
using Framework;
using LitJson;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Networking;

public class AudioConfigCtl
{
    /// <summary>
    /// Version sent to the server. After a download reply it holds the new version, which is
    /// written to PlayerPrefs only once the file has been saved.
    /// </summary>
    private string m_Version = "";

    private OnFinish m_OnFinishFunc;
    public delegate void OnFinish();

    public void Init(OnFinish _OnFinishFunc)
    {
        m_OnFinishFunc = _OnFinishFunc;

        m_Version = PlayerPrefs.GetString("AudioVersion");

        // A missing key reads back as an empty string, so a first launch or a cleared cache sends
        // version "0".
        if (m_Version.Length == 0)
        {
            m_Version = "0";
            PlayerPrefs.SetString("AudioVersion", m_Version);
        }

        string Url = "http://api.example/box/AudioList";

        WWWForm Form = new WWWForm();
        Form.AddField("Version", m_Version);

        Single<NetHttp, ScriptMGCreator<NetHttp>>.Ins.Visit(Url, "Post", VersionSuccess, Fail, Form);
    }

    /// <summary>
    /// Returns a fresh list copied from the stored one, so callers can reorder or trim it without
    /// touching Data, though the AudioConfig objects are shared. An unknown type gives an empty
    /// list.
    /// </summary>
    public List<AudioConfig> GetListBySort(string _Type)
    {
        switch (_Type)
        {
            case "BGM":
                return new List<AudioConfig>(Single<Data>.Ins.AudioConfigList.BGM.ToArray());
            case "Audio":
                return new List<AudioConfig>(Single<Data>.Ins.AudioConfigList.Audio.ToArray());
        }
        return new List<AudioConfig>();
    }
    /// <summary>
    /// Reads the dictionary built by ParseItemConfig, so entries are found only after a load has
    /// finished. An unknown ID gives null.
    /// </summary>
    public AudioConfig GetConfigByID(string ID)
    {
        AudioConfig retValu;
        if (Single<Data>.Ins.AudioConfigList.List.TryGetValue(ID, out retValu))
        {
            return retValu;
        }
        return null;
    }

    private void VersionSuccess(object _Obj)
    {
        UnityWebRequest Request = _Obj as UnityWebRequest;

        JsonData ResData = JsonMapper.ToObject(Request.downloadHandler.text);

        int Err = 0;
        // ErrorCode 0 loads the cached file. Code 1 carries a new Url and Version to download. Any
        // other code clears the version and still loads the cache. If ErrorCode does not parse as
        // an integer, none of these run and OnFinish is not called.
        if (int.TryParse(ResData["ErrorCode"].ToString(), out Err))
        {
            if (Err == 0)
            {
                Load();
                return;
            }
            else if (Err == 1)
            {
                Download(ResData["Url"].ToString());
                m_Version = ResData["Version"].ToString();
                return;
            }

            PlayerPrefs.DeleteKey("AudioVersion");
            Debug.LogError("Query Error " + ResData["ErrorDes"].ToString());
            Load();
        }
    }

    /// <summary>
    /// Shared by the version query and the download, so either network failure ends in loading
    /// whatever file is cached.
    /// </summary>
    private void Fail(object _Obj)
    {
        Debug.LogError(_Obj as string);
        TraceLog.Instance.Log(_Obj as string, LogLevel.Error);
        Load();
    }

    /// <summary>
    /// On a missing or unparsable file the version key is cleared and OnFinish is not called. A
    /// file that fails to parse is also deleted, so the next Init starts again from version "0".
    /// </summary>
    private void Load()
    {
        string FilePath = Application.persistentDataPath + "/AudioList.json";

        try
        {
            //获取流文件  
            using (StreamReader sr = File.OpenText(FilePath))
            {
                JsonReader reader = new JsonReader(sr);
                Single<Data>.Ins.AudioConfigList = JsonMapper.ToObject<AudioConfigList>(reader);
                //读取关闭  
                reader.Close();
                sr.Close();
            }
        }
        catch (FileNotFoundException e)
        {
            PlayerPrefs.DeleteKey("AudioVersion");
            Debug.LogError("File Not Find: " + FilePath + ",FileNotFoundException : " + e.Message);
            TraceLog.Instance.Log("File Not Find: " + FilePath + ",FileNotFoundException : " + e.Message, LogLevel.Error);
            return;
        }
        catch (System.Exception e)
        {
            PlayerPrefs.DeleteKey("AudioVersion");
            Debug.LogError("Fail Parse Json : " + FilePath + ",Exception : " + e.Message);
            TraceLog.Instance.Log("Fail Parse Json : " + FilePath + ",Exception : " + e.Message, LogLevel.Error);
            File.Delete(FilePath);
            return;
        }
        ParseItemConfig(Single<Data>.Ins.AudioConfigList);
        if (m_OnFinishFunc != null)
        {
            m_OnFinishFunc();
        }
    }

    private void Download(string _Url)
    {
        string Url = "http://cdn.example/MusicBoxConfig/Prod/" + _Url;

        Single<NetHttp, ScriptMGCreator<NetHttp>>.Ins.Visit(Url, "Get", DownloadSuccess, Fail, null);
    }

    private void DownloadSuccess(object _Obj)
    {
        UnityWebRequest Request = _Obj as UnityWebRequest;

        string FilePath = Application.persistentDataPath + "/AudioList.json";

        bool Saved = true;
        try
        {
            using (FileStream Fs = File.Create(FilePath))
            {
                // Raw bytes are written as received. The parse below uses the same response text,
                // so the in-memory list is set even when saving fails.
                Fs.Write(Request.downloadHandler.data, 0, Request.downloadHandler.data.Length);
                Fs.Close();
            }
        }
        catch (System.Exception e)
        {
            Saved = false;
            PlayerPrefs.DeleteKey("AudioVersion");
            DebugEx.Error("Fail Write File: " + FilePath + ",Exception : " + e.Message);
            TraceLog.Instance.Log("Fail Write File: " + FilePath + ",Exception : " + e.Message, LogLevel.Error);
        }

        string JsonStr = Request.downloadHandler.text;
        Single<Data>.Ins.AudioConfigList = JsonMapper.ToObject<AudioConfigList>(JsonStr);
        ParseItemConfig(Single<Data>.Ins.AudioConfigList);

        // Without the file the version stays unset, so the next launch downloads again.
        if (Saved)
        {
            PlayerPrefs.SetString("AudioVersion", m_Version);
        }
        if (m_OnFinishFunc != null)
        {
            m_OnFinishFunc();
        }
    }

    /// <summary>
    /// Indexes BGM entries, then Audio entries, by ID into one dictionary. Dictionary.Add throws on
    /// a repeated ID, including one shared between a BGM entry and an Audio entry.
    /// </summary>
    private void ParseItemConfig(AudioConfigList _List)
    {
        int Count = 0;
        Count = _List.BGM.Count;
        for (int i = 0; i < Count; ++i)
        {
            _List.List.Add(_List.BGM[i].ID, _List.BGM[i]);
        }
        Count = _List.Audio.Count;
        for (int i = 0; i < Count; ++i)
        {
            _List.List.Add(_List.Audio[i].ID, _List.Audio[i]);
        }
    }
}
