/*
 * Runs an AR scene that fetches a music box description from a server, builds the box from
 * addressable models, and lets the user place it by tapping a detected plane. Init hides the box,
 * shows a loading popup and starts the request coroutine; the reply is parsed twice, first as an
 * envelope and then as its Detail string, into m_MBJsonData. SetMusicBoxPlatform then instantiates
 * the platform, and on success CombineMusicObjects instantiates every part, counting each one to
 * decide when MusicPartLoadFinish shows the box under aRParentPrefab. Meanwhile Update raycasts
 * touches against planes until the first hit. Placement and loading can finish in either order,
 * and whichever comes second starts the music. Failures offer a retry dialog that reruns the
 * request or the platform load, or leaves through Back.
 */
using System.Collections;
using Framework;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;

public class ARShowMusicBoxSceneManager : MonoBehaviour
{
    /// <summary>
    /// Shared buffer that Raycast refills on each call, so no new list is made per frame; only
    /// index 0 is read, the hit ARFoundation orders nearest first.
    /// </summary>
    static List<ARRaycastHit> s_Hits = new List<ARRaycastHit>();

    /// <summary>
    /// Init reads both the raycast manager and the plane manager from this object, so it must carry
    /// both components.
    /// </summary>
    public GameObject sessionOrignPrefab;
    /// <summary>
    /// Anchor moved to the tapped pose and kept inactive until then; MusicPartLoadFinish reparents
    /// the finished box under it.
    /// </summary>
    public GameObject aRParentPrefab;

    public GameObject snapGo;

    public GameObject changeBtn;

    public GameObject UIRootGo;
    public GameObject ShowUIGo;
    public GameObject HiddenUIGo;

    ARRaycastManager m_RaycastManager;
    ARPlaneManager m_ARPlaneManager;
    /// <summary>
    /// True from Init until the first plane hit. MusicPartLoadFinish also reads it: false there
    /// means the user has already placed the box.
    /// </summary>
    bool canPlane ;
    /// <summary>
    /// Only while this is true does ChangeModel toggle ShowUIGo.
    /// </summary>
    bool isHiddenUI;

    /// <summary>
    /// Stays null until ReadMusicBoxConfig succeeds; the platform, part and music steps all read
    /// from it.
    /// </summary>
    private MBJsonData m_MBJsonData;

    void Start()
    {
        DataAnalysis.Instance.SceneEnter("音乐盒AR场景", -1);
        Init();
    }

    void Init()
    {
        m_RaycastManager = sessionOrignPrefab.GetComponent<ARRaycastManager>();
        m_ARPlaneManager = sessionOrignPrefab.GetComponent<ARPlaneManager>();
        isHiddenUI = false;
        ShowUIGo.SetActive(false);
        HiddenUIGo.SetActive(true);
        UIRootGo.SetActive(true);
        
        // The factory root must exist before Box is touched; the box stays hidden until every part
        // has finished loading.
        ARMusicBoxItemFactory.Ins.CreateRoot();
        ARMusicBoxItemFactory.Ins.Box.gameObject.SetActive(false);
        aRParentPrefab.SetActive(false);
        PopUpUtil.Ins.ShowLoading();
        NativeBridge.HideLoading();
        // Taps are accepted at once, even before the config arrives; the two paths meet in
        // PlaneModel and MusicPartLoadFinish.
        canPlane = true;
        LoadMusciBox();
    }

    private void Update()
    {
        // After one successful placement this method does nothing for the rest of the scene.
        if (!canPlane)
        {
            return;
        }

        if (!TryGetTouchPosition(out var touchPosition))
        {
            return;
        }

        // PlaneWithinPolygon only hits inside a detected plane's boundary. A tap that misses
        // leaves canPlane true, so the next frame tries again.
        if (m_RaycastManager.Raycast(touchPosition, s_Hits, TrackableType.PlaneWithinPolygon))
        {
            var hitPose = s_Hits[0].pose;
            PlaneModel(hitPose.position, hitPose.rotation);
            // Hides the planes found so far and turns off both managers, which makes placement
            // happen only once.
            m_ARPlaneManager.SetTrackablesActive(false);
            m_RaycastManager.enabled = false;
            m_ARPlaneManager.enabled = false;
            canPlane = false;
        }
    }

