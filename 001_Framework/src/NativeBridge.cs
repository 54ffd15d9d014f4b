/*
 * Connects Unity with an Android host in both directions. The static methods log a trace line and
 * pass an event name, sometimes with a string payload, to PostEvent, which calls the static
 * HandleEvent method of one Java class. The instance methods each take one string and react by
 * storing values in GameDataManager, loading scenes through SceneMG or LoadARCenterScene, or
 * forwarding results to MBUIAudio and EditorMG. Awake announces UnityLoaded and keeps this object
 * across scene loads, and Pause and Resume switch the target frame rate between 1 and 30.
 */
using System;
using UnityEngine;
public class NativeBridge : MonoBehaviour
{
    /// <summary>
    /// Created on the first PostEvent and reused by every later call; it stays null while
    /// AppConst.IsDemo is true, because PostEvent returns before creating it.
    /// </summary>
    public static AndroidJavaClass s_Android;

    public static void UnityLoaded()
    {

        TraceLog.Instance.Log($"[NativeBridge] UnityLoaded", LogLevel.Trace);
        PostEvent("UnityLoaded");
    }

    public static void UnityExit()
    {
        TraceLog.Instance.Log($"[NativeBridge] UnityExit", LogLevel.Trace);
        PostEvent("UnityExit");
    }

    public static void Pause()
    {
        TraceLog.Instance.Log($"[NativeBridge] Pause", LogLevel.Trace);
        // Drops rendering to one frame per second; Resume and Awake set it back to 30.
        Application.targetFrameRate = 1;
    }

    public static void ARReady()
    {
        TraceLog.Instance.Log($"[NativeBridge] ARReady", LogLevel.Trace);
        PostEvent("ARReady");
    }

    public static void HideLoading()
    {
        TraceLog.Instance.Log($"[NativeBridge] HideLoading", LogLevel.Trace);
        PostEvent("HideLoading");
    }
    public static void ModelLoaded()
    {
        TraceLog.Instance.Log($"[NativeBridge] ModelLoaded", LogLevel.Trace);
        PostEvent("ModelLoaded");
    }

    public static void Photo(string JsonData)
    {
        TraceLog.Instance.Log($"[NativeBridge] Photo Param :" + JsonData, LogLevel.Trace);
        PostEvent("Photo", JsonData);
    }

    public static void PhotoMusicBox(string JsonData)
    {
        TraceLog.Instance.Log($"[NativeBridge] PhotoMusicBox Param :" + JsonData, LogLevel.Trace);
        PostEvent("PhotoMusicBox", JsonData);
    }

    public static void PublishPhoto()
    {
        TraceLog.Instance.Log($"[NativeBridge] PublishPhoto", LogLevel.Trace);
        PostEvent("PublishPhoto");
    }

    public static void InstallARCore()
    {
        TraceLog.Instance.Log($"[NativeBridge] InstallARCore", LogLevel.Trace);
        PostEvent("InstallARCore");
    }

    public static void UploadImage(string JsonData)
    {
        TraceLog.Instance.Log($"[NativeBridge] UploadImage Param :" + JsonData, LogLevel.Trace);
        PostEvent("UploadImage", JsonData);
    }

    public static void CallRecorder(string PathRoot)
    {
        PostEvent("CallRecorder", PathRoot);
    }

    public static void UploadRecord(string path)
    {
        PostEvent("UploadRecord", path);
    }

    public static void CreateMusicBox()
    {
        TraceLog.Instance.Log($"[NativeBridge] ShowNFTList", LogLevel.Trace);
        PostEvent("ShowNFTList");
    }

    public static void ScreenRecord(string param)
    {
        TraceLog.Instance.Log($"[NativeBridge] ScreenRecord Param" + param, LogLevel.Trace);
        PostEvent("ScreenRecord", param);
    }

    public static void ShareMusicBox(string param)
    {
        TraceLog.Instance.Log($"[NativeBridge] ShareMusicBox Param" + param, LogLevel.Trace);
        PostEvent("ShareMusicBox", param);
    }

    public static void Error(string ErrorMsg)
    {
        PostEvent("Error", ErrorMsg);
    }


    public static void PayMusicBoxBill(string JsonData)
    {
        TraceLog.Instance.Log($"[NativeBridge] PayMusicBoxBill Param :" + JsonData, LogLevel.Trace);
        PostEvent("PayMusicBoxBill", JsonData);
    }

    

    void Awake()
    {
        // UnityLoaded is posted as soon as this component wakes, before the frame rate is set;
        // DontDestroyOnLoad keeps the bridge alive across later scene loads, so its instance
        // methods stay reachable.
        UnityLoaded();
        Application.targetFrameRate = 30;
        DontDestroyOnLoad(gameObject);
    }

    /// <summary>
    /// 初始化参数
    /// UID：用户ID
    /// </summary>
    public void Init(string Param)
    {
        TraceLog.Instance.Log($"[NativeBridge] Init :" + Param, LogLevel.Trace);
        // The whole Param string becomes the UID; it is not parsed or checked.
        GameDataManager.UID = Param;
    }

    /// <summary>
    /// 设置Token
    /// </summary>
    public void SetToken(string Param)
    {
        // Unlike the other handlers, only the call is logged, not the token value.
        TraceLog.Instance.Log($"[NativeBridge] SetToken", LogLevel.Trace);
        GameDataManager.Token = Param;
    }

    /// <summary>
    /// 是否安装ARCore服务
    /// </summary>
    public void IsARInstall(string Param)
    {
        TraceLog.Instance.Log($"[NativeBridge] IsARInstall :" + Param, LogLevel.Trace);
        // Only the exact, case-sensitive string YES counts; any other value, including yes, leaves
        // GameDataManager untouched.
        if (Param == "YES")
        {
            GameDataManager.FinishARCore();
        }
    }

