/*
 * Shows a saved music box: it posts the box ID to the server, parses the returned layout and music
 * settings into m_MBJsonData, and builds the scene from them. The path runs from the request
 * coroutine to ReadMusicBoxConfig and then to SetMusicBoxPlatform. Its Addressables callback
 * places the platform and only then loads the environment, the objects and the music chosen by
 * Music.Sort. A failing step hides the loading popup and shows a retry-or-exit dialog or a tip.
 * The isPlay flag is shared between Play and Stop and the async load callbacks, which read it when
 * they finish, so late loads follow the user's latest choice.
 */
using Framework;
using LitJson;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class MusicBoxReadMG : MonoBehaviour
{
    /// <summary>
    /// UIRootGo, ShowUIGo and HiddenUIGo are switched together by ShowUI and HiddenUI, and
    /// ChangeModel toggles ShowUIGo while the UI is hidden.
    /// </summary>
    public GameObject UIRootGo;
    public GameObject m_Light;
    public GameObject ShowUIGo;
    public GameObject HiddenUIGo;
    public GameObject changeBtn;
    /// <summary>
    /// PlayGo and StopGo are kept opposite: Start, Play and Stop each leave exactly one of them
    /// active.
    /// </summary>
    public GameObject PlayGo;
    public GameObject StopGo;
    public float RecordTime = 10;

    /// <summary>
    /// Null until ReadMusicBoxConfig parses a response, which is why Play and Stop read it with ?.
    /// .
    /// </summary>
    private MBJsonData m_MBJsonData;
    private bool m_CanShare;
    /// <summary>
    /// 是否隐藏 UI
    /// </summary>
    private bool isHiddenUI;
    /// <summary>
    /// 是否正在播放
    /// </summary>
    private bool isPlay;

    /// <summary>
    /// 混合音频完成加载计数
    /// </summary>
    private int LoadMixAudioCount;
    /// <summary>
    /// 混合音频配置
    /// </summary>
    private List<AudioUtil> mixAudioSource = new List<AudioUtil>();

    /// <summary>
    /// Holds the one looping source of the BGM or Record sort so Play and Stop can reach it. It
    /// stays null for MixAudios and before the music is set up.
    /// </summary>
    private AudioUtil BGMAU;

    /// <summary>
    /// Set in Awake, so other scripts can reach this scene's manager from Start on. A later
    /// instance replaces an earlier one.
    /// </summary>
    public static MusicBoxReadMG Instance;

    private void Awake()
    {
        Instance = this;
    }

    // Start is called before the first frame update
    void Start()
    {
        m_CanShare = true;

        // The scene opens in the playing state: the Play button is hidden and Stop is shown,
        // matching isPlay = true below.
        PlayGo.SetActive(false);
        StopGo.SetActive(true);

        isHiddenUI = false;
        isPlay = true;

        ShowUI();


        gameObject.AddComponent<CameraCtl>();

        // The native loading view gives way to the Unity popup. The popup stays up until the
        // platform is placed or a step fails.
        NativeBridge.HideLoading();
        Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.ShowLoading();

        StartCoroutine(RequestMusciBoxConfig());

        DataAnalysis.Instance.SceneEnter("音乐盒浏览场景", -1);
    }

    // Update is called once per frame
    void Update()
    {

    }

    private void OnDisable()
    {

    }

    private void FinishInitItemConfig()
    {
        StartCoroutine(RequestMusciBoxConfig());
    }

    /// <summary>
    /// 请求音乐盒配置数据
    /// </summary>
    /// <returns></returns>
    private IEnumerator RequestMusciBoxConfig()
    {
        string url = "http://api.example/box/BoxDetail";
        WWWForm form = new WWWForm();
        form.AddField("BoxID", GameDataManager.BoxID);

        using (UnityWebRequest request = UnityWebRequest.Post(url, form))
        {
            // The timeout is in seconds. A request that takes longer ends as a failure and reaches
            // the retry dialog below.
            request.timeout = 5;
            yield return request.SendWebRequest();

            // Connection, HTTP and data-processing errors all land here. Retry restarts this
            // coroutine, and Exit leaves through Back.
            if (request.result != UnityWebRequest.Result.Success)
            {
                TraceLog.Instance.Log("[MusicBoxReadMG] RequestMusciBoxConfig" + request.error +"\n"+ request.error, LogLevel.Error, true);
                Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.InitConfirm("网络异常", "网络请求发生错误，是否选择重试", "重试", "退出", RetryRequestConfig, Exist);
                Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.ShowConfirm();

            }
            else
            {
                string content = request.downloadHandler.text;
                if (content == null)
                {
                    TraceLog.Instance.Log("[ARShowBoxScene] UpdateModelConfig 请求返回为空", LogLevel.Error, true);
                    Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                    Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.InitConfirm("网络错误", "网络请求发生错误，是否选择重试", "重试", "退出", RetryRequestConfig, Exist);
                    Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.ShowConfirm();
                    yield break;
                }

                TraceLog.Instance.Log("[MusicBoxReadMG] RequestMusciBoxConfig 请求返回数据Json" + content, LogLevel.Trace, true);

                JsonData jsonData = null;
                try
                {
                    jsonData = JsonMapper.ToObject(content);
                }
                catch (System.Exception)
                {
                    // A body that is not JSON is handled as an empty one below.
                }
                if (jsonData == null)
                {
                    TraceLog.Instance.Log("[MusicBoxReadMG]  RequestMusciBoxConfig 请求返回数据 Json 为空", LogLevel.Error, true);
                    Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                    Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.InitConfirm("网络异常", "网络请求发生错误，是否选择重试", "重试", "退出", RetryRequestConfig, Exist);
                    Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.ShowConfirm();
                    yield break;
                }

                // ErrorCode is compared as a string, so both a numeric 0 and the string "0" count
                // as success. A body without it is handled as an error code.
                if (jsonData.IsObject && jsonData.ContainsKey("ErrorCode") && jsonData["ErrorCode"].ToString() == "0")
                {
                    // Detail is passed on as text and parsed a second time by ReadMusicBoxConfig,
                    // which continues building the scene.
                    string data = jsonData["Detail"].ToString();
                    ReadMusicBoxConfig(data);
                }
                else
                {
                    Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                    Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.InitConfirm("网络异常", "网络请求发生错误，是否选择重试", "重试", "退出", RetryRequestConfig, Exist);
                    Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.ShowConfirm();
                }
            }
        }

    }

    /// <summary>
    /// 读取配置数据并解析
    /// </summary>
    /// <param name="content"></param>
    public void ReadMusicBoxConfig(string content)
    {
        try
        {
            // An empty Detail ends here with a tip and no retry dialog, so the user can only exit.
            if (content == null || content.Length < 1)
            {
                TraceLog.Instance.Log("[MusicBoxReadMG] ReadMusicBoxConfig 数据为空 ：", LogLevel.Error, true);
                Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowTipWindow("数据加载失败，请退出界面重试", 5);
                Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                return;
            }

            // Every field read below is expected. Any exception while reading them goes to the
            // catch, which shows a tip and places no model.
            JsonData jsonData = JsonMapper.ToObject(content);
            // A new MBJsonData replaces any earlier one, so a parse after a retry starts from
            // fresh lists.
            m_MBJsonData = new MBJsonData();
            m_MBJsonData.Env = jsonData["Env"].ToString();

            ObjectItem platform = new ObjectItem();
            platform.ID = jsonData["Platform"]["ID"].ToString();
            // Position, rotation and scale stay as text here and are parsed only when the model is
            // placed, by Vector3Parse and Vector4Parse.
            platform.Position = jsonData["Platform"]["Position"].ToString();
            platform.Rotation = jsonData["Platform"]["Rotation"].ToString();
            platform.Scale = jsonData["Platform"]["Scale"].ToString();

            m_MBJsonData.Platform = platform;

            Music music = new Music();
            music.Sort = jsonData["Music"]["Sort"].ToString();
            music.BGM = jsonData["Music"]["BGM"].ToString();

            // An empty MixAudios array adds no items. SetMixAudio then reports that the music
            // failed if that sort is chosen.
            for (int i = 0; i < jsonData["Music"]["MixAudios"].Count; i++)
            {
                MixAudioItem mixAudioItem = new MixAudioItem();
                mixAudioItem.ID = jsonData["Music"]["MixAudios"][i]["ID"].ToString();
                mixAudioItem.Volumn = jsonData["Music"]["MixAudios"][i]["Volumn"].ToString();
                music.MixAudios.Add(mixAudioItem);
            }

            music.Record = jsonData["Music"]["Record"].ToString();

            m_MBJsonData.Music = music;

            for (int i = 0; i < jsonData["Objects"].Count; i++)
            {
                ObjectItem objectItem = new ObjectItem();
                objectItem.ID = jsonData["Objects"][i]["ID"].ToString();
                objectItem.Position = jsonData["Objects"][i]["Position"].ToString();
                objectItem.Rotation = jsonData["Objects"][i]["Rotation"].ToString();
                objectItem.Scale = jsonData["Objects"][i]["Scale"].ToString();
                objectItem.Color = jsonData["Objects"][i]["Color"].ToString();

                m_MBJsonData.Objects.Add(objectItem);
            }

            // Scene building starts only after the whole config has parsed, so a partly read
            // config never places a model.
            SetMusicBoxPlatform();
        }
        catch (System.Exception ex)
        {
            TraceLog.Instance.Log("[MusicBoxReadMG] ReadMusicBoxConfig 解析数据异常 ：" + ex, LogLevel.Error, true);
            Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowTipWindow("解析数据异常，请退出界面重试", 5);
            Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
        }

    }

    /// <summary>
    /// 设置平台模型
    /// </summary>
    public void SetMusicBoxPlatform()
    {
        ObjectItem platfrom = m_MBJsonData.Platform;
        // The platform's model comes from the shared item config table by ID. A missing entry
        // offers to request the box again.
        ItemConfig platConfig = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetConfigByID(platfrom.ID);
        if (platConfig == null)
        {
            Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
            Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.InitConfirm("资源加载错误", "音乐盒基础资源加载失败，是否重试", "重试", "退出", RetryRequestConfig, Exist);
            Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowConfirm();
            TraceLog.Instance.Log("[MusicBoxReadMG] SetMusicBoxPlatform Error", LogLevel.Error, true);
            return;
        }

        // Instantiation is async, so everything that depends on the platform runs in Completed.
        var handle = Addressables.InstantiateAsync(platConfig.Model);
        handle.Completed += (ret) =>
        {
            if (ret.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
            {
                GameObject editorGo = ret.Result;
                editorGo.name = platfrom.ID;
                Vector3 position = Vector3Parse(platfrom.Position);
                Quaternion rotation = Vector4Parse(platfrom.Rotation);
                Vector3 scale = Vector3Parse(platfrom.Scale);

                // The instance is parented before its transform is set. Position and rotation are
                // world-space assignments and ignore the parent, while localScale is relative to
                // it.
                Single<ItemFactory, NewCreator<ItemFactory>>.Ins.SetParent(editorGo.transform, platConfig.Sort);

                editorGo.transform.position = position;
                editorGo.transform.rotation = rotation;
                editorGo.transform.localScale = scale;

                Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                

                // isPlay is read when the load finishes, so the play event is not raised if the
                // user pressed Stop in the meantime.
                if (isPlay)
                {
                    EditorMG._g_Play?.Invoke();
                }

                // The environment, objects and music wait for the platform. If it never loads,
                // none of them are created.
                CombineMusicObjects();

                SetMusic();
            }
            else
            {
                Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                TraceLog.Instance.Log("[MusicBoxReadMG] SetMusicBoxPlatform Error", LogLevel.Error, true);
                // This retry calls SetMusicBoxPlatform again with the data already parsed, without
                // a new request.
                Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.InitConfirm("资源加载错误", "音乐盒基础资源加载失败，是否重新加载", "重试", "退出", SetMusicBoxPlatform, Exist);
                Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowConfirm();
            }
        };

    }

    /// <summary>
    /// 组装场景物体
    /// </summary>
    private void CombineMusicObjects()
    {
        // A missing environment config is skipped without a message, and the objects below still
        // load.
        ItemConfig EnvConfig = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetConfigByID(m_MBJsonData.Env);


        if (EnvConfig != null)
        {
            var handle1 = Addressables.InstantiateAsync(EnvConfig.Model);
            handle1.Completed += (ret) =>
            {
                if (ret.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
                {
                    GameObject editorGo = ret.Result;
                    editorGo.name = m_MBJsonData.Env;
                    editorGo.AddComponent<SkyBoxUtil>();
                    Single<ItemFactory, NewCreator<ItemFactory>>.Ins.SetParent(editorGo.transform, EnvConfig.Sort);

                    // The scene's own light is switched off only once the environment is in place;
                    // on failure it stays on.
                    if (m_Light != null)
                    {
                        m_Light.SetActive(false);
                    }

                }
                else
                {
                    TraceLog.Instance.Log("[MusicBoxReadMG] CombineMusicObjects Env Error", LogLevel.Error, true);
                }
            };
        }


        for (int i = 0; i < m_MBJsonData.Objects.Count; i++)
        {
            // objectItem and itemConfig are declared inside the loop body, so each Completed
            // callback sees its own item rather than the last one.
            var objectItem = m_MBJsonData.Objects[i];
            // An object with no config is skipped, so the rest of the box and its music still load.
            var itemConfig = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetConfigByID(objectItem.ID);
            if (itemConfig == null)
            {
                TraceLog.Instance.Log("[MusicBoxReadMG] CombineMusicObjects Object Config ID is Not Exist : " + objectItem.ID, LogLevel.Error, true);
                continue;
            }

            var handle2 = Addressables.InstantiateAsync(itemConfig.Model);
            // Callbacks may finish in any order, and each object is placed on its own.
            handle2.Completed += (ret) =>
            {
                if (ret.Status == UnityEngine.ResourceManagement.AsyncOperations.AsyncOperationStatus.Succeeded)
                {
                    GameObject editorGo = ret.Result;
                    editorGo.name = objectItem.ID;
                    Vector3 position = Vector3Parse(objectItem.Position);
                    Quaternion rotation = Vector4Parse(objectItem.Rotation);
                    Vector3 scale = Vector3Parse(objectItem.Scale);
                    // Color is applied before parenting, and an empty Color string leaves the
                    // model as it is.
                    SetColor(editorGo, objectItem.Color);

                    Single<ItemFactory, NewCreator<ItemFactory>>.Ins.SetParent(editorGo.transform, itemConfig.Sort);

                    editorGo.transform.position = position;
                    editorGo.transform.rotation = rotation;
                    editorGo.transform.localScale = scale;

                    // Only clickable or loopable items get an EffectItem. It is started only if
                    // playback is on when the model arrives.
                    if (itemConfig.PlayCtlMode.Clickable || itemConfig.PlayCtlMode.Loopable)
                    {
                        EffectItem effectItem = editorGo.AddComponent<EffectItem>();
                        if (isPlay)
                        {
                            effectItem.ToPlay();
                        }
                    }
                }
                else
                {
                    TraceLog.Instance.Log("[MusicBoxReadMG] CombineMusicObjects Object : " + itemConfig.Name + "Error", LogLevel.Error, true);
                }
            };


        }
    }

    /// <summary>
    /// 设置音乐
    /// </summary>
    private void SetMusic()
    {
        // An unknown or empty Sort matches no case, so the box loads with no music.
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

    private void SetBGM()
    {
        // An empty BGM ID shows a tip and skips the music, while the models are unaffected.
        if (m_MBJsonData.Music.BGM.Length < 1)
        {
            TraceLog.Instance.Log("[MusicBoxReadMG] SetBGM BGM ID is Null", LogLevel.Error, true);
            Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowTipWindow("音乐加载失败，请退出界面重试", 5);
            return;
        }

        var BGM_ID = m_MBJsonData.Music.BGM;
        AudioConfig BGMAudioConfig = Single<Controller, NewCreator<Controller>>.Ins.AudioConfigCtl.GetConfigByID(BGM_ID);

        if (BGMAudioConfig != null)
        {
            GameObject bgmGo = new GameObject(BGMAudioConfig.ID);
            AudioUtil audioUtil = bgmGo.AddComponent<AudioUtil>();
            audioUtil.LoadAudioByName(BGMAudioConfig.FileName, 1, true);
            audioUtil.SetLoop(true);

            // If the user stopped before the music was set up, the new source is stopped so it
            // matches the Stop state.
            if (!isPlay)
            {
                audioUtil.Stop();
            }

            BGMAU = audioUtil;

            Single<ItemFactory, NewCreator<ItemFactory>>.Ins.SetParent(bgmGo.transform, "BGM");
        }
        else
        {
            TraceLog.Instance.Log("[MusicBoxReadMG] SetBGM BGM Config ID is Not Exist", LogLevel.Error, true);
            Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowTipWindow("音乐加载失败，请退出界面重试", 5);
        }
    }

    /// <summary>
    /// 设置混合多声道音乐
    /// </summary>
    private void SetMixAudio()
    {
        if (m_MBJsonData.Music.MixAudios.Count < 1)
        {
            TraceLog.Instance.Log("[MusicBoxReadMG] SetMixAudio MixAudios is Empty", LogLevel.Error, true);
            Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowTipWindow("音乐加载失败，请退出界面重试", 5);
            return;
        }

        // The counter and the source list are reset before any load starts, so this round's
        // reports are compared with this round's entries.
        LoadMixAudioCount = 0;

        if (mixAudioSource == null)
        {
            mixAudioSource = new List<AudioUtil>();
        }
        mixAudioSource.Clear();

        for (int i = 0; i < m_MBJsonData.Music.MixAudios.Count; i++)
        {
            var mixAudioItem = m_MBJsonData.Music.MixAudios[i];
            AudioConfig mixAudioConfig = Single<Controller, NewCreator<Controller>>.Ins.AudioConfigCtl.GetConfigByID(mixAudioItem.ID);
            if (mixAudioConfig != null)
            {
                GameObject mixAudioGo = new GameObject(mixAudioConfig.ID);
                AudioUtil MixAudioUtil = mixAudioGo.AddComponent<AudioUtil>();
                // Handlers are subscribed before the load begins, so no report can arrive before
                // they exist.
                MixAudioUtil.onFinish += AuidoOnLoadSuccess;
                MixAudioUtil.onFailed += AuidoOnLoadFailed;
                Single<ItemFactory, NewCreator<ItemFactory>>.Ins.SetParent(mixAudioGo.transform, "Audio");

                float volumn;
                // A Volumn that fails to parse leaves volumn at 0, so the track loads silent;
                // "0.5" gives half volume. The invariant culture keeps "." as the decimal mark
                // under any device locale.
                float.TryParse(mixAudioItem.Volumn, NumberStyles.Float, CultureInfo.InvariantCulture, out volumn);
                // Unlike SetBGM, the third argument here is false. Playback of the mix is started
                // later by AuidoOnLoadSuccess or AuidoOnLoadFailed.
                MixAudioUtil.LoadAudioByName(mixAudioConfig.FileName, volumn, false);
                MixAudioUtil.SetLoop(true);
                mixAudioSource.Add(MixAudioUtil);
            }
            else
            {
                TraceLog.Instance.Log("[MusicBoxReadMG] SetMixAudio MixAudioConfig ID is Not Exist", LogLevel.Error, true);
                Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowTipWindow("音乐加载失败，请退出界面重试", 5);
                // An entry with no config is counted as reported, so it does not hold back the others.
                LoadMixAudioCount++;
            }
        }
    }

    /// <summary>
    /// 设置唱片音乐
    /// </summary>
    private void SetRecord()
    {
        if (m_MBJsonData.Music.Record.Length < 1)
        {
            TraceLog.Instance.Log("[MusicBoxReadMG] SetRecord Url is Null", LogLevel.Error, true);
            Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowTipWindow("音乐加载失败，请退出界面重试", 5);
            return;
        }

        GameObject RecordGo = new GameObject("RecordAudio");
        AudioUtil RecordAU = RecordGo.AddComponent<AudioUtil>();

        // Loaded from the Record URL rather than from a config file name, at volume 1 and looped.
        RecordAU.LoadRecordByUrl(m_MBJsonData.Music.Record, 1, true);
        RecordAU.SetLoop(true);

        if (!isPlay)
        {
            RecordAU.Stop();
        }

        // Stored in BGMAU, so Play and Stop handle the Record sort the same way as BGM.
        BGMAU = RecordAU;

        Single<ItemFactory, NewCreator<ItemFactory>>.Ins.SetParent(RecordGo.transform, "Record");

    }

    /// <summary>
    /// All tracks start together only once every track has reported (loaded or failed). For example,
    /// with 3 entries the third report calls Play on every source, so layered tracks begin in sync.
    /// </summary>
    private void AuidoOnLoadSuccess()
    {
        LoadMixAudioCount++;

        // The count is compared to the configured entries, not to mixAudioSource. An entry with no
        // config is counted when SetMixAudio skips it. Nothing starts if the user stopped meanwhile.
        if (isPlay && LoadMixAudioCount >= m_MBJsonData.Music.MixAudios.Count)
        {
            for (int i = 0; i < mixAudioSource.Count; i++)
            {
                mixAudioSource[i].Play();

            }
        }
    }

    private void AuidoOnLoadFailed()
    {
        TraceLog.Instance.Log("[MusicBoxReadMG] SetMixAudio AuidoOnLoadFailed", LogLevel.Error, true);
        LoadMixAudioCount++;

        // A failure is counted like a success, so one failed track does not hold back the others.
        if (isPlay && LoadMixAudioCount >= m_MBJsonData.Music.MixAudios.Count)
        {
            for (int i = 0; i < mixAudioSource.Count; i++)
            {
                mixAudioSource[i].Play();

            }
        }

    }

    // 请求失败的时候 重试
    private void RetryRequestConfig()
    {
        // Used as the Retry action of the dialogs. It restarts the whole request-and-parse path.
        StartCoroutine(RequestMusciBoxConfig());
    }
    /// <summary>
    /// Used as the Exit action of the dialogs, leaving the scene through Back.
    /// </summary>
    private void Exist()
    {
        Back();
    }

    public void ChangeModel()
    {
        // While the UI is hidden, each call flips ShowUIGo. Either way the change button is hidden
        // afterwards, and only HiddenUI shows it again.
        if (isHiddenUI)
        {
            if (ShowUIGo.activeSelf)
            {
                ShowUIGo.SetActive(false);
            }
            else
            {
                ShowUIGo.SetActive(true);
            }
        }

        changeBtn.SetActive(false);
    }

    public void ARMusicBox()
    {
        // 此处加载对应AR版本场景
        if (GameDataManager.m_ARMode == ARMode.Real)
        {
            SceneManager.LoadScene("ARShowMusicBoxScene");
        }
        else
        {
            SceneManager.LoadScene("ARVituralMusicBoxScene");
        }
    }

    /// <summary>
    /// 截图分享
    /// </summary>
    public void ShareCapture()
    {
        TraceLog.Instance.Log("[MusicBoxReadMG] ShareCapture 开始截屏", LogLevel.Trace, true);
        string path = ScreenCaptureUtil.Capture();
        // A null path, or one of at most one character, counts as a failed capture, and nothing is
        // shared.
        if (path == null || path.Length <= 1)
        {
            TraceLog.Instance.Log("[MusicBoxReadMG] 截屏失败", LogLevel.Error, true);
            return;
        }

        ARModel arModel = new ARModel();
        int id = 0;
        // A BoxID that is not a whole number leaves id at 0; "12" gives 12.
        int.TryParse(GameDataManager.BoxID, out id);
        arModel.id = id;

        // 注意 当前仅为兼容代码使用，实际还是上传的媒体图片文件
        arModel.imgPath = path;
        arModel.imgGrid = "http://assets.example/video/app/EB6FCCA2-7E82-44dc-AD9F-412F1E41BAE1.png";
        arModel.styleName = GameDataManager.BoxShareTitle;
        arModel.seriesName = GameDataManager.BoxShareContent;
        // The model goes to the native side as JSON, and Unity is then paused through the bridge.
        string photoJson = JsonMapper.ToJson(arModel);
        NativeBridge.PhotoMusicBox(photoJson);
        NativeBridge.Pause();
    }

    public void HiddenUI()
    {
        // Hides all three UI roots and shows only the change button. isHiddenUI lets ChangeModel
        // toggle ShowUIGo afterwards.
        isHiddenUI = true;
        changeBtn.SetActive(true);

        UIRootGo.SetActive(false);
        ShowUIGo.SetActive(false);
        HiddenUIGo.SetActive(false);
    }

    public void ShowUI()
    {
        // Restores the default layout with the root and HiddenUIGo visible and ShowUIGo hidden.
        // The change button keeps whatever state it had.
        isHiddenUI = false;

        UIRootGo.SetActive(true);
        ShowUIGo.SetActive(false);
        HiddenUIGo.SetActive(true);
    }

    public void Play()
    {
        // isPlay is set first, so load callbacks that finish later start their audio and effects.
        isPlay = true;

        if (PlayGo.activeSelf)
        {
            PlayGo.SetActive(false);
        }
        if (!StopGo.activeSelf)
        {
            StopGo.SetActive(true);
        }

        // Scene objects are told to play through the static EditorMG event, and ?. skips the call
        // when nothing is subscribed.
        EditorMG._g_Play?.Invoke();

        // Before the config has loaded, or for a sort whose audio was never created, there is
        // nothing to play yet.
        switch (m_MBJsonData?.Music.Sort)
        {
            case "BGM":
                BGMAU?.Play();
                break;
            case "MixAudios":
                for (int i = 0; i < mixAudioSource.Count; i++)
                {
                    mixAudioSource[i].Play();
                }
                break;
            case "Record":
                BGMAU?.Play();
                break;
            default:
                break;
        }

    }
    public void Stop()
    {
        // Cleared first, so models and tracks still loading stay silent when they arrive.
        isPlay = false;

        if (PlayGo.activeSelf == false)
        {
            PlayGo.SetActive(true);
        }
        if (StopGo.activeSelf == true)
        {
            StopGo.SetActive(false);
        }

        // Scene objects are told to stop through the matching static event.
        EditorMG._g_Stop?.Invoke();

        switch (m_MBJsonData?.Music.Sort)
        {
            case "BGM":
                BGMAU?.Stop();
                break;
            case "MixAudios":
                for (int i = 0; i < mixAudioSource.Count; i++)
                {
                    mixAudioSource[i].Stop();
                }
                break;
            case "Record":
                BGMAU?.Stop();
                break;
            default:
                break;
        }
    }

    public void CreateBox()
    {
        NativeBridge.CreateMusicBox();
        Back();
    }

    public void Back()
    {
        TraceLog.Instance.Log("[MusicBoxReadMG] Back", LogLevel.Trace, true);
        // The native exit call is made before the scene switch starts.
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
    /// Polls once per frame until the async load reports done, then pauses through the native
    /// bridge.
    /// </summary>
    private IEnumerator SwitchScene(string name)
    {
        var asyncLoad = SceneManager.LoadSceneAsync(name);
        while (!asyncLoad.isDone)
        {
            yield return null;
        }

        TraceLog.Instance.Log("[MusicBoxReadMG] SwitchScene finish", LogLevel.Trace, true);
        NativeBridge.Pause();
    }

    /// <summary>
    /// 字符串转Vector3
    /// </summary>
    /// <param name="vecStr"></param>
    /// <returns></returns>
    public Vector3 Vector3Parse(string vecStr)
    {
        // Example: "(1.5, 2, -3)" becomes "1.5, 2, -3" and splits into three parts; float.Parse
        // skips the leading spaces and gives (1.5, 2, -3). Fewer than three parts throws, and
        // extra parts are ignored.
        vecStr = vecStr.Replace("(", "");
        vecStr = vecStr.Replace(")", "");
        string[] strArray = vecStr.Split(',');

        return new Vector3(float.Parse(strArray[0], CultureInfo.InvariantCulture), float.Parse(strArray[1], CultureInfo.InvariantCulture), float.Parse(strArray[2], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// 字符串转Vector4
    /// </summary>
    /// <param name="vecStr"></param>
    /// <returns></returns>
    public Quaternion Vector4Parse(string vecStr)
    {
        // The four parts are used as given, without normalizing; "(0, 0.7071, 0, 0.7071)" is a
        // 90-degree turn about Y.
        vecStr = vecStr.Replace("(", "");
        vecStr = vecStr.Replace(")", "");
        string[] strArray = vecStr.Split(',');

        // x, y, z, w
        return new Quaternion(float.Parse(strArray[0], CultureInfo.InvariantCulture), float.Parse(strArray[1], CultureInfo.InvariantCulture),
            float.Parse(strArray[2], CultureInfo.InvariantCulture), float.Parse(strArray[3], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// 设置颜色
    /// </summary>
    /// <param name="go"></param>
    /// <param name="colorStr"></param>
    public void SetColor(GameObject go, string colorStr)
    {
        // An empty or one-character string leaves the model's colors unchanged.
        if (colorStr.Length <= 1)
        {
            return;
        }
        colorStr = colorStr.Replace("(", "");
        colorStr = colorStr.Replace(")", "");
        string[] strArray = colorStr.Split(',');
        // Four parts are read as red, green, blue and alpha in Unity's 0-to-1 range, and fewer
        // than four throws.
        Color color = new Color(float.Parse(strArray[0], CultureInfo.InvariantCulture), float.Parse(strArray[1], CultureInfo.InvariantCulture), float.Parse(strArray[2], CultureInfo.InvariantCulture), float.Parse(strArray[3], CultureInfo.InvariantCulture));

        Renderer cRenderer = go.GetComponent<Renderer>();
        if (null != cRenderer)
        {
            cRenderer.material.SetColor("_Color", color);
        }

        // 该方案已经兼容 GPU Instancing 下的颜色数据更新
        Renderer[] cRendererArray = go.GetComponentsInChildren<Renderer>();     // 设置部分模型只是修改子物体材质
        foreach (var item in cRendererArray)
        {
            item.material.SetColor("_Color", color);
        }
    }
}


/// <summary>
/// A serializable record whose constructor fills every string with "" and every number with 0, so a
/// new instance has no null fields.
/// </summary>
[System.Serializable]
public class MusicDollModel
{
    public int id;
    public string fileMod;
    public string imgGrid;
    public string fileModName;
    public string seriesName;
    public string styleName;
    public string drawboxUrl;
    public int idx;
    public int goodsId;


    public MusicDollModel()
    {
        id = 0;
        fileMod = "";
        imgGrid = "";
        fileModName = "";
        seriesName = "";
        styleName = "";
        drawboxUrl = "";
        idx = 0;
        goodsId = 0;
    }
}
