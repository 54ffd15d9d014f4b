/*
 * Keeps the item config list in step with the server and fills the shared Data singleton with it.
 * The list covers dolls, environments, platforms and three item sizes. Init posts the cached
 * ItemVersion, and the reply either loads ItemList.json from persistent storage or downloads,
 * saves and parses a new copy. ParseItemConfig then builds one lookup by ID for every category
 * plus a second lookup of dolls by DollID, before OnFinish runs. The data classes at the end are
 * the shapes JsonMapper fills from that JSON.
 */
using Framework;
using LitJson;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.Networking;

public class ItemConfigCtl
{
    /// <summary>
    /// Version sent to the server. After a download reply it holds the new version, which is stored
    /// only if the file write succeeds.
    /// </summary>
    private string m_Version = "";

    private OnFinish m_OnFinishFunc;
    public delegate void OnFinish();

    public void Init(OnFinish _OnFinishFunc)
    {
        m_OnFinishFunc = _OnFinishFunc;

        m_Version = PlayerPrefs.GetString("ItemVersion");

        // An empty read means no version was stored, or it was cleared after a failure, so the
        // request sends "0".
        if (m_Version.Length == 0)
        {
            m_Version = "0";
            PlayerPrefs.SetString("ItemVersion", m_Version);
        }

        string Url = "http://api.example/box/ItemList";

        WWWForm Form = new WWWForm();
        Form.AddField("Version", m_Version);

        Single<NetHttp, ScriptMGCreator<NetHttp>>.Ins.Visit(Url, "Post", VersionSuccess, Fail, Form);
    }

    /// <summary>
    /// Searches all categories by ID through the dictionary built by ParseItemConfig, and gives
    /// null when the ID is absent or nothing has loaded yet.
    /// </summary>
    public ItemConfig GetConfigByID(string ID)
    {
        ItemConfig retValu;
        if (Single<Data>.Ins.ItemConfigList.List.TryGetValue(ID, out retValu))
        {
            return retValu;
        }
        return null;
    }
    /// <summary>
    /// Looks up by DollID rather than ID. Only Doll entries are in this dictionary, so other
    /// categories always give null here.
    /// </summary>
    public ItemConfig GetConfigByDollID(string DollID)
    {
        ItemConfig retValu;
        if (Single<Data>.Ins.ItemConfigList.DollList.TryGetValue(DollID, out retValu))
        {
            return retValu;
        }
        return null;
    }

    /// <summary>
    /// Returns a copy of the chosen category list, so callers may change it freely; the ItemConfig
    /// objects are shared. An unknown type string gives an empty list.
    /// </summary>
    public List<ItemConfig> GetListBySort(string _Type)
    {
        switch (_Type)
        {
            case "Doll":
                return new List<ItemConfig>(Single<Data>.Ins.ItemConfigList.Doll.ToArray());
            case "Env":
                return new List<ItemConfig>(Single<Data>.Ins.ItemConfigList.Env.ToArray());
            case "BigItem":
                return new List<ItemConfig>(Single<Data>.Ins.ItemConfigList.BigItem.ToArray());
            case "SmallItem":
                return new List<ItemConfig>(Single<Data>.Ins.ItemConfigList.SmallItem.ToArray());
            case "CreativeItem":
                return new List<ItemConfig>(Single<Data>.Ins.ItemConfigList.CreativeItem.ToArray());
            case "Platform":
                return new List<ItemConfig>(Single<Data>.Ins.ItemConfigList.Platform.ToArray());
        }
        return new List<ItemConfig>();
    }