    private bool TryGetTouchPosition(out Vector2 touchPosition)
    {
        // Reads the first touch in any phase, so a finger held on the screen is retried every
        // frame until it lands on a plane.
        if (Input.touchCount > 0)
        {
            touchPosition = Input.GetTouch(0).position;
            return true;
        }
        touchPosition = default;
        return false;
    }

    void LoadMusciBox()
    {
        TraceLog.Instance.Log("[ARShowMusicBoxScene] LoadModel name " + this.name);
        StartCoroutine(RequestMusciBoxConfig());
    }

    IEnumerator RequestMusciBoxConfig()
    {
        // CombineMusicObjects counts up from zero, and a retry re-enters this coroutine, so the
        // counter is cleared before each request.
        musicPartCount = 0;

        //请求中
        string url = "http://nft.example/box/BoxDetail";
        WWWForm form = new WWWForm();
        form.AddField("BoxID", GameDataManager.BoxID);

        //网络请求
        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            // A request taking longer than five seconds ends with a non-success result and falls
            // into the retry branch below.
            request.timeout = 5;
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                TraceLog.Instance.Log("[ARShowMusicBoxScene] RequestMusciBoxConfig" + request.error + "\n" + request.error, LogLevel.Error);

                PopUpUtil.Ins.HideLoading();
                // Retry restarts this whole coroutine, and exit leaves the scene through Back.
                PopUpUtil.Ins.InitConfirm("网络异常", "网络请求发生错误，是否选择重试", "重试", "退出", RetryRequestConfig, Exist);
                PopUpUtil.Ins.ShowConfirm();
                yield break;
            }

            string json = request.downloadHandler.text;

            if (json == null)
            {
                TraceLog.Instance.Log("[ARShowMusicBoxScene] UpdateModelConfig 请求返回为空", LogLevel.Error);
                PopUpUtil.Ins.HideLoading();
                PopUpUtil.Ins.InitConfirm("网络错误", "网络请求发生错误，是否选择重试", "重试", "退出", RetryRequestConfig, Exist);
                PopUpUtil.Ins.ShowConfirm();
                yield break;
            }

            TraceLog.Instance.Log("[ARShowMusicBoxScene] RequestMusciBoxConfig 请求返回数据Json" + json);

            // Stays null when the body fails to parse, which sends it to the same retry dialog
            // below.
            JsonData data = null;
            try
            {
                data = JsonMapper.ToObject(json);
            }
            catch (System.Exception)
            {
                // A body that is not JSON is handled as an empty one below.
            }

            // Like the other failures, this path offers a retry dialog.
            if (data == null)
            {
                TraceLog.Instance.Log("[ARShowMusicBoxScene]  RequestMusciBoxConfig 请求返回数据 Json 为空", LogLevel.Error);
                PopUpUtil.Ins.HideLoading();
                PopUpUtil.Ins.InitConfirm("网络异常", "网络请求发生错误，是否选择重试", "重试", "退出", RetryRequestConfig, Exist);
                PopUpUtil.Ins.ShowConfirm();
                yield break;
            }

