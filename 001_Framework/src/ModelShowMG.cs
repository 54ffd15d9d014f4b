/*
 * Runs the single-model viewer scene. On Start it fetches a background image named after
 * ShowModelName, loads the prefab of the same name through Addressables, and shows a guide prefab
 * if the guide is not finished. A loading overlay stays up until the load completes. On success
 * the model is instantiated under modelParent with touch controls; on failure a two-second tip
 * appears. ShowModelName must be set before the scene starts, as SceneMG.LoadModelShowScene does.
 * Back leaves for the demo or centre scene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.SceneManagement;

/// <summary>
/// 模型显示
/// </summary>
public class ModelShowMG : MonoBehaviour
{
    public GameObject loadingPrefab;
    public GameObject tipInfoPrefab;
    public RawImage bgRawImage;

    private Text tipInfoText;
    private GameObject modelPrefab;
    public GameObject modelParent;
    private AsyncOperationHandle<GameObject> loadHandle;

    /// <summary>
    /// Static so another scene can set it before this one loads; Init reads it once.
    /// </summary>
    public static string ShowModelName;

    // Start is called before the first frame update
    void Start()
    {
        Init();
    }

    private void Init()
    {
        NativeBridge.HideLoading();
        loadingPrefab.SetActive(true);
        var iconCtrl = bgRawImage.gameObject.AddComponent<IconCtrl>();
        string iconUrl = AppConst.ModelBgUrlPre + ShowModelName + ".png";
        iconCtrl.LoadIconByUrl(iconUrl);
        LoadModel(ShowModelName);
        CheckGuide();
    }

    private void CheckGuide()
    {
        if (!GameDataManager.IsGuideFinish())
        {
            var guide = Object.Instantiate(Resources.Load("Prefabs/guide") as GameObject);
            var canvas = GameObject.Find("Canvas");
            guide.transform.SetParent(canvas.transform, false);
        }
    }

    private void LoadModel(string name)
    {
        string log = $"[ModelShowScene] LoadModel name {name}";
        TraceLog.Instance.Log(log, LogLevel.Trace, true);
        loadingPrefab.SetActive(true);
        loadHandle = Addressables.LoadAssetAsync<GameObject>(name);
        // Completion runs OnLoadDone, which hides the loading overlay on both outcomes.
        loadHandle.Completed += OnLoadDone;
    }

    void OnLoadDone(AsyncOperationHandle<GameObject> obj)
    {
        if (obj.Status == AsyncOperationStatus.Succeeded)
        {
            GameObject prefab = obj.Result;
            string log = $"[ModelShowScene] 加载模型" + obj.DebugName + "成功";
            TraceLog.Instance.Log(log, LogLevel.Trace, true);
            modelPrefab = Instantiate(prefab);
            // Gives the viewer touch rotation, pinch scaling and idle spin.
            modelPrefab.AddComponent<ModelShowFinger>();
            modelPrefab.transform.SetParent(modelParent.transform, false);
            loadingPrefab.SetActive(false);
        }
        else
        {
            loadingPrefab.SetActive(false);
            string log = "[ModelShowScene] 加载模型失败:" + obj.ToString();
            TraceLog.Instance.Log(log, LogLevel.Error, true);
            ShowTipInfo("加载模型失败");
        }
    }

    /// <summary>
    /// 返回
    /// </summary>
    public void Back()
    {
        TraceLog.Instance.Log("[ModelShowScene] Back", LogLevel.Trace, true);
        NativeBridge.UnityExit();
        GameDataManager.NeedCheck = false;
        if (AppConst.IsDemo)
        {
            StartCoroutine(SwitchScene("DemoScene"));
        }
        else
        {
            StartCoroutine(SwitchScene("CenterScene"));
        }
    }

    IEnumerator SwitchScene(string name)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(name);
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        TraceLog.Instance.Log("[ModelShowScene] SwitchScene finish", LogLevel.Trace, true);
        // Reached only after the loop above sees the new scene fully loaded.
        NativeBridge.Pause();
    }

    void ShowTipInfo(string content)
    {
        // If a tip is already showing, its pending close is cancelled so the new message stays for
        // the full two seconds.
        if (tipInfoPrefab.activeSelf)
        {
            CancelInvoke();
        }
        // The Text on the child "Info" is looked up once and then cached.
        if (tipInfoText == null)
        {
            var infoNode = tipInfoPrefab.transform.Find("Info");
            tipInfoText = infoNode.GetComponent<Text>();
        }
        tipInfoText.text = content;
        tipInfoPrefab.SetActive(true);
        Invoke("CloseTipInfo", 2);
    }

    void CloseTipInfo()
    {
        tipInfoPrefab.SetActive(false);
    }

    void OnDestroy()
    {
        // The loaded model stays in memory until its handle is released; leaving the scene frees it.
        Addressables.Release(loadHandle);
    }

}
