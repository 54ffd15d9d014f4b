/*
 * Shows one model in a test scene. On start it hides the native loading view, loads a background
 * image and loads the model named by the static ShowModelName through Addressables. It also starts
 * the guide if the guide is not finished. OnLoadDone instantiates the loaded prefab under
 * modelParent, swapping out any model already there, and keeps its handle so it can be released
 * later. A failed load shows a tip for two seconds. The public LoadModel overload loads whatever
 * name is typed into the input field through the same callback.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
/// <summary>
/// 加载模型测试
/// </summary>
public class LoadModelTestMG : MonoBehaviour
{
    public InputField m_InputField;
    public GameObject loadingPrefab;
    public GameObject tipInfoPrefab;
    public RawImage bgRawImage;

    private Text tipInfoText;
    private GameObject modelPrefab;
    public GameObject modelParent;
    private AsyncOperationHandle<GameObject> modelHandle;
    /// <summary>
    /// Must be set before this scene starts, since Init reads it once for both the background URL
    /// and the model key.
    /// </summary>
    public static string ShowModelName;

    void Start()
    {
        Init();
    }

    private void Init()
    {
        NativeBridge.HideLoading();
        loadingPrefab.SetActive(true);
        IconCtrl icon = bgRawImage.gameObject.AddComponent<IconCtrl>();
        // The background URL is AppConst.ModelBgUrlPre followed by the model name and ".png".
        string url = AppConst.ModelBgUrlPre + ShowModelName + ".png";
        icon.LoadIconByUrl(url);
        LoadModel(ShowModelName);
        CheckGuide();
    }

    private void CheckGuide()
    {
        if (!GameDataManager.IsGuideFinish())//需要引导
        {
            // The guide prefab is loaded from Resources and placed under the object named Canvas,
            // keeping its local layout.
            GameObject go = Object.Instantiate(Resources.Load("Prefabs/guide") as GameObject);
            GameObject canvas = GameObject.Find("Canvas");
            go.transform.SetParent(canvas.transform, false);
        }
    }

    private void LoadModel(string name)
    {
        TraceLog.Instance.Log("[ModelShowScene] LoadModel name " + name, LogLevel.Trace);
        loadingPrefab.SetActive(true);
        Addressables.LoadAssetAsync<GameObject>(name).Completed += OnLoadDone;
    }

    void OnLoadDone(AsyncOperationHandle<GameObject> obj)
    {

        if (obj.Status == AsyncOperationStatus.Succeeded)
        {
            GameObject go = obj.Result;
            string logText = "[ModelShowScene] 加载模型" + obj.DebugName + "成功";
            TraceLog.Instance.Log(logText, LogLevel.Trace);

            modelPrefab = Instantiate(go);
            // Each shown instance gets a ModelShowFinger component.
            modelPrefab.AddComponent<ModelShowFinger>();

            if (modelParent.transform.childCount > 0)
            {
                // DestroyImmediate removes the old child at once, so the new model becomes child 0
                // in the same frame.
                DestroyImmediate(modelParent.transform.GetChild(0).gameObject);
                // The replaced model's asset is released with it.
                Addressables.Release(modelHandle);
            }
            // The new handle is kept until the next swap or OnDestroy releases it.
            modelHandle = obj;

            // Passing false keeps the prefab's local position, rotation and scale relative to
            // modelParent.
            modelPrefab.transform.SetParent(modelParent.transform, false);

            loadingPrefab.SetActive(false);
        }
        else
        {
            loadingPrefab.SetActive(false);
            string logText = "[ModelShowScene] 加载模型失败:" + obj.ToString();
            TraceLog.Instance.Log(logText, LogLevel.Error);
            ShowTipInfo("加载模型失败");
        }

    }

    private void ShowTipInfo(string content)
    {
        if (tipInfoPrefab.activeSelf)
        {
            // CancelInvoke drops the pending close of an earlier tip, so a new tip stays up for
            // the full 2 seconds; it also cancels any other Invoke on this component.
            CancelInvoke();
        }
        if (tipInfoText == null)
        {
            // The text is looked up once, in the child named Info, and then cached.
            Transform info = tipInfoPrefab.transform.Find("Info");
            tipInfoText = info.GetComponent<Text>();
        }
        tipInfoText.text = content;
        tipInfoPrefab.SetActive(true);
        Invoke("CloseTipInfo", 2f);
    }

    private void CloseTipInfo()
    {
        tipInfoPrefab.SetActive(false);
    }

    /// <summary>
    /// Only a handle from a successful load is valid; before any load, the release is skipped.
    /// </summary>
    void OnDestroy()
    {
        // The shown model's asset is released when the scene goes.
        if (modelHandle.IsValid())
        {
            Addressables.Release(modelHandle);
        }
    }

    public void LoadModel()
    {
        // Unlike the startup load, this does not show the loading overlay, though OnLoadDone still
        // hides it.
        Addressables.LoadAssetAsync<GameObject>(m_InputField.text).Completed += OnLoadDone;
    }
}
