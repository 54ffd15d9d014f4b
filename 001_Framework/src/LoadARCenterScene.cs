/*
 * Runs the AR center scene's start-up check. Start hides the loading and alert panels and, when
 * NeedCheck is set, starts both config controllers. The AR check then runs when both controllers
 * report back or after ten seconds, whichever is first. The check requests camera permission and
 * picks real or virtual AR, or shows the install alert whose buttons decide instead.
 * LoadARBoxScene opens the AR scene only in real mode, and otherwise shows a confirm box whose
 * BackTo hands control back to the native side.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using UnityEngine.XR.ARFoundation;
using Framework;

public class LoadARCenterScene : MonoBehaviour
{
    //加载界面
    public GameObject loadingPrefab;
    public GameObject alertPrefab;
    private LoadingLogic loadingLogic;

    private int InitCount;
    private bool isNoTips;//不再提示

    // Start is called before the first frame update
    void Start()
    {
        InitScene();
        InitCount = 0;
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
            // Runs the AR check after ten seconds even when a config callback never comes, such as
            // when no cache file loads.
            Invoke("CheckPermissionAndSupport", 10f);

            Single<Controller>.Ins.ItemConfigCtl.Init(FinishInitItemConfig);
            Single<Controller>.Ins.AudioConfigCtl.Init(FinishInitItemConfig);

        }
    }

    private void FinishInitItemConfig()
    {
        InitCount++;
        // The two controllers share this callback, so only the second call can start the check
        // early.
        if (InitCount == 2)
        {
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
        StartCoroutine(new CatchableEnumerator(CheckSupport(), Exception));
    }

    private void CheckCameraPermission()
    {
        if (!Permission.HasUserAuthorizedPermission(Permission.Camera))
        {
            Permission.RequestUserPermission(Permission.Camera);
        }
    }
    private void Exception(string ExceptionStr)
    {
        // Only logs the error, hides the loading panel and records FinishARCore; nothing is shown
        // on screen.
        TraceLog.Instance.Log("Exception : " + ExceptionStr, LogLevel.Error);
        loadingPrefab.SetActive(false);
        GameDataManager.FinishARCore();
    }

    IEnumerator CheckSupport()
    {
        // Check whether AR is supported.
        yield return ARSession.CheckAvailability();
        // Ready gives real AR. Otherwise IsFinishARCore decides between virtual AR without asking
        // and showing the install alert.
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

    public void GoToDownloadAR()
    {
        // When the do-not-ask option is ticked, FinishARCore is recorded, which is the state
        // CheckSupport tests before it shows the alert again.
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
    /// Each click flips the option and shows or hides go to match.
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
    /// Static, so it needs no instance of this class. In virtual mode it opens the ConfirmBox under
    /// the Canvas instead of loading the AR scene.
    /// </summary>
    public static void LoadARBoxScene()
    {
        if (GameDataManager.m_ARMode == ARMode.Real)
        {
            SceneMG.LoadSceneByName("ARShowBoxScene");
        }
        else
        {
            GameObject.Find("Canvas").transform.Find("ConfirmBox").gameObject.SetActive(true);
        }

    }
    public void BackTo()
    {
        // Hides the ConfirmBox first so it is closed when Unity is resumed later.
        GameObject.Find("Canvas").transform.Find("ConfirmBox").gameObject.SetActive(false);
        NativeBridge.UnityExit();//跳到主页
        NativeBridge.Pause();//挂起unity
    }
    #endregion
}
