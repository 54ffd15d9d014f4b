/*
 * Runs the home scene's start-up: it finds NativeBridge on the "MG" object and hides the loading
 * and alert panels. When NeedCheck is set, it also starts both config controllers. The AR check
 * runs when both controllers report back, or after a ten second fallback, whichever comes first.
 * The check requests camera permission, tests ARSession availability, and picks real or virtual AR
 * or shows the install alert, whose buttons then choose the mode. The scene-control methods resume
 * the native bridge and load a scene, using default IDs when input fields are empty.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using Framework;
using LitJson;

public class HomeSceneManger : MonoBehaviour
{

    //加载界面
    public GameObject loadingPrefab;
    public GameObject alertPrefab;
    private LoadingLogic loadingLogic;
    private NativeBridge nb;
    public Text text;
    public InputField m_InputField;
    public InputField m_MusicBoxID;
    public InputField m_Token;

    /// <summary>
    /// Counts OnFinish callbacks from the two config controllers; a count of 2 means both have
    /// finished.
    /// </summary>
    private int InitCount;
    private bool isNoTips;//不再提示

    // Start is called before the first frame update
    void Start()
    {

        InitScene();
    }

    // Update is called once per frame
    void Update()
    {

    }
    /// <summary>
    /// 初始化场景相关的游戏物体
    /// </summary>
    private void InitScene()
    {
        if (nb == null)
        {
            var obj = GameObject.Find("MG");
            nb = obj.GetComponent<NativeBridge>();
        }

        // Falls back to a scene object named Loading when the prefab field is not assigned in the
        // inspector.
        if (loadingPrefab == null)
        {
            loadingPrefab = GameObject.Find("Loading");
        }

        isNoTips = false;
        loadingPrefab.SetActive(false);
        alertPrefab.SetActive(false);
        loadingLogic = loadingPrefab.GetComponent<LoadingLogic>();

        if (GameDataManager.NeedCheck)
        {
            nb.Init("49172");
            // Ten second fallback, so the AR check still runs when a config callback never
            // arrives, as happens when a controller finds no usable cache file.
            Invoke("CheckPermissionAndSupport", 10f);

            Single<Controller>.Ins.ItemConfigCtl.Init(FinishInitItemConfig);
            Single<Controller>.Ins.AudioConfigCtl.Init(FinishInitItemConfig);

        }
    }

    private void FinishInitItemConfig()
    {
        InitCount++;
        // Both controllers share this callback, so the check starts on the second call. For
        // example, item config at 2 s and audio at 3 s trigger the check at 3 s instead of 10 s.
        if (InitCount == 2)
        {
            TraceLog.Instance.Log("FinishInitItemConfig Finsh");
            // Configs that come after the ten second fallback find the check already done.
            if (IsInvoking("CheckPermissionAndSupport"))
            {
                CancelInvoke("CheckPermissionAndSupport");
                CheckPermissionAndSupport();
            }
        }
    }
    private void CheckPermissionAndSupport()
    {
        CheckCameraPermission();
        // CheckSupport runs wrapped in CatchableEnumerator, with Exception passed in as its error
        // handler.
        StartCoroutine(new CatchableEnumerator(CheckSupport(), Exception));
    }

    private void CheckCameraPermission()
    {
        if (!Permission.HasUserAuthorizedPermission(Permission.Camera))
        {
            Permission.RequestUserPermission(Permission.Camera);
        }
    }

    /// <summary>
    /// Reports the error on screen and in the log, hides the loading panel and records
    /// FinishARCore.
    /// </summary>
    private void Exception(string ExceptionStr)
    {
        text.text = "Exception : " + ExceptionStr;
        Debug.LogError("Exception : " + ExceptionStr);
        loadingPrefab.SetActive(false);
        GameDataManager.FinishARCore();
    }

    IEnumerator CheckSupport()
    {
        // Check whether AR is supported.
        yield return ARSession.CheckAvailability();
        // Ready selects real AR. Otherwise, if IsFinishARCore holds, virtual AR is chosen without
        // asking. Only when neither holds is the install alert shown.
        if (ARSession.state == ARSessionState.Ready)
        {
            TraceLog.Instance.Log("支持则使用真实AR");
            GameDataManager.m_ARMode = ARMode.Real;
            NativeBridge.ARReady();
            yield break;
        }
        if (GameDataManager.IsFinishARCore())
        {
            TraceLog.Instance.Log("用户取消下载ARCore提示");
            GameDataManager.m_ARMode = ARMode.Virtual;
            NativeBridge.ARReady();
            yield break;
        }
        else
        {
            NativeBridge.HideLoading();
            alertPrefab.SetActive(true);
        }
    }
    public void Clear()
    {
        GameDataManager.ClearFinishARCore();
    }
    public void GoToDownloadAR()
    {
        // With the do-not-ask option ticked, FinishARCore is recorded first. That is the state
        // CheckSupport tests through IsFinishARCore before it shows the alert.
        if (isNoTips)
        {
            GameDataManager.FinishARCore();
        }
        NativeBridge.InstallARCore();
        alertPrefab.SetActive(false);
    }
    public void CancleDownLoad()
    {
        if (isNoTips)
        {
            GameDataManager.FinishARCore();
        }
        GameDataManager.m_ARMode = ARMode.Virtual;
        NativeBridge.ARReady();
        alertPrefab.SetActive(false);
    }

    /// <summary>
    /// Toggles the option on each click and shows or hides go to match, so go serves as the tick
    /// mark.
    /// </summary>
    public void NoTips(GameObject go)
    {
        if (isNoTips) 
        {
            isNoTips = false;
            go.SetActive(false);
            return;
        }
        isNoTips = true;
        go.SetActive(true);
    }


    #region scene control
    /// <summary>
    /// Each loader resumes the native bridge with an empty argument before switching scenes.
    /// </summary>
    public void LoadVituralScene()
    {
        nb.Resume("");
        ARVituralManager.ShowType = 1;
        SceneManager.LoadScene("ARVituralScene");
    }
    public void LoadScene()
    {
        nb.Resume("");
        SceneMG.LoadScene();
    }
    public void LoadSingleARScene(string name)
    {
        nb.Resume("");
        SceneMG.LoadSingleARScene(name);
    }
    public void LoadARBoxScene()
    {
        nb.Resume("");
        SceneManager.LoadScene("ARShowBoxScene");
    }
    public void LoadTestScene(string name)
    {
        nb.Resume("");
        LoadModelTestMG.ShowModelName = name;
        SceneManager.LoadScene("TestModel");
    }
    public void LoadModelShowScene(string name)
    {
        nb.Resume("");
        SceneMG.LoadModelShowScene(name);
    }
    public void LoadOtherBox()
    {
        nb.Resume("");
        string ID = "";
        // An empty field falls back to box ID 49172, the same ID passed to nb.Init.
        if (m_InputField.text.Length < 1)
        {
            ID = "49172";
        }
        else
        {
            ID = m_InputField.text;
        }
        SceneMG.LoadOtherARBox(ID);
    }
    public void LoadReadMusicBox()
    {
        nb.Resume("");
        string ID = "";
        if (m_MusicBoxID.text.Length < 1)
        {
            // An empty music box ID gives 8 for reading, while the edit and AR loaders below
            // default to 6.
            ID = "8";
        }
        else
        {
            ID = m_MusicBoxID.text;
        }
        SceneMG.LoadReadMusicBox(ID);
    }
    public void LoadEditMusicBox()
    {
        nb.Resume("");
        string ID = "";
        if (m_MusicBoxID.text.Length < 1)
        {
            ID = "6";
        }
        else
        {
            ID = m_MusicBoxID.text;
        }
        // An empty token field stores an empty token, replacing any earlier one.
        if (m_Token.text.Length < 1)
        {
            GameDataManager.Token = "";
        }
        else
        {
            GameDataManager.Token = m_Token.text;
        }
        SceneMG.LoadEditorMusicBox(ID);
    }

    public void LoadARMusicBox()
    {
        nb.Resume("");
        string ID = "";
        if (m_MusicBoxID.text.Length < 1)
        {
            ID = "6";
        }
        else
        {
            ID = m_MusicBoxID.text;
        }
        SceneMG.LoadARMusicBox(ID);
    }

    public void LoadARVituralMusicBox()
    {
        nb.Resume("");
        string ID = "";
        if (m_MusicBoxID.text.Length < 1)
        {
            ID = "6";
        }
        else
        {
            ID = m_MusicBoxID.text;
        }
        SceneMG.LoadVituralMusicBox(ID);
    }
    #endregion
}
