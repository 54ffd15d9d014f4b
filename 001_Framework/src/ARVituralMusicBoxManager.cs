/*
 * Builds a music box scene from server data, starting from a BoxID. Start shows a loading overlay,
 * adds CameraCtl and posts the BoxID. A good reply is parsed into m_MBJsonData. The base model is
 * created from it first, then the decorations once the base exists, and one of three music modes
 * starts when the base has an item config. Every failure hides the overlay and logs; most failures
 * also offer a retry or exit prompt, and the exit route, Exist, leaves through Back. Update turns
 * CameraCtl off while the base's LeanSelectableByFinger reports it is selected, and the public
 * methods handle UI toggles, capture, publish and leaving.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LitJson;
using UnityEngine.Networking;
using System;
using System.Globalization;
using UnityEngine.SceneManagement;

using UnityEngine.ResourceManagement.AsyncOperations;
using UnityEngine.AddressableAssets;

using Lean.Touch;
using Lean.Common;


/// <summary>
/// m_MBJsonData is written once per successful parse and then read by the setup methods and by
/// asset callbacks that run later, so it must stay in place until those loads finish.
/// </summary>
public class ARVituralMusicBoxManager: MonoBehaviour
{
    public GameObject changeBtn;
    public GameObject UIRootGo;
    public GameObject ShowUIGo;
    public GameObject HiddenUIGo;

    /// <summary>
    /// Set by HiddenUI and ShowUI; ChangeModel does nothing unless it is true.
    /// </summary>
    private bool isHiddenUI ;
    /// <summary>
    /// Replaced by each successful ReadMusicBoxConfig call; the base retry prompt reads it again
    /// without refetching.
    /// </summary>
    private MBJsonData m_MBJsonData;

    //Config Http 请求
    #region 
    private LeanSelectableByFinger lsbf;
    /// <summary>
    /// Added in LoadMusciBox, which runs from Start, so it exists before the first Update reads it.
    /// </summary>
    private CameraCtl cc;

    void Start()
    {
        DataAnalysis.Instance.SceneEnter("音乐盒虚拟AR场景", -1);
        Init();
    }

    void Init()
    {
        // The native loading view is swapped for the Unity overlay. Every failure path hides that
        // overlay, and a successful base load hides it too.
        NativeBridge.HideLoading();

        Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.ShowLoading();

        // This is the same UI state that ShowUI restores, with changeBtn left as the scene set it.
        isHiddenUI = false;
        ShowUIGo.SetActive(false);
        HiddenUIGo.SetActive(true);
        UIRootGo.SetActive(true);

        LoadMusciBox();
    }

    void Update()
    {
        // Before the base loads, lsbf is null and this takes the else branch, so the camera
        // control stays on.
        if (lsbf && lsbf.IsSelected)
        {
            if (cc)
            {
                cc.enabled = false;
            }
        }
        else
        {
            cc.enabled = true;
        }

    }

    void LoadMusciBox()
    {
        // CameraCtl is added to this object before the request starts, so camera handling works
        // while the config is loading.
        cc = gameObject.AddComponent<CameraCtl>();

        StartCoroutine(RequestMusciBoxConfig());
    }

    /// <summary>
    /// Posts BoxID as a form field. A transport error, a null body, a body that isn't JSON, or an
    /// ErrorCode other than "0" each show the same retry or exit prompt. Retry starts this
    /// coroutine again from the beginning, and the loading overlay is not shown again. On success
    /// the Detail text goes to ReadMusicBoxConfig.
    /// </summary>
    IEnumerator RequestMusciBoxConfig()
    {
        string url = "http://nft.example/box/BoxDetail";
        WWWForm param = new WWWForm();
        param.AddField("BoxID", GameDataManager.BoxID);

        using (UnityWebRequest uwr = UnityWebRequest.Post(url, param))
        {
            // The timeout is in seconds. A request that runs over it comes back as a failed result
            // and takes the prompt branch below.
            uwr.timeout = 5;
            yield return uwr.SendWebRequest();
            if (uwr.result != UnityWebRequest.Result.Success)
            {
                TraceLog.Instance.Log("[ARVituralManager] RequestMusciBoxConfig" + uwr.error + "\n" + uwr.error, LogLevel.Error);
                Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.InitConfirm("网络异常", "网络请求发生错误，是否选择重试", "重试", "退出", RetryRequestConfig, Exist);
                Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.ShowConfirm();
            }
            else
            {
                String modelJson = uwr.downloadHandler.text;
                if (modelJson == null)
                {
                    TraceLog.Instance.Log("[ARVituralManager] UpdateModelConfig 请求返回为空", LogLevel.Error);
                    Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                    Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.InitConfirm("网络错误", "网络请求发生错误，是否选择重试", "重试", "退出", RetryRequestConfig, Exist);
                    Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.ShowConfirm();
                    yield break;
                }
                TraceLog.Instance.Log("[ARVituralManager] RequestMusciBoxConfig 请求返回数据Json" + modelJson, LogLevel.Trace);

                // jd stays null if ToObject throws, so the null check below covers both an empty
                // result and a parse error.
                JsonData jd = null;
                try
                {
                    jd = JsonMapper.ToObject(modelJson);
                }
                catch (Exception)
                {
                    // A body that is not JSON is handled as an empty one below.
                }
                if (jd == null)
                {
                    TraceLog.Instance.Log("[ARVituralManager]  RequestMusciBoxConfig 请求返回数据 Json 为空", LogLevel.Error);
                    Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                    Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.InitConfirm("网络异常", "网络请求发生错误，是否选择重试", "重试", "退出", RetryRequestConfig, Exist);
                    Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.ShowConfirm();
                    yield break;
                }

                // Only ErrorCode "0" counts as success. Any other code, or none, gets the same
                // retry/exit prompt as a transport failure.
                if (jd.IsObject && jd.ContainsKey("ErrorCode") && jd["ErrorCode"].ToString() == "0")
                {
                    // Detail is read back as text and parsed a second time in ReadMusicBoxConfig.
                    String tempDetail = jd["Detail"].ToString();
                    ReadMusicBoxConfig(tempDetail);
                }
                else
                {
                    Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                    Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.InitConfirm("网络异常", "网络请求发生错误，是否选择重试", "重试", "退出", RetryRequestConfig, Exist);
                    Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.ShowConfirm();
                    yield break;
                }
            }
        }
    }

    /// <summary>
    /// Fills a new MBJsonData from the Detail JSON. If a key is missing or an element has the wrong
    /// shape, an exception lands in the catch below. That path shows a timed tip window but no
    /// retry prompt. Every field is kept as text; positions, rotations, scales and colours are
    /// parsed only when each model's load completes.
    /// </summary>
    public void ReadMusicBoxConfig(String content)
    {
        try
        {
            // An empty Detail is reported with a tip window and never reaches the parser.
            if (content == null || content.Length < 1)
            {
                TraceLog.Instance.Log("[ARVituralManager] ReadMusicBoxConfig 数据为空 ：", LogLevel.Error);
                Framework.Single<PopUpUtil, Framework.ScriptCreator<PopUpUtil>>.Ins.ShowTipWindow("数据加载失败，请退出界面重试", 5f);
                Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                return;
            }

            JsonData jd = JsonMapper.ToObject(content);
            m_MBJsonData = new MBJsonData();

            // Every value is read with ToString, so numbers and strings in the JSON both arrive as
            // text.
            m_MBJsonData.Env = jd["Env"].ToString();
            ObjectItem platItem = new ObjectItem();
            platItem.ID = jd["Platform"]["ID"].ToString();
            platItem.Position = jd["Platform"]["Position"].ToString();
            platItem.Rotation = jd["Platform"]["Rotation"].ToString();
            platItem.Scale = jd["Platform"]["Scale"].ToString();
            m_MBJsonData.Platform= platItem;
            Music music = new Music();
            music.Sort = jd["Music"]["Sort"].ToString();
            music.BGM = jd["Music"]["BGM"].ToString();

            // When MixAudios is an empty array this loop does nothing, and SetMixAudio later logs
            // the empty list.
            for (int i = 0; i < jd["Music"]["MixAudios"].Count; i++)
            {
                MixAudioItem mixItem = new MixAudioItem();
                mixItem.ID = jd["Music"]["MixAudios"][i]["ID"].ToString();
                mixItem.Volumn = jd["Music"]["MixAudios"][i]["Volumn"].ToString();
                music.MixAudios.Add(mixItem);
            }

            music.Record = jd["Music"]["Record"].ToString();
            m_MBJsonData.Music = music;

            // Each Objects entry needs all five keys. Color may be an empty string, which SetColor
            // skips.
            for (int i = 0; i < jd["Objects"].Count; i++)
            {
                ObjectItem item = new ObjectItem();
                item.ID = jd["Objects"][i]["ID"].ToString();
                item.Position = jd["Objects"][i]["Position"].ToString();
                item.Rotation = jd["Objects"][i]["Rotation"].ToString();
                item.Scale = jd["Objects"][i]["Scale"].ToString();
                item.Color = jd["Objects"][i]["Color"].ToString();
                m_MBJsonData.Objects.Add(item);
            }

            // The base goes first because the decorations are only created once the base has
            // loaded (see CombineMusicObjects below). Music starts right away and does not wait
            // for any model, but it waits for a base with an item config, whose retry reads the
            // config again.
            SetMusicBoxPlatform();
            // This repeats the config lookup from SetMusicBoxPlatform. When it finds nothing, that
            // method has already shown the refetch prompt, and music starts only on the pass that
            // follows a successful retry.
            if (Framework.Single<Framework.Controller, Framework.NewCreator<Framework.Controller>>.Ins.ItemConfigCtl.GetConfigByID(m_MBJsonData.Platform.ID) != null)
            {
                SetMusic();
            }
        }
        catch (Exception e)
        {
            TraceLog.Instance.Log("[ARVituralManager] ReadMusicBoxConfig 解析数据异常 ：" + e, LogLevel.Error);
            Framework.Single<PopUpUtil, Framework.ScriptCreator<PopUpUtil>>.Ins.ShowTipWindow("解析数据异常，请退出界面重试", 5f);
            Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
        }
    }


    /// <summary>
    /// There are two failure routes. A missing item config offers a full refetch through
    /// RetryRequestConfig. A failed asset instantiation offers a retry of this method alone, which
    /// reuses the current m_MBJsonData.
    /// </summary>
    public void SetMusicBoxPlatform()
    {
        ObjectItem platfrom = m_MBJsonData.Platform;
        ItemConfig platConfig = Framework.Single<Framework.Controller, Framework.NewCreator<Framework.Controller>>.Ins.ItemConfigCtl.GetConfigByID(platfrom.ID);
        if (platConfig == null)
        {
            Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
            Framework.Single<PopUpUtil, Framework.ScriptCreator<PopUpUtil>>.Ins.InitConfirm("资源加载错误", "音乐盒基础资源加载失败，是否重试", "重试", "退出", RetryRequestConfig, Exist);
            Framework.Single<PopUpUtil, Framework.ScriptCreator<PopUpUtil>>.Ins.ShowConfirm();
            TraceLog.Instance.Log("[ARVituralManager] SetMusicBoxPlatform Error", LogLevel.Error);
            return;
        }

        // The Completed handler runs after this method has returned. It captures platfrom and
        // platConfig, which is why m_MBJsonData.Platform must not be swapped while the load is
        // pending.
        Addressables.InstantiateAsync(platConfig.Model).Completed += (AsyncOperationHandle<GameObject> ret) =>
        {
            if (ret.Status == AsyncOperationStatus.Succeeded)
            {
                GameObject obj = ret.Result;

                obj.name = platfrom.ID;
                // Bad Position, Rotation or Scale text throws here inside the callback. The try in
                // ReadMusicBoxConfig has already finished by then, so it does not catch this.
                Vector3 pos = Vector3Parse(platfrom.Position);
                Quaternion rot = Vector4Parse(platfrom.Rotation);
                Vector3 sca = Vector3Parse(platfrom.Scale);

                // Parenting comes before the transform is set. Position and rotation are world
                // values and stay as given; localScale is applied relative to the new parent.
                Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.SetParent(obj.transform, platConfig.Sort);

                obj.transform.position = pos;
                obj.transform.rotation = rot;
                obj.transform.localScale = sca;
                // The null-conditional call invokes _g_Play only if something has subscribed to
                // it.
                EditorMG._g_Play?.Invoke();
                Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                // Decorations start loading only once the base is in place, and the overlay is
                // already hidden at this point.
                CombineMusicObjects();

                // Both components go on ItemFactory's Platform object. Once lsbf is set, Update
                // starts switching CameraCtl based on whether it is selected.
                lsbf = Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.Platform.gameObject.AddComponent<LeanSelectableByFinger>();
                Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.Platform.gameObject.AddComponent<LeanDragTranslate>();
            }
            else
            {
                Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                TraceLog.Instance.Log("[ARVituralManager] SetMusicBoxPlatform Error", LogLevel.Error);
                Framework.Single<PopUpUtil, Framework.ScriptCreator<PopUpUtil>>.Ins.InitConfirm("资源加载错误", "音乐盒基础资源加载失败，是否重新加载", "重试", "退出", SetMusicBoxPlatform, Exist);
                Framework.Single<PopUpUtil, Framework.ScriptCreator<PopUpUtil>>.Ins.ShowConfirm();
            }
        };

    }

    /// <summary>
    /// Each entry in Objects loads on its own, and the loads can finish in any order. An ID with no
    /// config is logged and skipped. A failed instantiation is only logged and is never retried.
    /// </summary>
    private void CombineMusicObjects()
    {

        for (int i = 0; i < m_MBJsonData.Objects.Count; i++)
        {
            // objectItem and itemConfig are declared inside the loop, so each Completed handler
            // keeps its own entry. With variables outside the loop, every handler would see the
            // last entry.
            var objectItem = m_MBJsonData.Objects[i];
            ItemConfig itemConfig = Framework.Single<Framework.Controller, Framework.NewCreator<Framework.Controller>>.Ins.ItemConfigCtl.GetConfigByID(objectItem.ID);
            if (itemConfig == null)
            {
                TraceLog.Instance.Log("[ARVituralManager] CombineMusicObjects Object Config ID is Not Exist : " + objectItem.ID, LogLevel.Error);
                continue;
            }

            Addressables.InstantiateAsync(itemConfig.Model).Completed += (AsyncOperationHandle<GameObject> ret) =>
             {
                 if (ret.Status == AsyncOperationStatus.Succeeded)
                 {
                     GameObject obj = ret.Result;

                     obj.name = objectItem.ID;
                     Vector3 pos = Vector3Parse(objectItem.Position);
                     Quaternion rot = Vector4Parse(objectItem.Rotation);
                     Vector3 sca = Vector3Parse(objectItem.Scale);

                     // The colour is applied before parenting and placement. A Color of one
                     // character or less leaves the model's materials unchanged.
                     SetColor(obj, objectItem.Color);
                     Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.SetParent(obj.transform, itemConfig.Sort);

                     obj.transform.position = pos;
                     obj.transform.rotation = rot;
                     obj.transform.localScale = sca;

                     // Only items whose play mode is clickable or loopable get an EffectItem, and
                     // its ToPlay runs as soon as the model is placed.
                     if (itemConfig.PlayCtlMode.Clickable || itemConfig.PlayCtlMode.Loopable)
                     {
                         EffectItem effectItem = obj.AddComponent<EffectItem>();
                         effectItem.ToPlay();

                     }
                 }
                 else
                 {
                     TraceLog.Instance.Log("[MusicBoxReadMG] CombineMusicObjects Object : " + itemConfig.Name + "Error", LogLevel.Error);
                 }
             };
        }

    }

    /// <summary>
    /// Music.Sort selects exactly one mode. Any other value, empty included, starts no audio and
    /// logs nothing.
    /// </summary>
    private void SetMusic()
    {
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
        // An empty BGM ID is logged and no audio object is created.
        if (m_MBJsonData.Music.BGM.Length < 1)
        {
            TraceLog.Instance.Log("[ARVituralManager] SetBGM BGM ID is Null", LogLevel.Error);
            return;
        }
        AudioConfig audioConfig = Framework.Single<Framework.Controller, Framework.NewCreator<Framework.Controller>>.Ins.AudioConfigCtl.GetConfigByID(m_MBJsonData.Music.BGM);
        if (audioConfig != null)
        {
            // The object is named after the audio config ID and placed under the "BGM" parent
            // after the load has been started.
            GameObject bgmGo = new GameObject(audioConfig.ID);
            AudioUtil tempUtil = bgmGo.AddComponent<AudioUtil>();
            tempUtil.LoadAudioByName(audioConfig.FileName, 1f, true);
            tempUtil.SetLoop(true);
            Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.SetParent(bgmGo.transform, "BGM");

        }
        else
        {
            TraceLog.Instance.Log("[ARVituralManager] SetBGM BGM Config ID is Not Exist", LogLevel.Error);
        }
    }

    /// <summary>
    /// Counts mix layers that have finished loading, whether they succeeded or failed. Every layer
    /// starts together once the count reaches the number of layers that have a config.
    /// </summary>
    int LoadMixAudioCount;
    List<AudioUtil> mixAudioSource;

    /// <summary>
    /// Creates one AudioUtil per layer that has a config, and none of them plays yet. Playback
    /// starts in the load callbacks once each counted layer has reported back.
    /// </summary>
    private void SetMixAudio()
    {
        if (m_MBJsonData.Music.MixAudios.Count < 1)
        {
            TraceLog.Instance.Log("[ARVituralManager] SetMixAudio MixAudios is Empty", LogLevel.Error);
            return;
        }

        // Resetting the counter and clearing the list means a second call starts its count over
        // instead of adding to the earlier one.
        LoadMixAudioCount = 0;

        if (mixAudioSource == null)
        {
            mixAudioSource = new List<AudioUtil>();
        }
        mixAudioSource.Clear();

        for (int i = 0; i < m_MBJsonData.Music.MixAudios.Count; i++)
        {
            MixAudioItem mixAudioItem = m_MBJsonData.Music.MixAudios[i];
            AudioConfig audioConfig = Framework.Single<Framework.Controller, Framework.NewCreator<Framework.Controller>>.Ins.AudioConfigCtl.GetConfigByID(mixAudioItem.ID);

            // A layer whose ID has no config never fires a load callback, so the count is compared
            // with the layers added to mixAudioSource, not with MixAudios.Count.
            if (audioConfig != null)
            {
                GameObject mixAudioGo = new GameObject(audioConfig.ID);
                AudioUtil tempUtil = mixAudioGo.AddComponent<AudioUtil>();
                // The handlers are attached before LoadAudioByName is called, so the layer's
                // result is always routed to the counter.
                tempUtil.onFinish += AuidoOnLoadSuccess;
                tempUtil.onFailed += AuidoOnLoadFailed;
                Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.SetParent(mixAudioGo.transform, "Audio");
                // If Volumn fails to parse, volumn stays 0, so the layer plays silently instead of
                // throwing.
                float.TryParse(mixAudioItem.Volumn, NumberStyles.Float, CultureInfo.InvariantCulture, out float volumn);
                tempUtil.LoadAudioByName(audioConfig.FileName, volumn, false);
                tempUtil.SetLoop(true);

                // A layer is added to the list only after its load has been started. The list
                // length is the target that the callbacks compare their count with.
                mixAudioSource.Add(tempUtil);
            }
            else
            {
                TraceLog.Instance.Log("[ARVituralManager] SetMixAudio MixAudioConfig ID is Not Exist", LogLevel.Error);
            }
        }
    }

    /// <summary>
    /// Record holds a location passed to LoadRecordByUrl rather than an audio config ID. An empty
    /// value is logged and nothing is created.
    /// </summary>
    private void SetRecord()
    {
        if (m_MBJsonData.Music.Record.Length < 1)
        {
            TraceLog.Instance.Log("[ARVituralManager] SetRecord Url is Null", LogLevel.Error);
            return;
        }

        GameObject recordGo = new GameObject("RecordAudio");
        AudioUtil tempUtil = recordGo.AddComponent<AudioUtil>();
        tempUtil.LoadRecordByUrl(m_MBJsonData.Music.Record, 1f, true);
        tempUtil.SetLoop(true);
        Framework.Single<ItemFactory, Framework.NewCreator<ItemFactory>>.Ins.SetParent(recordGo.transform, "Record");
    }


    /// <summary>
    /// Counts one finished layer and starts every layer once all have reported. With three
    /// configured layers, the first two callbacks bring the count to 1 and 2 and nothing plays; the
    /// third brings it to 3, which is at least 3, so all three Play together.
    /// </summary>
    void AuidoOnLoadSuccess()
    {

        LoadMixAudioCount++;
        if (LoadMixAudioCount >= mixAudioSource.Count)
        {
            for (int i = 0; i < mixAudioSource.Count; i++)
            {
                mixAudioSource[i].Play();
            }
        }
    }

    /// <summary>
    /// A failure is counted the same way as a success, so one bad layer cannot stop the others from
    /// starting. Play is still called on the failed layer's AudioUtil as well.
    /// </summary>
    void AuidoOnLoadFailed()
    {
        TraceLog.Instance.Log("[ARVituralManager] SetMixAudio AuidoOnLoadFailed", LogLevel.Error);
        LoadMixAudioCount++;
        if (LoadMixAudioCount >= mixAudioSource.Count)
        {
            for (int i = 0; i < mixAudioSource.Count; i++)
            {
                mixAudioSource[i].Play();
            }
        }
    }


    /// <summary>
    /// Both the transport prompts and the missing platform config prompt use this, and it repeats
    /// the whole fetch and parse.
    /// </summary>
    void RetryRequestConfig()
    {
        StartCoroutine(RequestMusciBoxConfig());
    }

    /// <summary>
    /// This is the exit choice in every retry prompt.
    /// </summary>
    void Exist()
    {
        Back();
    }

    #endregion


    //UI界面模型操作

    public void ChangeModel()
    {
        // While the UI is showing, this does nothing; while it is hidden, it flips ShowUIGo on or
        // off.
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
    }

    //场景拍照
    public void CaptureScreen()
    {
        TraceLog.Instance.Log("[ARVituralManager] Capture 开始截屏");
        // A null result or a path of one character or less counts as a failed capture; it is only
        // logged and nothing is sent to the native side.
        String url = ScreenCaptureUtil.Capture();

        if (url == null || url.Length <= 1)
        {
            TraceLog.Instance.Log("[ARVituralManager] 截屏失败", LogLevel.Error);
            return;
        }
        ARModel obj = new ARModel();
        // If BoxID isn't an integer, TryParse leaves id at 0; for example "12" gives 12 and "abc"
        // gives 0.
        int.TryParse(GameDataManager.BoxID, out int id);
        obj.id = id;
        obj.imgPath = url;
        // imgGrid is the same fixed address for every box. The title and content come from
        // GameDataManager's share fields.
        obj.imgGrid = "http://cdn.example/video/app/EB6FCCA2-7E82-44dc-AD9F-412F1E41BAE1.png";
        obj.styleName = GameDataManager.BoxShareTitle;
        obj.seriesName = GameDataManager.BoxShareContent;
        // The ARModel is serialised with LitJson and passed to the native side, and Pause follows
        // it.
        NativeBridge.PhotoMusicBox(JsonMapper.ToJson(obj));
        NativeBridge.Pause();
    }

    //回退
    public void Back()
    {
        TraceLog.Instance.Log("[ARVituralManager] Back");
        // The native side is told about the exit before the next scene loads. The target scene is
        // chosen by AppConst.IsDemo.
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

    //隐藏界面操作按钮
    public void HiddenUI()
    {

        // Hides every UI panel and leaves changeBtn as the only visible control, which is what
        // makes ChangeModel take effect.
        isHiddenUI = true;
        changeBtn.SetActive(true);
        UIRootGo.SetActive(false);
        ShowUIGo.SetActive(false);
        HiddenUIGo.SetActive(false);
    }

    public void ShowUI()
    {
        // Restores the state that Init sets, and also hides changeBtn.
        isHiddenUI = false;
        changeBtn.SetActive(false);
        UIRootGo.SetActive(true);
        ShowUIGo.SetActive(false);
        HiddenUIGo.SetActive(true);
    }

    IEnumerator SwitchScene(string name)
    {
        // The load is polled once a frame, and Pause is called only after isDone turns true.
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(name);
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        TraceLog.Instance.Log("[ARVituralManager] SwitchScene finish");
        NativeBridge.Pause();
    }

    public void Publish()
    {
        // Pause follows the publish call, the same order CaptureScreen uses.
        NativeBridge.PublishPhoto();
        NativeBridge.Pause();
    }

    /// <summary>
    /// Expects text like "(1, 2, 3)": the parentheses are stripped and the text is split on commas.
    /// It throws on fewer than three parts or a bad number; the values use a dot as decimal
    /// separator whatever the device locale.
    /// </summary>
    public Vector3 Vector3Parse(string vecStr)
    {
        vecStr = vecStr.Replace("(", "");
        vecStr = vecStr.Replace(")", "");
        // Parts after the third are ignored. For example "(1.5, 0, -2)" splits into "1.5", " 0"
        // and " -2"; the leading spaces are allowed by the default float style, giving (1.5, 0,
        // -2).
        string[] vecNumbers = vecStr.Split(',');
        return new Vector3(float.Parse(vecNumbers[0], CultureInfo.InvariantCulture), float.Parse(vecNumbers[1], CultureInfo.InvariantCulture), float.Parse(vecNumbers[2], CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Reads four numbers as the quaternion's x, y, z and w in that order; they are not Euler
    /// angles. For example "(0, 0, 0, 1)" gives the identity rotation. Like Vector3Parse, it throws
    /// on fewer parts or a bad number.
    /// </summary>
    public Quaternion Vector4Parse(string vecStr)
    {
        vecStr = vecStr.Replace("(", "");
        vecStr = vecStr.Replace(")", "");
        string[] vecNumbers = vecStr.Split(',');
        return new Quaternion(float.Parse(vecNumbers[0], CultureInfo.InvariantCulture), float.Parse(vecNumbers[1], CultureInfo.InvariantCulture), float.Parse(vecNumbers[2], CultureInfo.InvariantCulture), float.Parse(vecNumbers[3], CultureInfo.InvariantCulture));
    }
    /// <summary>
    /// Expects four numbers giving r, g, b and a as Unity Color components, with no scaling
    /// applied. For example "(1, 0, 0, 1)" gives opaque red. It throws if there are fewer than four
    /// parts.
    /// </summary>
    public void SetColor(GameObject go, string colorStr)
    {
        if (colorStr.Length <= 1)
        {
            return;
        }
        colorStr = colorStr.Replace("(", "");
        colorStr = colorStr.Replace(")", "");
        string[] vecNumbers = colorStr.Split(',');
        Color color = new Color(float.Parse(vecNumbers[0], CultureInfo.InvariantCulture), float.Parse(vecNumbers[1], CultureInfo.InvariantCulture), float.Parse(vecNumbers[2], CultureInfo.InvariantCulture), float.Parse(vecNumbers[3], CultureInfo.InvariantCulture));
        Renderer render = go.GetComponent<Renderer>();
        if (null != render)
        {
            render.material.SetColor("_Color", color);
        }

        // GetComponentsInChildren includes go itself. Each access to .material gives that renderer
        // its own material instance, so materials shared with other objects are left unchanged.
        Renderer[] renders = go.GetComponentsInChildren<Renderer>();
        foreach (var item in renders)
        {
            item.material.SetColor("_Color", color);
        }
    }
}