    private void VersionSuccess(object _Obj)
    {
        UnityWebRequest Request = _Obj as UnityWebRequest;

        JsonData ResData = JsonMapper.ToObject(Request.downloadHandler.text);

        int Err = 0;
        // ErrorCode 0 loads the cache. Code 1 downloads from the returned Url and keeps the
        // returned Version. Any other code clears the version, logs ErrorDes and loads the cache.
        // A non-numeric ErrorCode skips all three, so OnFinish is not called.
        if (int.TryParse(ResData["ErrorCode"].ToString(), out Err))
        {
            if (Err == 0)
            {
                Load();
            }
            else if (Err == 1)
            {
                Download(ResData["Url"].ToString());
                m_Version = ResData["Version"].ToString();
            }
            else
            {
                PlayerPrefs.DeleteKey("ItemVersion");
                Debug.LogError("Query Error " + ResData["ErrorDes"].ToString());
                Load();
            }
        }
        // Runs after whichever branch ran; the Url and Version it needed were already turned into
        // strings.
        ResData.Clear();
    }

    /// <summary>
    /// Handles failures of both the version query and the download by falling back to the cached
    /// file.
    /// </summary>
    private void Fail(object _Obj)
    {
        Debug.LogError(_Obj as string);
        TraceLog.Instance.Log(_Obj as string, LogLevel.Error);
        Load();
    }

    /// <summary>
    /// A missing file clears the version and stops. A file that fails to parse is also deleted.
    /// Neither path calls OnFinish, so the caller's count waits on its own fallback.
    /// </summary>
    private void Load()
    {
        string FilePath = Application.persistentDataPath + "/ItemList.json";

        try
        {
            //获取流文件  
            using (StreamReader sr = File.OpenText(FilePath))
            {
                JsonReader reader = new JsonReader(sr);
                Single<Data>.Ins.ItemConfigList = JsonMapper.ToObject<ItemConfigList>(reader);
                //读取关闭  
                reader.Close();
                sr.Close();
            }
        }
        catch (FileNotFoundException e)
        {
            PlayerPrefs.DeleteKey("ItemVersion");
            DebugEx.Error("File Not Find: " + FilePath + ",FileNotFoundException : " + e.Message);
            TraceLog.Instance.Log("File Not Find: " + FilePath + ",FileNotFoundException : " + e.Message, LogLevel.Error);
            return;
        }
        catch (System.Exception e)
        {
            PlayerPrefs.DeleteKey("ItemVersion");
            DebugEx.Error("Fail Parse Json : " + FilePath + ",Exception : " + e.Message);
            TraceLog.Instance.Log("Fail Parse Json : " + FilePath + ",Exception : " + e.Message, LogLevel.Error);
            File.Delete(FilePath);
            return;
        }

        ParseItemConfig(Single<Data>.Ins.ItemConfigList);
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

        string FilePath = Application.persistentDataPath + "/ItemList.json";

        bool Saved = true;
        try
        {
            using (FileStream Fs = File.Create(FilePath))
            {
                // The bytes saved are the same response whose text is parsed below, so memory and
                // file hold identical data when the write succeeds.
                Fs.Write(Request.downloadHandler.data, 0, Request.downloadHandler.data.Length);
                Fs.Close();
            }
        }
        catch (System.Exception e)
        {
            Saved = false;
            PlayerPrefs.DeleteKey("ItemVersion");
            DebugEx.Error("Fail Write File: " + FilePath + ",Exception : " + e.Message);
            TraceLog.Instance.Log("Fail Write File: " + FilePath + ",Exception : " + e.Message, LogLevel.Error);
        }

        // Parsed from the response even if saving failed, so this session still gets the new list
        // while the next launch asks again.
        string JsonStr = Request.downloadHandler.text;
        Single<Data>.Ins.ItemConfigList = JsonMapper.ToObject<ItemConfigList>(JsonStr);
        ParseItemConfig(Single<Data>.Ins.ItemConfigList);

        // Without the file the version stays unset, so the next launch downloads again.
        if (Saved)
        {
            PlayerPrefs.SetString("ItemVersion", m_Version);
        }
        if (m_OnFinishFunc != null)
        {
            m_OnFinishFunc();
        }
    }