    /// <summary>
    /// 加载AR场景
    /// </summary>
    public void LoadARScene(string Param)
    {
        TraceLog.Instance.Log($"[NativeBridge] LoadARScene :" + Param, LogLevel.Trace);
        SceneMG.LoadScene();
    }

    /// <summary>
    /// 加载单个模型AR
    /// </summary>
    public void LoadARModel(string Param)
    {
        TraceLog.Instance.Log($"[NativeBridge] LoadARModel :" + Param, LogLevel.Trace);
        SceneMG.LoadSingleARScene(Param);
    }

    public void LoadModel(string Param)
    {
        TraceLog.Instance.Log($"[NativeBridge] LoadModel :" + Param, LogLevel.Trace);
    }

    /// <summary>
    /// 加载AR博物馆
    /// </summary>
    public void LoadARHall(string Param)
    {
        TraceLog.Instance.Log($"[NativeBridge] LoadARHall :" + Param, LogLevel.Trace);
        LoadARCenterScene.LoadARBoxScene();
    }

    /// <summary>
    /// 继续
    /// </summary>
    public void Resume(string Param)
    {
        TraceLog.Instance.Log($"[NativeBridge] Resume :" + Param, LogLevel.Trace);
        Application.targetFrameRate = 30;
    }

    /// <summary>
    /// 加载VR场景
    /// </summary>
    public void LoadModelShow(string Param)
    {
        TraceLog.Instance.Log($"[NativeBridge] LoadModelShow :" + Param, LogLevel.Trace);
        SceneMG.LoadModelShowScene(Param);
    }

    public void LoadOtherHall(string Param)
    {
        TraceLog.Instance.Log($"[NativeBridge] LoadOtherHall :" + Param, LogLevel.Trace);
        SceneMG.LoadOtherARBox(Param);
    }

    /// <summary>
    /// 加载音乐盒
    /// </summary>
    public void OpenMBReader(string Param)
    {
        TraceLog.Instance.Log($"[NativeBridge] LoadMusicBox :" + Param, LogLevel.Trace);
        // Param is read as id,title,content: for 42,Hi,Text the title is Hi, the content is Text
        // and box 42 is loaded. Commas inside the content split it further and only the part
        // before the first one is kept, so 42,Hi,a,b stores content a.
        string[] splitResult = Param.Split(',');
        try
        {
            // With 42,Hi the title is set to Hi before index 2 throws, so the content keeps
            // whatever an earlier call left.
            GameDataManager.BoxShareTitle = splitResult[1];
            GameDataManager.BoxShareContent = splitResult[2];
            SceneMG.LoadReadMusicBox(splitResult[0]);
        }
        catch (System.Exception e)
        {
            // With fewer than three fields the indexing throws, and the first field is used as the
            // box id.
            SceneMG.LoadReadMusicBox(splitResult[0]);
        }
        
    }

    /// <summary>
    /// 加载音乐盒编辑器
    /// </summary>
    public void OpenMBEditor(string Param)
    {
        TraceLog.Instance.Log($"[NativeBridge] LoadEditMusicBox :" + Param, LogLevel.Trace);
        SceneMG.LoadEditorMusicBox(Param);
    }

    public void OpenMBARReader(string Param)
    {
        TraceLog.Instance.Log($"[NativeBridge] OpenMBARReader :" + Param, LogLevel.Trace);
        string[] splitResult = Param.Split(',');
        try
        {
            GameDataManager.BoxShareTitle = splitResult[1];
            GameDataManager.BoxShareContent = splitResult[2];
            // Same id,title,content parsing as OpenMBReader; the box id then opens in the AR scene
            // only when the mode is Real, and in the virtual scene for any other mode.
            if (GameDataManager.m_ARMode == ARMode.Real)
            {
                SceneMG.LoadARMusicBox(splitResult[0]);
            }
            else
            {
                SceneMG.LoadVituralMusicBox(splitResult[0]);
            }
        }
        catch (System.Exception e)
        {
            // The fallback repeats the mode choice, so a missing title or content still opens the
            // box in the matching scene.
            if (GameDataManager.m_ARMode == ARMode.Real)
            {
                SceneMG.LoadARMusicBox(splitResult[0]);
            }
            else
            {
                SceneMG.LoadVituralMusicBox(splitResult[0]);
            }
        }

    }

    public void BackRecorderFin(string path)
    {
        TraceLog.Instance.Log($"[NativeBridge] UploadFin path :" + path, LogLevel.Trace);
        // The path is stored before MBUIAudio is told, so code reading GameDataManager.RecordPath
        // during that call already sees it.
        GameDataManager.RecordPath = path;
        MBUIAudio.BackRecorderFin(path);
    }

    public void UploadFin(string ID)
    {
        TraceLog.Instance.Log($"[NativeBridge] UploadFin ID :" + ID, LogLevel.Trace);
        // The returned ID goes unchanged to MBUIAudio.SetRecodeURL.
        MBUIAudio.SetRecodeURL(ID);
    }

    public void UploadImageFin(string url)
    {
        TraceLog.Instance.Log($"[NativeBridge] UploadImageFin url :" + url, LogLevel.Trace);
        EditorMG.UploadImageFin(url);
    }

    public static void PostEvent(string _Event, string _Msg = "")
    {
        // When AppConst.IsDemo is true, every outgoing event is dropped silently and no Java class
        // is touched.
        if (AppConst.IsDemo) return;
        if (null == s_Android)
        {
            s_Android = new AndroidJavaClass("com.zenritra.roshop.UnityBridge");
        }
        // Both strings are passed to HandleEvent; events without a payload send an empty string,
        // not null.
        s_Android.CallStatic("HandleEvent", _Event, _Msg);
    }
}