            // Detail is itself a JSON string, parsed a second time in ReadMusicBoxConfig. A body
            // without ErrorCode is handled as an error code.
            if (data.IsObject && data.ContainsKey("ErrorCode") && data["ErrorCode"].ToString() == "0")
            {
                var detail = data["Detail"].ToString();
                ReadMusicBoxConfig(detail);
            }
            else
            {
                PopUpUtil.Ins.HideLoading();
                PopUpUtil.Ins.InitConfirm("网络异常", "网络请求发生错误，是否选择重试", "重试", "退出", RetryRequestConfig, Exist);
                PopUpUtil.Ins.ShowConfirm();
                yield break;
            }
        }
    }

    /// <summary>
    /// Expects Detail JSON holding Env, Platform, Music and Objects. Every field is read with
    /// ToString, so a missing key or a value of the wrong shape throws into the catch below, which
    /// shows a tip but offers no retry.
    /// </summary>
    public void ReadMusicBoxConfig(string content)
    {
        try
        {
            // An empty Detail gives only a tip, with no retry; the user has to leave and come
            // back.
            if (content == null || content.Length < 1)
            {
                TraceLog.Instance.Log("[ARShowMusicBoxScene] ReadMusicBoxConfig 数据为空 ：", LogLevel.Error);
                PopUpUtil.Ins.ShowTipWindow("数据加载失败，请退出界面重试", 5f);
                PopUpUtil.Ins.HideLoading();
                return;
            }

            JsonData detail = JsonMapper.ToObject(content);
            m_MBJsonData = new MBJsonData();
            m_MBJsonData.Env = detail["Env"].ToString();

            ObjectItem Plat = new ObjectItem();
            Plat.ID = detail["Platform"]["ID"].ToString();
            Plat.Position = detail["Platform"]["Position"].ToString();
            Plat.Rotation = detail["Platform"]["Rotation"].ToString();
            Plat.Scale = detail["Platform"]["Scale"].ToString();
            m_MBJsonData.Platform = Plat;

            Music music = new Music();
            music.Sort = detail["Music"]["Sort"].ToString();
            music.BGM = detail["Music"]["BGM"].ToString();
            // Each MixAudios entry keeps its ID and its volume as text; the volume is parsed only
            // later, in SetMixAudio.
            for (int i = 0; i < detail["Music"]["MixAudios"].Count; i++)
            {
                MixAudioItem item = new MixAudioItem();
                item.ID = detail["Music"]["MixAudios"][i]["ID"].ToString();
                item.Volumn = detail["Music"]["MixAudios"][i]["Volumn"].ToString();
                music.MixAudios.Add(item);
            }

            music.Record = detail["Music"]["Record"].ToString();

            m_MBJsonData.Music = music;

            // This order is the order loads are started in; their completions may come back in any
            // order.
            for (int i = 0; i < detail["Objects"].Count; i++)
            {
                ObjectItem item = new ObjectItem();
                item.ID = detail["Objects"][i]["ID"].ToString();
                item.Position = detail["Objects"][i]["Position"].ToString();
                item.Rotation = detail["Objects"][i]["Rotation"].ToString();
                item.Scale = detail["Objects"][i]["Scale"].ToString();
                item.Color = detail["Objects"][i]["Color"].ToString();
                m_MBJsonData.Objects.Add(item);
            }

            // The placement hint is shown only if the user has not already tapped a plane.
            if (canPlane)
            {
                PopUpUtil.Ins.ShowTipWindow("请对准平面 缓慢移动镜头", 5f);
            }

            // Runs inside the try, so a synchronous throw here is caught too; exceptions in its
            // async completion callback are not.
            SetMusicBoxPlatform();
        }
        catch (System.Exception e)
        {
            TraceLog.Instance.Log("[ARShowMusicBoxScene] ReadMusicBoxConfig 解析数据异常 ：" + e, LogLevel.Error);
            PopUpUtil.Ins.ShowTipWindow("解析数据异常，请退出界面重试", 5f);
            PopUpUtil.Ins.HideLoading();
        }
    }
    /// <summary>
    /// A missing platform config offers a retry of the whole request, while a failed instantiate
    /// offers a retry of only this method.
    /// </summary>
    public void SetMusicBoxPlatform()
    {
        var platfrom = m_MBJsonData.Platform;
        var platConfig = Controller.Ins.ItemConfigCtl.GetConfigByID(platfrom.ID);
        if (platConfig == null)
        {
            PopUpUtil.Ins.HideLoading();
            PopUpUtil.Ins.InitConfirm("资源加载错误", "音乐盒基础资源加载失败，是否重试", "重试", "退出", RetryRequestConfig, Exist);
            PopUpUtil.Ins.ShowConfirm();
            TraceLog.Instance.Log("[ARShowMusicBoxScene] SetMusicBoxPlatform Error", LogLevel.Error);
            return;
        }
        var handle = Addressables.InstantiateAsync(platConfig.Model);
        handle.Completed += ret =>
        {
            if (ret.Status == AsyncOperationStatus.Succeeded)
            {
                var obj = ret.Result;
                obj.name = platfrom.ID;
                Vector3 position = Vector3Parse(platfrom.Position);
                Quaternion rotation = Vector4Parse(platfrom.Rotation);
                Vector3 scale = Vector3Parse(platfrom.Scale);
                // Parents the instance into the factory group named by the config's Sort. Position
                // and rotation are then world values, but localScale is relative to that parent.
                ARMusicBoxItemFactory.Ins.SetParent(obj.transform, platConfig.Sort);
                obj.transform.position = position;
                obj.transform.rotation = rotation;
                obj.transform.localScale = scale;
                PopUpUtil.Ins.HideLoading();
                // Parts are loaded only after the platform instance exists, and
                // MusicPartLoadFinish reads the factory's Platform.
                CombineMusicObjects();
            }
            else
            {
                PopUpUtil.Ins.HideLoading();
                TraceLog.Instance.Log("[ARShowMusicBoxScene] SetMusicBoxPlatform Error", LogLevel.Error);
                PopUpUtil.Ins.InitConfirm("资源加载错误", "音乐盒基础资源加载失败，是否重新加载", "重试", "退出", SetMusicBoxPlatform, Exist);
                PopUpUtil.Ins.ShowConfirm();
            }
        };
    }
    /// <summary>
    /// Counts the parts that have finished for any reason (loaded, failed, or skipped for lack of a
    /// config), compared against Objects.Count.
    /// </summary>
    int musicPartCount;
    void CombineMusicObjects()
    {
        // Example: with three objects, one of them missing a config, the loop leaves the count at
        // 1. Two completions then raise it to 3, and the one that reaches 3 calls
        // MusicPartLoadFinish.
        for (int i = 0; i < m_MBJsonData.Objects.Count; i++)
        {
            var item = m_MBJsonData.Objects[i];
            var config = Controller.Ins.ItemConfigCtl.GetConfigByID(item.ID);

            // A part with no item config is skipped and counted as a failed load, so the other
            // parts still load and the box is still shown.
            if (config == null)
            {
                musicPartCount++;
                continue;
            }
            var handle = Addressables.InstantiateAsync(config.Model);
            // item and config are declared inside the loop body, so each callback keeps its own
            // part's values.
            handle.Completed += ret =>
            {
                musicPartCount++;
                if (ret.Status == AsyncOperationStatus.Succeeded)
                {
                    var obj = ret.Result;
                    obj.name = item.ID;
                    Vector3 position = Vector3Parse(item.Position);
                    Quaternion rotation = Vector4Parse(item.Rotation);
                    Vector3 scale = Vector3Parse(item.Scale);
                    SetColor(obj, item.Color);
                    ARMusicBoxItemFactory.Ins.SetParent(obj.transform, config.Sort);
                    obj.transform.position = position;
                    obj.transform.rotation = rotation;
                    obj.transform.localScale = scale;
                    // Only parts whose play mode is clickable or loopable get an EffectItem.
                    if (config.PlayCtlMode.Clickable || config.PlayCtlMode.Loopable)
                    {
                        obj.AddComponent<EffectItem>();
                    }
                    // A failed load also increments musicPartCount, so the finish check runs in
                    // both branches; otherwise one failed part would leave the box hidden forever.
                    if (musicPartCount >= m_MBJsonData.Objects.Count)
                    {
                        MusicPartLoadFinish();
                    }
                }
                else
                {
                    if (musicPartCount >= m_MBJsonData.Objects.Count)
                    {
                        MusicPartLoadFinish();
                    }
                    TraceLog.Instance.Log("[ARShowMusicBoxScene] CombineMusicObjects Object : " + config.Name + "Error", LogLevel.Error);
                }
            };
        }
        // With no parts to load (none, or none with a config) no completion fires, so the box is
        // shown here.
        if (musicPartCount >= m_MBJsonData.Objects.Count)
        {
            MusicPartLoadFinish();
        }
    }

    /// <summary>
    /// Lifts the box by a tenth of the platform's world-space renderer height, for example a height
    /// of 2 gives 0.2. It looks for a MeshRenderer on the platform first, then in its children
    /// including inactive ones; with none found it uses 0.
    /// </summary>
    private void MusicPartLoadFinish()
    {
        float boxY = 0;
        var platformRenderer = ARMusicBoxItemFactory.Ins.Platform.GetComponent<MeshRenderer>();
        if (platformRenderer == null)
        {
            platformRenderer = ARMusicBoxItemFactory.Ins.Platform.GetComponentInChildren<MeshRenderer>(true);
        }
        if (platformRenderer != null)
        {
            boxY = platformRenderer.bounds.size.y * 0.1f;
        }
        ARMusicBoxItemFactory.Ins.Box.localPosition = new Vector3(0, boxY, 0);
        ARMusicBoxItemFactory.Ins.Box.localScale = new Vector3(0.1f, 0.1f, 0.1f);
        ARMusicBoxItemFactory.Ins.Box.gameObject.SetActive(true);
        // With worldPositionStays false, the local position and scale set just above stay relative
        // to aRParentPrefab.
        ARMusicBoxItemFactory.Ins.Box.SetParent(this.aRParentPrefab.transform, false);
        ARMusicBoxItemFactory.Ins.Platform.gameObject.AddComponent<ARVituralMusicBoxTraslate>();
        // Placed before it had loaded, the box starts now as PlaneModel starts a shown one.
        if (!canPlane)
        {
            SetMusic();
            EditorMG._g_Play?.Invoke();
        }
    }

    #region 设置背景音
    /// <summary>
    /// Audio starts only once the box is placed and shown, not when the config loads. An unknown
    /// Sort value plays nothing.
    /// </summary>
    void SetMusic()
    {
        // Exactly one source is chosen: the BGM config, all MixAudios together, or the recording
        // URL.
        switch (m_MBJsonData.Music.Sort)
        {
            case "BGM":
                SetBGM();
                break;
            case "MixAudios":
                SetMixAudio();
                break;
            case "Record":
                SetRecord();
                break;
            default:
                break;
        }
    }

    void SetBGM()
    {
        // An empty BGM ID is logged and no audio object is created.
        if (m_MBJsonData.Music.BGM.Length < 1)
        {
            TraceLog.Instance.Log("[ARShowMusicBoxScene] SetBGM BGM ID is Null", LogLevel.Error);
            return;
        }
        var audioconfig = Controller.Ins.AudioConfigCtl.GetConfigByID(m_MBJsonData.Music.BGM);
        if (audioconfig != null)
        {
            GameObject go = new GameObject(audioconfig.ID);
            AudioUtil bgmAu = go.AddComponent<AudioUtil>();
            bgmAu.LoadAudioByName(audioconfig.FileName, 1.0f, true);
            bgmAu.SetLoop(true);

            // The looping BGM object goes into the factory's BGM group.
            ARMusicBoxItemFactory.Ins.SetParent(go.transform, "BGM");
        }
        else
        {
            TraceLog.Instance.Log("[ARShowMusicBoxScene] SetBGM BGM Config ID is Not Exist", LogLevel.Error);
        }
    }

    /// <summary>
    /// Holds one source per MixAudios entry that has a config. They are started together once every
    /// entry has finished.
    /// </summary>
    List<AudioUtil> mixAudioSource;
    /// <summary>
    /// Counts the entries that are loaded, failed or missing; it must reach MixAudios.Count before
    /// any source plays.
    /// </summary>
    int LoadMixAudioCount;
    void SetMixAudio()
    {
        if (m_MBJsonData.Music.MixAudios.Count < 1)
        {
            TraceLog.Instance.Log("[ARShowMusicBoxScene] SetMixAudio MixAudios is Empty", LogLevel.Error);
            return;
        }
        // Cleared on each call, so a repeat call does not add to the earlier count or sources.
        LoadMixAudioCount = 0;
        if (mixAudioSource == null)
        {
            mixAudioSource = new List<AudioUtil>();
        }
        mixAudioSource.Clear();
        for (int i = 0; i < m_MBJsonData.Music.MixAudios.Count; i++)
        {
            var item = m_MBJsonData.Music.MixAudios[i];

            var audioconfig = Controller.Ins.AudioConfigCtl.GetConfigByID(item.ID);
            if (audioconfig != null)
            {
                GameObject go = new GameObject(audioconfig.ID);
                AudioUtil au = go.AddComponent<AudioUtil>();
                au.onFinish += AuidoOnLoadSuccess;
                au.onFailed += AuidoOnLoadFailed;
                ARMusicBoxItemFactory.Ins.SetParent(go.transform, "Audio");
                // A volume that fails to parse leaves 0. "0.5" parses as 0.5 whatever the device
                // locale.
                float.TryParse(item.Volumn, NumberStyles.Float, CultureInfo.InvariantCulture, out var volumnValue);
                // Playback is held back here; AuidoOnLoadSuccess and AuidoOnLoadFailed call Play
                // on every source once the count is complete.
                au.LoadAudioByName(audioconfig.FileName, volumnValue, false);
                au.SetLoop(true);
                mixAudioSource.Add(au);
            }
            else
            {
                TraceLog.Instance.Log("[ARShowMusicBoxScene] SetMixAudio MixAudioConfig ID is Not Exist", LogLevel.Error);
                // Only configs that exist get a source, yet completion compares against the full
                // MixAudios count, so a missing config is counted as a failed load.
                LoadMixAudioCount++;
            }
        }
    }


    /// <summary>
    /// Loads the recording from the URL in the config instead of from an audio config ID.
    /// </summary>
    void SetRecord()
    {
        if (m_MBJsonData.Music.Record.Length < 1)
        {
            TraceLog.Instance.Log("[ARShowMusicBoxScene] SetRecord Url is Null", LogLevel.Error);
            return;
        }
        // A fixed name is used because the recording has no config ID to name it by.
        GameObject go = new GameObject("RecordAudio");
        AudioUtil recordAud = go.AddComponent<AudioUtil>();
        recordAud.LoadRecordByUrl(m_MBJsonData.Music.Record, 1.0f, true);
        recordAud.SetLoop(true);

        ARMusicBoxItemFactory.Ins.SetParent(go.transform, "Record");
    }
    #endregion


    /// <summary>
    /// Example: with three mix entries, one missing a config, the count is 1 after SetMixAudio. Two
    /// callbacks bring it to 3, and the last one starts both sources in the same frame so they
    /// begin together.
    /// </summary>
    private void AuidoOnLoadSuccess()
    {
        LoadMixAudioCount++;
        if (LoadMixAudioCount >= m_MBJsonData.Music.MixAudios.Count)
        {
            for (int i = 0; i < mixAudioSource.Count; i++)
            {
                mixAudioSource[i].Play();
            }
        }
    }

    /// <summary>
    /// A failed load still counts, so the others still start. The failed source stays in the list
    /// and also gets Play.
    /// </summary>
    private void AuidoOnLoadFailed()
    {
        TraceLog.Instance.Log("[ARShowMusicBoxScene] SetMixAudio AuidoOnLoadFailed", LogLevel.Error);
        LoadMixAudioCount++;
        if (LoadMixAudioCount >= m_MBJsonData.Music.MixAudios.Count)
        {
            for (int i = 0; i < mixAudioSource.Count; i++)
            {
                mixAudioSource[i].Play();
            }
        }
    }

    /// <summary>
    /// Re-enters the request coroutine, which clears musicPartCount before loading again.
    /// </summary>
    void RetryRequestConfig()
    {
        StartCoroutine(RequestMusciBoxConfig());
    }

    void Exist()
    {
        // The exit choice of every retry dialog ends here, leaving the scene the same way the back
        // button does.
        Back();
    }

    #region 工具方法
    /// <summary>
    /// Expects "(x, y, z)"; parentheses are stripped and values split on commas. The values use a
    /// dot as decimal separator whatever the device locale.
    /// </summary>
    public Vector3 Vector3Parse(string vecStr)
    {
        vecStr = vecStr.Replace("(", "");
        vecStr = vecStr.Replace(")", "");

        string[] s = vecStr.Split(',');

        return new Vector3(float.Parse(s[0], CultureInfo.InvariantCulture), float.Parse(s[1], CultureInfo.InvariantCulture), float.Parse(s[2], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// The four values go straight in as x, y, z, w: they are not normalized and not read as Euler
    /// angles.
    /// </summary>
    public Quaternion Vector4Parse(string vecStr)
    {
        vecStr = vecStr.Replace("(", "");
        vecStr = vecStr.Replace(")", "");

        string[] s = vecStr.Split(',');

        return new Quaternion(float.Parse(s[0], CultureInfo.InvariantCulture), float.Parse(s[1], CultureInfo.InvariantCulture), float.Parse(s[2], CultureInfo.InvariantCulture), float.Parse(s[3], CultureInfo.InvariantCulture));
    }

    public void SetColor(GameObject go, string colorStr)
    {
        // A string of length 0 or 1 leaves the model's colors as they are. Otherwise four values
        // are expected, for example "(1, 0, 0, 1)" for opaque red.
        if (colorStr.Length <= 1)
        {
            return;
        }
        colorStr = colorStr.Replace("(", "");
        colorStr = colorStr.Replace(")", "");
        string[] s = colorStr.Split(',');
        Color color = new Color(float.Parse(s[0], CultureInfo.InvariantCulture), float.Parse(s[1], CultureInfo.InvariantCulture), float.Parse(s[2], CultureInfo.InvariantCulture), float.Parse(s[3], CultureInfo.InvariantCulture));
        Renderer rd = go.GetComponent<Renderer>();
        if (null != rd)
        {
            // Renderer.material gives each renderer its own material instance, so the color does
            // not change the shared asset.
            rd.material.SetColor("_Color", color);
        }
        // GetComponentsInChildren also returns the renderer on go itself, so every renderer in the
        // hierarchy gets the color.
        var rds = go.GetComponentsInChildren<Renderer>();
        foreach (var item in rds)
        {
            item.material.SetColor("_Color", color);
        }
    }

    private void PlaneModel(Vector3 postion, Quaternion roration)
    {
        // Moves and shows the anchor. The box, once loaded, is its child and appears at this pose.
        aRParentPrefab.transform.position = postion;
        aRParentPrefab.transform.rotation = roration;
        aRParentPrefab.SetActive(true);
        // A box placed before it has loaded (or before its config has arrived) starts its music in
        // MusicPartLoadFinish.
        if (ARMusicBoxItemFactory.Ins.Box.gameObject.activeSelf)
        {
            SetMusic();
        }
        EditorMG._g_Play?.Invoke();
    }

    #endregion

    #region 方法
    /// <summary>
    /// Does something only after HiddenUI; it then flips ShowUIGo on and off.
    /// </summary>
    public void ChangeModel()
    {
        if (isHiddenUI)
        {
            if (ShowUIGo.activeSelf == true)
            {
                ShowUIGo.SetActive(false);
            }
            else
            {
                ShowUIGo.SetActive(true);
            }
        }
    }

    public void CaptureScreen()
    {
        TraceLog.Instance.Log("[ARShowMusicBoxScene] Capture 开始截屏");
        // A null result or one of length 1 or less counts as a failed capture and nothing is sent.
        string result = ScreenCaptureUtil.Capture();
        if (result == null || result.Length <= 1)
        {
            TraceLog.Instance.Log("[ARShowMusicBoxScene] 截屏失败", LogLevel.Error);
            return;
        }
        ARModel tmpModel = new ARModel();
        // A BoxID that is not an integer leaves id as 0.
        int.TryParse(GameDataManager.BoxID, out var id);
        tmpModel.id = id;
        tmpModel.imgPath = result;
        tmpModel.imgGrid = "http://assets.example/video/app/EB6FCCA2-7E82-44dc-AD9F-412F1E41BAE1.png";
        tmpModel.styleName = GameDataManager.BoxShareTitle;
        tmpModel.seriesName = GameDataManager.BoxShareContent;
        // The capture path and share texts are sent to the native side as JSON, and then Unity is
        // paused.
        NativeBridge.PhotoMusicBox(JsonMapper.ToJson(tmpModel));
        NativeBridge.Pause();
    }

    /// <summary>
    /// Tells the native side Unity is exiting, clears NeedCheck, then loads DemoScene or
    /// CenterScene depending on AppConst.IsDemo.
    /// </summary>
    public void Back()
    {
        TraceLog.Instance.Log("[ARShowMusicBoxScene] Back");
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

    /// <summary>
    /// Hides every panel and shows only changeBtn; ShowUI undoes it.
    /// </summary>
    public void HiddenUI()
    {
        isHiddenUI = true;
        changeBtn.SetActive(true);
        UIRootGo.SetActive(false);
        ShowUIGo.SetActive(false);
        HiddenUIGo.SetActive(false);
    }

    /// <summary>
    /// Returns to the state Init sets up: root and HiddenUIGo shown, ShowUIGo and changeBtn hidden.
    /// </summary>
    public void ShowUI()
    {
        isHiddenUI = false;
        changeBtn.SetActive(false);
        UIRootGo.SetActive(true);
        ShowUIGo.SetActive(false);
        HiddenUIGo.SetActive(true);
    }

    /// <summary>
    /// Waits frame by frame until the scene has loaded, then pauses through the native bridge.
    /// </summary>
    IEnumerator SwitchScene(string name)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(name);

        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        TraceLog.Instance.Log("[ARShowMusicBoxScene] SwitchScene finish");
        NativeBridge.Pause();
    }

    /// <summary>
    /// Hands publishing to the native side, then pauses Unity.
    /// </summary>
    public void Publish()
    {
        NativeBridge.PublishPhoto();
        NativeBridge.Pause();
    }
    #endregion
}