    /// <summary>
    /// Adds every category to List by ID in the order Env, Platform, BigItem, SmallItem,
    /// CreativeItem, Doll. Dictionary.Add throws on a repeated key. For example, an Env entry and a
    /// Doll entry both with ID "5" throw in the Doll loop after all earlier categories were added.
    /// </summary>
    private void ParseItemConfig(ItemConfigList _List)
    {
        int Count = 0;
        Count = _List.Env.Count;
        for (int i = 0; i < Count; ++i)
        {
            _List.List.Add(_List.Env[i].ID, _List.Env[i]);
        }
        Count = _List.Platform.Count;
        for (int i = 0; i < Count; ++i)
        {
            _List.List.Add(_List.Platform[i].ID, _List.Platform[i]);
        }
        Count = _List.BigItem.Count;
        for (int i = 0; i < Count; ++i)
        {
            _List.List.Add(_List.BigItem[i].ID, _List.BigItem[i]);
        }
        Count = _List.SmallItem.Count;
        for (int i = 0; i < Count; ++i)
        {
            _List.List.Add(_List.SmallItem[i].ID, _List.SmallItem[i]);
        }
        Count = _List.CreativeItem.Count;
        for (int i = 0; i < Count; ++i)
        {
            _List.List.Add(_List.CreativeItem[i].ID, _List.CreativeItem[i]);
        }
        Count = _List.Doll.Count;
        for (int i = 0; i < Count; ++i)
        {
            _List.List.Add(_List.Doll[i].ID, _List.Doll[i]);
            // Dolls also go into DollList under DollID; two dolls sharing a DollID throw here as
            // well.
            _List.DollList.Add(_List.Doll[i].DollID, _List.Doll[i]);
        }
    }
}

/// <summary>
/// JsonMapper fills these public fields by name, and keys absent from the JSON keep the empty
/// defaults.
/// </summary>
public class AudioConfig
{
    public string ID = "";
    public string Name = "";
    public string Sort = "";
    public string FileName = "";
}

/// <summary>
/// BGM and Audio are read from the JSON. List starts empty and is filled by ParseItemConfig after
/// each load.
/// </summary>
public class AudioConfigList
{
    public List<AudioConfig> BGM = new List<AudioConfig>();
    public List<AudioConfig> Audio = new List<AudioConfig>();

    public Dictionary<string, AudioConfig> List = new Dictionary<string, AudioConfig>();
}

public class PlayCtlMode
{
    public bool Loopable;
    public bool Clickable;
}

/// <summary>
/// Entries missing keys in the JSON keep empty strings and an empty AnimMarks list rather than
/// null.
/// </summary>
public class ItemConfig
{
    public string ID = "";
    public string Name = "";
    public string Icon = "";
    public string Model = "";
    public string Sort = "";
    public string IconCtlMode = "";
    public string EditCtlMode = "";
    public List<int> AnimMarks = new List<int>();

    public PlayCtlMode PlayCtlMode = new PlayCtlMode();
}

/// <summary>
/// Doll entries are read as this type so DollID, the key of ItemConfigList.DollList, is filled.
/// </summary>
public class DollConfig : ItemConfig
{
    public string DollID = "";
}

public class ItemConfigList
{
    public List<DollConfig> Doll = new List<DollConfig>();
    public List<ItemConfig> Env = new List<ItemConfig>();
    public List<ItemConfig> Platform = new List<ItemConfig>();
    public List<ItemConfig> BigItem = new List<ItemConfig>();
    public List<ItemConfig> SmallItem = new List<ItemConfig>();
    public List<ItemConfig> CreativeItem = new List<ItemConfig>();

    /// <summary>
    /// Both dictionaries are built by ParseItemConfig. List holds every category by ID, and
    /// DollList holds only dolls by DollID.
    /// </summary>
    public Dictionary<string, ItemConfig> List = new Dictionary<string, ItemConfig>();
    public Dictionary<string, ItemConfig> DollList = new Dictionary<string, ItemConfig>();
}
