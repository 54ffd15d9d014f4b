/*
 * Runs the music box editing scene. It loads the player's bag and a saved box from HTTP endpoints,
 * rebuilds the platform, environment, music settings and placed objects, and then lets the user
 * select, color, lock, delete and add parts while bag counts stay in step with what is placed.
 * Start calls GetBagData, which fills BagData, pads it in InitBag, and replays the saved scene;
 * InitEnd fires when the last restored object has been created. The single EditorMG reached
 * through Self holds the in-use platform, environment, part list and music, and UI code learns of
 * changes through the static delegates. Save turns the live hierarchy back into MBJsonData, and
 * UploadSave, Fengzhuang and UploadImageFin post it along with a screenshot.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using LitJson;
using Lean.Touch;
using Framework;

public class EditorMG : MonoBehaviour
{
    /// <summary>
    /// Set in Awake from the name of this object's first child. It is static so other code can read
    /// it without an instance.
    /// </summary>
    static public bool isGirl = true;
    public bool isSelfUse;
    /// <summary>
    /// Token and BoxID are read from GameDataManager on every access rather than cached, so a
    /// change there shows up in the next request built here.
    /// </summary>
    static public string Token
    {
        get { return GameDataManager.Token; }
    }
    static public string BoxID
    {
        get { return GameDataManager.BoxID; }
    }
    private static EditorMG self;
    /// <summary>
    /// Lazy singleton. The first access looks for an existing EditorMG in the loaded scenes and
    /// creates a new GameObject carrying one only if none exists. Once that object is destroyed,
    /// Unity's overloaded null check makes the next access search again.
    /// </summary>
    static public EditorMG Self
    {
        get
        {
            if (null == self)
            {
                self = FindObjectOfType(typeof(EditorMG)) as EditorMG;
                if (null == self)
                {
                    GameObject obj = new GameObject("EditorMG");
                    self = obj.AddComponent<EditorMG>();
                }
            }
            return self;
        }
    }

    /// <summary>
    /// The part that is currently outlined and shown with the rotation mark, or null when nothing
    /// is selected. SetPartHight, ResetPart, LockPart and DelPart act on it.
    /// </summary>
    public Transform CurrSelect;
    public MarkMG _markMG;
    /// <summary>
    /// Static hooks for UI code. Each is invoked with ?., so having no subscriber is allowed. Being
    /// static, they keep their subscribers across scene loads.
    /// </summary>
    public static G_Play _g_Play;
    public static G_Stop _g_Stop;
    public static SceneState _g_SceneState;
    public static UpdateUI _g_UpdateUI;
    public static ChangePart _g_ChangePart;
    /// <summary>
    /// Receives selections from CustomTouch, subscribed in Start. In play mode a tap is passed to
    /// the part's PartItem.OnClick and the finger selection is dropped at once, so nothing is
    /// outlined or stored in CurrSelect.
    /// </summary>
    public void OnSelect(Transform trans)
    {
        if (isPlay)
        {
            if (trans != null)
            {
                LeanSelectableByFinger _Selectable = trans.gameObject.GetComponent<LeanSelectableByFinger>();
                if (_Selectable != null)
                {
                    _Selectable.Deselect();
                }
                PartItem _PartItem = trans.gameObject.GetComponent<PartItem>();
                if (_PartItem != null)
                {
                    _PartItem.OnClick();
                }
            }
            return;
        }
        // Tapping empty space while nothing is selected changes nothing and raises no scene-state
        // event.
        if (CurrSelect == null && trans == null)
        {
            return;
        }
        // The old selection loses its outline and finger selection before the new one is stored.
        // Selecting the same transform again turns its outline off and straight back on.
        CloseOutline(CurrSelect);
        CurrSelect = trans;
        if (CurrSelect != null)
        {
            SetOutline(CurrSelect);

            //显示旋转标注
            ItemConfig _config = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetConfigByID(CurrSelect.name);
            // The object's name is used as its config ID. Platforms never get the rotation mark,
            // and a name with no config leaves the mark where it was.
            if (_config != null && _config.Sort != "Platform")
            {
                _markMG.Set(CurrSelect);
            }
        }
        else
        {
            _markMG.Set(null);
        }
        // Camera control is enabled only while nothing is selected. Listeners then learn whether
        // the scene is in Normal or Select_Part.
        R_CameraCtrl.enabled = trans == null;
        _g_SceneState?.Invoke(trans == null ? GState.Normal : GState.Select_Part, null);
    }
    /// <summary>
    /// Adds and configures a HighlightEffect the first time a transform is outlined, then reuses
    /// that component on later selections, so the settings below are applied once per object.
    /// Refresh is called after the highlighted flag changes.
    /// </summary>
    private void SetOutline(Transform trans)
    {
        if (trans == null)
        {
            return;
        }
        HighlightPlus.HighlightEffect _he = trans.GetComponent<HighlightPlus.HighlightEffect>();
        if (_he == null)
        {
            _he = trans.gameObject.AddComponent<HighlightPlus.HighlightEffect>();
            _he.cullBackFaces = false;
            _he.outlineWidth = 0.2f;
            _he.outlineColor = new Color32(40, 212, 124, 255);
            _he.outlineQuality = HighlightPlus.QualityLevel.Fastest;
            _he.outlineIndependent = true;
            _he.glow = 0;
            _he.overlayMinIntensity = 0;
            _he.overlayColor = Color.white;
            _he.overlay = 0;
            _he.seeThrough = HighlightPlus.SeeThroughMode.Never;
        }
        _he.SetHighlighted(true);
        _he.Refresh();
    }


    /// <summary>
    /// Reverses SetOutline without removing the component. It also deselects the
    /// LeanSelectableByFinger, so the touch selection matches CurrSelect.
    /// </summary>
    private void CloseOutline(Transform trans)
    {
        if (trans == null)
        {
            return;
        }
        HighlightPlus.HighlightEffect _he = trans.GetComponent<HighlightPlus.HighlightEffect>();
        if (_he != null)
        {
            _he.SetHighlighted(false);
            _he.Refresh();
        }

        LeanSelectableByFinger _Selectable = trans.gameObject.GetComponent<LeanSelectableByFinger>();
        if (_Selectable != null)
        {
            _Selectable.Deselect();
        }
    }
    /// <summary>
    /// Moves the selection only along its local y axis, relative to its parent; x and z are kept.
    /// Does nothing when there is no selection.
    /// </summary>
    public void SetPartHight(float y)
    {
        if (CurrSelect == null)
        {
            return;
        }
        Vector3 _localPosition = CurrSelect.localPosition;
        _localPosition.y = y;
        CurrSelect.localPosition = _localPosition;
    }
    /// <summary>
    /// The color is applied through the object's ItemColor. Objects without one are left unchanged,
    /// and GetColor later saves an empty string for them.
    /// </summary>
    public void SetPartColor(Transform trans, Color _Color)
    {
        if (trans == null)
        {
            return;
        }
        ItemColor _ItemColor = trans.GetComponent<ItemColor>();
        if (_ItemColor == null)
        {
            return;
        }
        _ItemColor.SetColor(_Color);
    }
    /// <summary>
    /// Forwards the string to _g_ChangePart listeners, if any are attached.
    /// </summary>
    public static void ChangePartState(string str)
    {
        _g_ChangePart?.Invoke(str);
    }

    /// <summary>
    /// Returns "ok" when the item may be placed, the literal text "null" when that same platform or
    /// environment is already in use, a user message otherwise, or the exception text if a check
    /// throws. Example: a SmallItem chosen before any platform is set returns the platform-first
    /// message. A Doll with Num 0 is refused before the platform check is reached. Sorts not listed
    /// here fall through to "ok".
    /// </summary>
    public string CanAdd(BagItem bagItem)
    {
        try
        {
            // Only Platform and Env check the download flags, and only they allow placement with
            // no platform set.
            if (bagItem.ItemConfig.Sort == "Platform")
            {
                if (IsPlatformDownLoading)
                {
                    return "正在下载，请稍后";
                }
                if (_used_Platform != null && _used_Platform.ID == bagItem.ItemConfig.ID)
                {
                    return "null";
                }
            }
            else if (bagItem.ItemConfig.Sort == "SmallItem")
            {
                if (_used_Platform == null)
                {
                    return "请先装置底座";
                }
            }
            else if (bagItem.ItemConfig.Sort == "BigItem")
            {
                if (_used_Platform == null)
                {
                    return "请先装置底座";
                }
            }
            else if (bagItem.ItemConfig.Sort == "CreativeItem")
            {
                if (_used_Platform == null)
                {
                    return "请先装置底座";
                }
            }
            else if (bagItem.ItemConfig.Sort == "Doll")
            {
                if (bagItem.Num == 0)
                {
                    return bagItem.ItemConfig.Name + "数量不足";
                }
                if (_used_Platform == null)
                {
                    return "请先装置底座";
                }
            }
            else if (bagItem.ItemConfig.Sort == "Env")
            {
                if (IsEnvDownLoading)
                {
                    return "正在下载，请稍后";
                }
                if (_used_Env != null && _used_Env.ID == bagItem.ItemConfig.ID)
                {
                    return "null";
                }
            }
            return "ok";
        }
        catch (System.Exception e)
        {
            // Any exception is logged and its text is returned as the result, which is never equal
            // to "ok".
            TraceLog.Instance.Log("检查是否可以添加:" + e, LogLevel.Error);
            return e + "";
        }
    }
    /// <summary>
    /// Records a newly created object in the bookkeeping: _used_Env, _used_Platform or _used_Part,
    /// together with the bag counts. Environment and platform are one-at-a-time slots, so a new
    /// choice puts the old one back in the bag. Example: with env A in use and B chosen, A's Num
    /// goes up by 1 and B's goes down by 1.
    /// </summary>
    public void CreatePart(BagItem bagItem, GameObject go)
    {
        try
        {
            if (bagItem.ItemConfig.Sort == "Env") //是否替换
            {
                if (_used_Env_Obj != null)
                {
                    Addressables.ReleaseInstance(_used_Env_Obj);
                }
                if (_used_Env == null)
                {
                    bagItem.Num--;
                }
                else
                {
                    if (_used_Env.ID == bagItem.ItemConfig.ID)
                    {
                        return;
                    }
                    // The old item is looked up by ID in the bag dictionary. InitBag adds an entry
                    // for every configured env, platform and item, so the key is expected to
                    // exist.
                    BagData.MyBag.Dict[_used_Env.ID].Num++;
                    bagItem.Num--;
                }
                _used_Env = bagItem.ItemConfig;
                _used_Env_Obj = go;
                _g_UpdateUI?.Invoke();
            }
            else if (bagItem.ItemConfig.Sort == "Platform") //是否替换
            {
                if (_used_Platform == null)
                {
                    bagItem.Num--;
                }
                else
                {
                    if (_used_Platform.ID == bagItem.ItemConfig.ID)
                    {
                        return;
                    }
                    BagData.MyBag.Dict[_used_Platform.ID].Num++;
                    bagItem.Num--;
                    // Swapping platforms returns each placed part to the bag and empties
                    // _used_Part. This method does not touch the part GameObjects.
                    for (int i = 0; i < _used_Part.Count; i++)
                    {
                        BagData.MyBag.Dict[_used_Part[i].ID].Num++;
                    }
                    _used_Part.Clear();
                }
                _used_Platform = bagItem.ItemConfig;
                _g_UpdateUI?.Invoke();
            }
            else
            {
                // Any other sort counts as a part and is appended to _used_Part, so placing two of
                // the same item adds two entries.
                _used_Part.Add(bagItem.ItemConfig);
                bagItem.Num--;
                _g_UpdateUI?.Invoke();
            }
        }
        catch (System.Exception e)
        {
            TraceLog.Instance.Log("CreatePart:" + e, LogLevel.Error);
        }
    }
    /// <summary>
    /// Replaces the selection's world rotation with default(Quaternion), whose four components are
    /// all zero.
    /// </summary>
    public void ResetPart()
    {
        if (CurrSelect == null)
        {
            return;
        }
        CurrSelect.rotation = default(Quaternion);
    }
    /// <summary>
    /// Platforms cannot be locked. Locking goes through PartItem.SetLock and then clears the
    /// selection via OnSelect(null), which removes the outline and re-enables camera control.
    /// </summary>
    public void LockPart()
    {
        if (CurrSelect == null)
        {
            return;
        }
        ItemConfig _Config = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetConfigByID(CurrSelect.name);
        if (_Config.Sort == "Platform")
        {
            return;
        }
        CurrSelect.gameObject.GetComponent<PartItem>().SetLock(true);
        EditorMG.Self.OnSelect(null);
    }
    /// <summary>
    /// Returns the selected object to the bag and destroys it. Environments cannot be deleted here.
    /// Deleting the platform also returns every placed part and clears _used_Part.
    /// </summary>
    public void DelPart()
    {
        try
        {
            if (CurrSelect == null)
            {
                return;
            }
            ItemConfig _Config = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetConfigByID(CurrSelect.name);
            if (_Config.Sort == "Env")
            {
                return;
            }
            else if (_Config.Sort == "Platform")
            {
                if (_used_Platform == null)
                {
                    return;
                }
                BagData.MyBag.Dict[_used_Platform.ID].Num++;
                for (int i = 0; i < _used_Part.Count; i++)
                {
                    BagData.MyBag.Dict[_used_Part[i].ID].Num++;
                }
                _used_Part.Clear();
                _used_Platform = null;
                // Destroy takes effect at the end of the frame, so OnSelect(null) right after
                // still sees CurrSelect and turns its outline off first.
                Destroy(CurrSelect.gameObject);

                EditorMG.Self.OnSelect(null);
                _g_UpdateUI?.Invoke();
            }
            else
            {
                // Only the first _used_Part entry with this ID is removed. With two copies placed,
                // one entry remains, matching the object still in the scene.
                ItemConfig _Con = null;
                for (int i = 0; i < _used_Part.Count; i++)
                {
                    if (_used_Part[i].ID == _Config.ID)
                    {
                        _Con = _used_Part[i];
                        break;
                    }
                }
                if (_Con != null)
                {
                    _used_Part.Remove(_Con);
                }
                BagData.MyBag.Dict[_Config.ID].Num++;
                Destroy(CurrSelect.gameObject);

                EditorMG.Self.OnSelect(null);
                _g_UpdateUI?.Invoke();
            }
        }
        catch (System.Exception e)
        {
            TraceLog.Instance.Log("DelPart:" + e, LogLevel.Error);
        }
    }
    /// <summary>
    /// Toggles play mode. Entering it hides the top camera and clears the selection before raising
    /// _g_Play. isPlay flips only after the events, so _g_Play and _g_Stop handlers still read the
    /// previous value.
    /// </summary>
    public void PlayAni()
    {
        if (!isPlay)
        {
            EditorMG.Self.Top_Camera.SetActive(false);
            EditorMG.Self.OnSelect(null);
            _g_Play?.Invoke();
        }
        else
        {
            EditorMG.Self.Top_Camera.SetActive(true);
            _g_Stop?.Invoke();
        }
        isPlay = !isPlay;
    }
    /// <summary>
    /// _used_Platform, _used_Env and _used_Part track what is placed and drive CanAdd, CreatePart,
    /// DelPart and GetSceneInfo. While the platform is null, CanAdd accepts only a platform or an
    /// environment.
    /// </summary>
    public ItemConfig _used_Platform;
    public int SceneState = 0;
    public bool isXiankuang = false;
    public bool isPlay = false;
    public List<ItemConfig> _used_Part = new List<ItemConfig>();

    public ItemConfig _used_Env = null;
    public GameObject _used_Env_Obj = null; //使用背景

    /// <summary>
    /// Music settings written out by Save. _used_Music_MixAudio_dict is keyed by audio ID and
    /// filled in InitBag with one entry per configured audio.
    /// </summary>
    public Music _used_Music = new Music();
    public Dictionary<string, MixAudioItem> _used_Music_MixAudio_dict = new Dictionary<string, MixAudioItem>();
    public Dictionary<string, AudioUtil> _used_Audio = new Dictionary<string, AudioUtil>();
    public AudioUtil _used_BGM;
    public AudioUtil _used_Record;
    /// <summary>
    /// CanAdd checks these flags. While one is set, further platforms or environments respectively
    /// are refused with a wait message.
    /// </summary>
    public bool IsPlatformDownLoading = false;
    public bool IsEnvDownLoading = false;
    public GameObject Top_Camera;
    public CameraCtl R_CameraCtrl;
    /// <summary>
    /// Hides the native loading view, adds the camera controller that OnSelect toggles, and sets
    /// isGirl. GetChild(0) throws if this object has no children.
    /// </summary>
    private void Awake()
    {
        NativeBridge.HideLoading();
        R_CameraCtrl = gameObject.AddComponent<CameraCtl>();
        isGirl = transform.GetChild(0).name == "girl" ? true : false;
        if (DataAnalysis.Instance != null)
        {
            DataAnalysis.Instance.SceneEnter("音乐盒编辑场景", -1);
        }
    }
    /// <summary>
    /// TraceLog.Init runs before GetBagData, whose callbacks log through TraceLog.Instance.
    /// OnSelect is subscribed last and removed in OnDestroy, so the static touch event stops
    /// calling into this editor once it is destroyed.
    /// </summary>
    private void Start()
    {
        TraceLog.Init();
        Data.Ins.ScaleMode = "A";
        Data.Ins.LockMode = true;
        _g_SceneState?.Invoke(GState.Load, null);
        GetBagData();
        CustomTouch.onTouchSelect += OnSelect;
    }

    private void OnDestroy()
    {
        CustomTouch.onTouchSelect -= OnSelect;
    }




    /// <summary>
    /// Loads the bag, then the saved scene. In normal mode the box ID is posted; on code 200 with a
    /// bag that BagData.SetBag accepts, InitBag runs before PlayBackScene, so every configured item
    /// and audio has an entry before saved data is matched against them. Any failure offers retry,
    /// which calls this method again, or exit through Back. Self-use mode starts from an empty Bag
    /// and loads through PlayBackScene4SydaRo.
    /// </summary>
    private void GetBagData()
    {
        if (!isSelfUse)
        {
            #region 请求背包数据
            WWWForm form = new WWWForm();
            form.AddField("idx", BoxID.ToString());
            HttpHelper.Ins.Post("music/mySubList", form, (res) =>
            {
                if (res.Code == 200)
                {
                    if (BagData.SetBag(res.Result))
                    {
                        InitBag();
                        PlayBackScene();
                    }
                    else
                    {
                        TraceLog.Instance.Log("请求背包列表错误 setbag 不 ok", LogLevel.Error);
                        PopUpUtil.Ins.InitConfirm("网络错误", "获取背包失败,是否重试?", "重试", "退出", () =>
                        {
                            GetBagData();
                        }, () =>
                        {
                            Back();
                        });
                        PopUpUtil.Ins.ShowConfirm();
                    }
                }
                else
                {
                    TraceLog.Instance.Log("请求背包列表错误 http state=" + res.Code + " err=" + res.ErrStr, LogLevel.Error);
                    PopUpUtil.Ins.InitConfirm("网络错误!", "获取背包失败,是否重试?", "重试", "退出", () =>
                    {
                        GetBagData();
                    }, () =>
                    {
                        Back();
                    });
                    PopUpUtil.Ins.ShowConfirm();
                }
            }, Token);
            #endregion
        }
        else
        {
            BagData.MyBag = new Bag();
            InitBag();
            PlayBackScene4SydaRo();
        }
    }
    /// <summary>
    /// Reloads the bag counts without rebuilding the scene. HideLoading runs after every branch,
    /// including the exception path, so this closes the loading view that BuyPart and UploadSave
    /// leave open on success.
    /// </summary>
    public void RefreshBag()
    {
        #region 请求背包数据
        WWWForm form = new WWWForm();
        form.AddField("idx", BoxID.ToString());
        HttpHelper.Ins.Post("music/mySubList", form, (res) =>
        {
            try
            {
                if (res.Code == 200)
                {
                    if (BagData.RefreshBag(res.Result))
                    {
                        _g_UpdateUI?.Invoke();
                    }
                    else
                    {
                        TraceLog.Instance.Log("刷新背包列表错误 setbag 不 ok", LogLevel.Error);
                        PopUpUtil.Ins.InitConfirm("网络错误", "刷新背包失败,是否重试?", "重试", "退出", () =>
                        {
                            RefreshBag();
                        }, () =>
                        {
                            Back();
                        });
                        PopUpUtil.Ins.ShowConfirm();
                    }
                }
                else
                {
                    TraceLog.Instance.Log("刷新背包列表错误 http state=" + res.Code + " err=" + res.ErrStr, LogLevel.Error);
                    PopUpUtil.Ins.InitConfirm("网络错误!", "刷新背包失败,是否重试?", "重试", "退出", () =>
                    {
                        RefreshBag();
                    }, () =>
                    {
                        Back();
                    });
                    PopUpUtil.Ins.ShowConfirm();
                }
            }
            catch (System.Exception e)
            {
                TraceLog.Instance.Log("刷新背包列表错误 http state=" + res.Code + " err=" + e, LogLevel.Error);
                PopUpUtil.Ins.InitConfirm("网络错误!!", "刷新背包失败,是否重试?", "重试", "退出", () =>
                {
                    RefreshBag();
                }, () =>
                {
                    Back();
                });
                PopUpUtil.Ins.ShowConfirm();
            }
            PopUpUtil.Ins.HideLoading();
        }, Token);
        #endregion
    }

    /// <summary>
    /// Posts a purchase of num units of item id. When the response body has code "100", the method
    /// returns before its own HideLoading and leaves the loading view for RefreshBag's callback to
    /// close. Every other outcome shows a tip and hides the loading view here.
    /// </summary>
    public void BuyPart(string id, int num)
    {
        PopUpUtil.Ins.ShowLoading();
        #region
        WWWForm form = new WWWForm();
        form.AddField("id", id);
        form.AddField("number", num);
        HttpHelper.Ins.Post("music/buySub", form, (res) =>
        {
            try
            {
                if (res.Code == 200)
                {
                    TraceLog.Instance.Log("BuyPart:" + res.Result, LogLevel.Log);
                    JsonData jd = JsonMapper.ToObject(res.Result);
                    if (jd != null)
                    {
                        // The HTTP status and the body's "code" are separate checks: a 200
                        // response can still carry a failure code and a "msg" to show.
                        string Code = jd["code"].ToString();
                        if (Code == "100")
                        {
                            PopUpUtil.Ins.ShowTipWindow("购买成功",3);
                            RefreshBag();
                            return;
                        }
                        else
                        {
                            string mag = jd["msg"].ToString();
                            TraceLog.Instance.Log("购买错误,返回错误：" + res.Result, LogLevel.Error);
                            PopUpUtil.Ins.ShowTipWindow(mag, 5);
                        }
                    }
                    else
                    {
                        TraceLog.Instance.Log("购买错误,返回错误：" + res.Result, LogLevel.Error);
                        PopUpUtil.Ins.ShowTipWindow("购买失败!", 5);
                    }
                }
                else
                {
                    TraceLog.Instance.Log("购买错误 http state=" + res.Code + " err=" + res.ErrStr, LogLevel.Error);
                    PopUpUtil.Ins.ShowTipWindow("购买失败!!", 5);
                }
                PopUpUtil.Ins.HideLoading();
            }
            catch (System.Exception e)
            {
                TraceLog.Instance.Log("购买错误 Exception=" + e, LogLevel.Error);
                PopUpUtil.Ins.ShowTipWindow("购买失败!!!", 5);
                PopUpUtil.Ins.HideLoading();
            }
        }, Token);
        #endregion
    }
    /// <summary>
    /// Ends loading and refreshes the UI. It is reached for an empty box, for a box with no
    /// objects, or after the last object has been created.
    /// </summary>
    public void InitEnd()
    {
        _g_SceneState?.Invoke(GState.LoadEnd, null);
        _g_UpdateUI?.Invoke();
    }
    /// <summary>
    /// Pads BagData.MyBag with a zero-count BagItem, in the list for its sort, for every configured
    /// item the server did not return. This lets the BagData.MyBag.Dict[id] lookups in CreatePart
    /// and DelPart find an entry. Dolls are padded only in self-use mode. IDs that already exist
    /// are skipped, so server counts are kept.
    /// </summary>
    public void InitBag()
    {
        if (isSelfUse)
        {
            List<ItemConfig> _Dolls = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetListBySort("Doll");
            for (int i = 0; i < _Dolls.Count; i++)
            {
                if (!BagData.MyBag.Dict.ContainsKey(_Dolls[i].ID))
                {
                    BagItem _rc = new BagItem(0, _Dolls[i].ID, _Dolls[i], false);
                    BagData.MyBag.Doll.List.Add(_rc);
                    BagData.MyBag.Dict[_Dolls[i].ID] = _rc;
                }
            }
        }
        
        List<ItemConfig> _Envs = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetListBySort("Env");
        for (int i = 0; i < _Envs.Count; i++)
        {
            if (!BagData.MyBag.Dict.ContainsKey(_Envs[i].ID))
            {
                BagItem _rc = new BagItem(0, _Envs[i].ID, _Envs[i], false);
                BagData.MyBag.Env.List.Add(_rc);
                BagData.MyBag.Dict[_Envs[i].ID] = _rc;
            }
        }

        List<ItemConfig> _Platforms = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetListBySort("Platform");
        for (int i = 0; i < _Platforms.Count; i++)
        {
            if (!BagData.MyBag.Dict.ContainsKey(_Platforms[i].ID))
            {
                BagItem _rc = new BagItem(0, _Platforms[i].ID, _Platforms[i], false);
                BagData.MyBag.Platform.List.Add(_rc);
                BagData.MyBag.Dict[_Platforms[i].ID] = _rc;
            }
        }


        List<ItemConfig> _SmallItems = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetListBySort("SmallItem");
        for (int i = 0; i < _SmallItems.Count; i++)
        {
            if (!BagData.MyBag.Dict.ContainsKey(_SmallItems[i].ID))
            {
                BagItem _rc = new BagItem(0, _SmallItems[i].ID, _SmallItems[i], false);
                BagData.MyBag.SmallItem.List.Add(_rc);
                BagData.MyBag.Dict[_SmallItems[i].ID] = _rc;
            }
        }

        List<ItemConfig> _BigItems = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetListBySort("BigItem");
        for (int i = 0; i < _BigItems.Count; i++)
        {
            if (!BagData.MyBag.Dict.ContainsKey(_BigItems[i].ID))
            {
                BagItem _rc = new BagItem(0, _BigItems[i].ID, _BigItems[i], false);
                BagData.MyBag.BigItem.List.Add(_rc);
                BagData.MyBag.Dict[_BigItems[i].ID] = _rc;
            }
        }
        List<ItemConfig> _CreativeItems = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetListBySort("CreativeItem");
        for (int i = 0; i < _CreativeItems.Count; i++)
        {
            if (!BagData.MyBag.Dict.ContainsKey(_CreativeItems[i].ID))
            {
                BagItem _rc = new BagItem(0, _CreativeItems[i].ID, _CreativeItems[i], false);
                BagData.MyBag.CreativeItem.List.Add(_rc);
                BagData.MyBag.Dict[_CreativeItems[i].ID] = _rc;
            }
        }
        // Creates one MixAudioItem per configured audio with volume "0" and adds it to both
        // _used_Music.MixAudios and the ID dictionary. CombineMusicObjects later sets volumes only
        // for IDs present here. The audio panel is initialized after this step.
        List<AudioConfig> _Audios = Single<Controller, NewCreator<Controller>>.Ins.AudioConfigCtl.GetListBySort("Audio");
        for (int i = 0; i < _Audios.Count; i++)
        {
            MixAudioItem _audio = new MixAudioItem();
            _audio.ID = _Audios[i].ID;
            _audio.Volumn = "0";
            _used_Music.MixAudios.Add(_audio);
            _used_Music_MixAudio_dict[_audio.ID] = _audio;
        }
        MBUIAudio.Self.initPanel();
    }

    /// <summary>
    /// Fetches the saved box for BoxID. Only ErrorCode "0" passes its Detail string on to
    /// _getMusicBoxConfig. A null JSON, any other code, a non-200 status or an exception each show
    /// a retry/exit prompt whose retry calls this method again.
    /// </summary>
    public void PlayBackScene()
    {
        WWWForm form = new WWWForm();
        form.AddField("BoxID", BoxID.ToString());
        HttpHelper.Ins.Post("BoxDetail", form, (res) =>
        {
            try
            {
                if (res.Code == 200)
                {
                    JsonData jd = JsonMapper.ToObject(res.Result);
                    if (jd == null)
                    {
                        TraceLog.Instance.Log("请求场景还原数据错误 请求返回数据 Json 为空", LogLevel.Error);
                        Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.InitConfirm("音乐盒加载", "音乐盒加载错误，是否重试?", "重试", "退出", PlayBackScene, Back);
                        Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowConfirm();
                        return;
                    }

                    if (jd["ErrorCode"].ToString() == "0")
                    {
                        string content = jd["Detail"].ToString();
                        _getMusicBoxConfig(content);
                    }
                    else
                    {
                        TraceLog.Instance.Log("请求场景还原数据错误 请求返回数据:" + res.Result, LogLevel.Error);
                        Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.InitConfirm("音乐盒加载", "音乐盒加载错误，是否重试 ?", "重试", "退出", PlayBackScene, Back);
                        PopUpUtil.Ins.ShowConfirm();
                    }
                }
                else
                {
                    TraceLog.Instance.Log("请求场景还原数据错误 http state=" + res.Code + " err=" + res.ErrStr, LogLevel.Error);
                    Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.InitConfirm("音乐盒加载", "音乐盒加载错误，是否重试!", "重试", "退出", PlayBackScene, Back);
                    PopUpUtil.Ins.ShowConfirm();
                }
            }
            catch (System.Exception e)
            {
                TraceLog.Instance.Log("请求场景还原数据错误 Exception= " + e, LogLevel.Error);
                Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.InitConfirm("音乐盒加载", "音乐盒加载错误，是否重试!!!", "重试", "退出", PlayBackScene, Back);
                PopUpUtil.Ins.ShowConfirm();
            }
        });
    }
    /// <summary>
    /// Self-use counterpart of PlayBackScene, with the same ErrorCode and Detail handling; retries
    /// call this method.
    /// </summary>
    public void PlayBackScene4SydaRo()
    {
        HttpHelper.Ins.PostJson2SydaRo("http://backend.example/backend-app/musicGiftScenes/getJson", BoxID.ToString(), (res) =>
        {
            if (res.Code == 200)
            {
                JsonData jd = JsonMapper.ToObject(res.Result);
                if (jd == null)
                {
                    TraceLog.Instance.Log("[MusicBoxReadMG]  RequestMusciBoxConfig 请求返回数据 Json 为空", LogLevel.Error);
                    Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.InitConfirm("音乐盒加载", "音乐盒加载错误，是否重试", "重试", "退出", PlayBackScene4SydaRo, Back);
                    Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowConfirm();
                    return;
                }
                if (jd["ErrorCode"].ToString() == "0")
                {
                    string content = jd["Detail"].ToString();
                    _getMusicBoxConfig(content);
                }
                else
                {
                    Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.InitConfirm("音乐盒加载", "音乐盒加载错误，是否重试", "重试", "退出", PlayBackScene4SydaRo, Back);
                    PopUpUtil.Ins.ShowConfirm();
                }
            }
            else
            {
                TraceLog.Instance.Log("请求场景还原数据错误 http state=" + res.Code + " err=" + res.ErrStr, LogLevel.Error);
                Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.InitConfirm("音乐盒加载", "音乐盒加载错误，是否重试", "重试", "退出", PlayBackScene4SydaRo, Back);
                PopUpUtil.Ins.ShowConfirm();
            }
        }, Token);
    }
    /// <summary>
    /// Rebuilds the scene from saved JSON in two stages. The platform is created first, and
    /// CombineMusicObjects runs only from its completion callback, so objects are placed once the
    /// platform exists. Content that is null or shorter than 10 characters counts as an empty box
    /// and ends loading at once.
    /// </summary>
    private void _getMusicBoxConfig(string content)
    {
        TraceLog.Instance.Log("还原场景:" + content, LogLevel.Log);
        try
        {
            if (content == null || content.Length < 10)
            {
                Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowTipWindow("您的音乐盒空空如也", 5f);
                InitEnd();
                return;
            }
            m_MBJsonData = JsonMapper.ToObject<MBJsonData>(content);
            BagData.SetSceneData(m_MBJsonData);
            ObjectItem _Platform = m_MBJsonData.Platform;
            ItemConfig _Plat_Config = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetConfigByID(_Platform.ID);
            // A platform ID with no config means the saved data cannot be rebuilt. Retry uses the
            // loader that matches isSelfUse.
            if (_Plat_Config == null)
            {
                Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.InitConfirm("音乐盒加载", "音乐盒数据错误，是否重试", "重试", "退出", isSelfUse ? (OnConfirmHandler)PlayBackScene4SydaRo : PlayBackScene, Back);
                Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowConfirm();
                return;
            }

            // Text that fails to parse falls back to a default value instead of stopping the load;
            // see the parse helpers below.
            Vector3 _pos = Vector3Parse(_Platform.Position);
            Quaternion _rota = QuaternionPars(_Platform.Rotation);
            Vector3 _scale = Vector3Parse(_Platform.Scale);
            Color color = Vector4ParseColor(_Platform.Color);
            PreItem.SetInitItem(_Plat_Config, _pos, _rota, _scale, color, () =>
            {
                CombineMusicObjects();
            });
        }
        catch (System.Exception e)
        {
            TraceLog.Instance.Log("[EditorMG]  解析数据异常 ：" + e, LogLevel.Error);
            Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowTipWindow("解析数据异常", 5f);
        }
    }
    private void CombineMusicObjects()
    {
        try
        {
            #region 添加环境
            // The environment loads asynchronously and is not counted in initCount, so InitEnd can
            // fire before it arrives. On success it is named with its config ID, parented by its
            // sort, and becomes _used_Env and _used_Env_Obj.
            if (m_MBJsonData.Env.Length >= 1)
            {
                var _Env_Config = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetConfigByID(m_MBJsonData.Env);
                if (_Env_Config != null)
                {
                    Addressables.InstantiateAsync(_Env_Config.Model).Completed += (AsyncOperationHandle<GameObject> ret) =>
                    {
                        if (ret.Status == AsyncOperationStatus.Succeeded)
                        {
                            GameObject env_get = ret.Result;
                            env_get.name = m_MBJsonData.Env;
                            ItemFactory.Ins.SetParent(env_get.transform, _Env_Config.Sort);
                            env_get.AddComponent<SkyBoxUtil>();
                            _used_Env = _Env_Config;
                            _used_Env_Obj = env_get;
                        }
                        else
                        {
                            TraceLog.Instance.Log("[MusicBoxReadMG] CombineMusicObjects Env Error", LogLevel.Error);
                        }
                    };
                }
            }
            #endregion 

            #region 添加音乐
            if (m_MBJsonData.Music != null)
            {
                string sort = m_MBJsonData.Music.Sort;
                string bgm = m_MBJsonData.Music.BGM;
                _used_Music.Sort = sort;
                // A saved BGM is kept only if it is non-empty and still configured; otherwise
                // _used_Music.BGM keeps its current value. Mix volumes are copied only for audio
                // IDs that InitBag registered, so unknown IDs are dropped.
                if (bgm != "" && Single<Controller, NewCreator<Controller>>.Ins.AudioConfigCtl.GetConfigByID(bgm) != null)
                {
                    _used_Music.BGM = bgm;
                }
                for (int i = 0; i < m_MBJsonData.Music.MixAudios.Count; i++)
                {
                    if (_used_Music_MixAudio_dict.ContainsKey(m_MBJsonData.Music.MixAudios[i].ID))
                    {
                        _used_Music_MixAudio_dict[m_MBJsonData.Music.MixAudios[i].ID].Volumn = m_MBJsonData.Music.MixAudios[i].Volumn;
                    }
                }
                _used_Music.Record = m_MBJsonData.Music.Record;
            }
            #endregion

            #region 添加物体
            // initCount is the number of object creations still outstanding, and AddPartEnd
            // decrements it once per completion. Example: 3 objects count down 3, 2, 1, 0, and
            // InitEnd fires once at 0. With no objects, InitEnd is called here directly.
            initCount = m_MBJsonData.Objects.Count;
            if (initCount == 0)
            {
                InitEnd();
            }
            for (int i = 0; i < initCount; i++)
            {
                ObjectItem _Item = m_MBJsonData.Objects[i];
                ItemConfig _Item_Config = Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetConfigByID(_Item.ID);
                Vector3 _pos = Vector3Parse(_Item.Position);
                Quaternion _rota = QuaternionPars(_Item.Rotation);
                Vector3 _scale = Vector3Parse(_Item.Scale);
                Color color = Vector4ParseColor(_Item.Color);
                PreItem.SetInitItem(_Item_Config, _pos, _rota, _scale, color, AddPartEnd);
            }
            #endregion
        }
        catch (System.Exception e)
        {
            TraceLog.Instance.Log("[EditorMG]  还原场景异常 ：" + e, LogLevel.Error);
            Single<PopUpUtil, ScriptCreator<PopUpUtil>>.Ins.ShowTipWindow("还原场景异常", 5f);
        }
    }
    /// <summary>
    /// Completion callback for each restored object. The call that brings initCount to 0 ends
    /// loading.
    /// </summary>
    void AddPartEnd()
    {
        initCount--;
        if (initCount == 0)
        {
            InitEnd();
        }
    }
    int initCount;
    MBJsonData m_MBJsonData;
    /// <summary>
    /// Parses text such as "(1,0.5,0,1)" by removing the parentheses, splitting on commas and
    /// reading each part with the invariant culture. Only the first three parts are used, so alpha
    /// is 1 from the three-argument Color constructor. Empty text, like the "" that GetColor saves
    /// for uncolored objects, makes float.Parse throw, and the result is white.
    /// </summary>
    private Color Vector4ParseColor(string vecStr)
    {
        try
        {
            vecStr = vecStr.Replace("(", "");
            vecStr = vecStr.Replace(")", "");
            string[] strArr = vecStr.Split(',');
            return new Color(float.Parse(strArr[0], CultureInfo.InvariantCulture), float.Parse(strArr[1], CultureInfo.InvariantCulture), float.Parse(strArr[2], CultureInfo.InvariantCulture));
        }
        catch (System.Exception)
        {
            return Color.white;
        }
    }

    /// <summary>
    /// Same format with three parts. "(1.5, 2, 3)" splits into "1.5", " 2" and " 3", and
    /// float.Parse accepts the leading spaces. Parts past the third are ignored. Any failure
    /// returns Vector3.zero.
    /// </summary>
    private Vector3 Vector3Parse(string vecStr)
    {
        try
        {
            vecStr = vecStr.Replace("(", "");
            vecStr = vecStr.Replace(")", "");
            string[] strArr = vecStr.Split(',');
            return new Vector3(float.Parse(strArr[0], CultureInfo.InvariantCulture), float.Parse(strArr[1], CultureInfo.InvariantCulture), float.Parse(strArr[2], CultureInfo.InvariantCulture));
        }
        catch (System.Exception)
        {
            return Vector3.zero;
        }
    }

    /// <summary>
    /// Reads four comma-separated parts as x, y, z and w. On any failure it returns
    /// default(Quaternion), which has all four components zero.
    /// </summary>
    private Quaternion QuaternionPars(string vecStr)
    {
        try
        {
            vecStr = vecStr.Replace("(", "");
            vecStr = vecStr.Replace(")", "");
            string[] strArr = vecStr.Split(',');
            return new Quaternion(float.Parse(strArr[0], CultureInfo.InvariantCulture), float.Parse(strArr[1], CultureInfo.InvariantCulture), float.Parse(strArr[2], CultureInfo.InvariantCulture), float.Parse(strArr[3], CultureInfo.InvariantCulture));
        }
        catch (System.Exception)
        {
            return default(Quaternion);
        }
    }

    /// <summary>
    /// Counts placed parts from _used_Part: Doll entries go into doll and every other sort into
    /// part. The platform and environment are not included, because CreatePart never adds them to
    /// that list.
    /// </summary>
    public void GetSceneInfo(out int doll, out int part)
    {
        int _doll = 0;
        int _part = 0;
        for (int i = 0; i < _used_Part.Count; i++)
        {
            if (_used_Part[i].Sort == "Doll")
            {
                _doll++;
            }
            else
            {
                _part++;
            }
        }
        doll = _doll;
        part = _part;
    }
    /// <summary>
    /// Builds save data from the live hierarchy rather than from _used_Part: music and the
    /// environment ID first, then the platform under Box/Model/Platform, then each child of the
    /// object named Objects. Each early return yields what has been gathered so far; for example,
    /// with no platform in use only music and the environment are saved.
    /// </summary>
    public MBJsonData Save()
    {
        MBJsonData _all = new MBJsonData();
        _all.Music = _used_Music;
        // Unless the music sort is "Record", a record value containing MBUIAudio.RecordPathHeader
        // is cleared before saving.
        if (_used_Music.Sort != "Record")
        {
            if (_used_Music.Record.Contains(MBUIAudio.RecordPathHeader))
            {
                _all.Music.Record = "";
            }
        }

        _all.Env = _used_Env == null ? "" : _used_Env.ID;
        if (_used_Platform == null)
        {
            return _all;
        }
        // GameObject.Find returns only active objects, so an inactive Box or Objects holder ends
        // the save early.
        GameObject _Box = GameObject.Find("Box");
        if (_Box == null)
        {
            return _all;
        }
        Transform _Model = null;
        for (int i = 0; i < _Box.transform.childCount; i++)
        {
            if (_Box.transform.GetChild(i).name == "Model")
            {
                _Model = _Box.transform.GetChild(i);
                break;
            }
        }
        if (_Model == null)
        {
            return _all;
        }
        Transform _Plat = null;
        for (int i = 0; i < _Model.childCount; i++)
        {
            if (_Model.GetChild(i).name == "Platform")
            {
                _Plat = _Model.GetChild(i);
                break;
            }
        }
        if (_Plat == null)
        {
            return _all;
        }
        // The platform is written only when the Platform holder has exactly one child. With zero
        // or several children, Platform is left as MBJsonData sets it.
        if (_Plat.childCount == 1)
        {
            _all.Platform = new ObjectItem();
            _all.Platform.ID = _used_Platform.ID;
            Transform _PlatTran = _Plat.GetChild(0);
            // Vector3 and Quaternion ToString produce "(x, y, z)" style text. Vector3Parse and
            // QuaternionPars read back that format by stripping parentheses and splitting on
            // commas. "R" keeps every digit, where the default rounds to a few decimals.
            _all.Platform.Position = _PlatTran.position.ToString("R");
            _all.Platform.Rotation = _PlatTran.rotation.ToString("R");
            _all.Platform.Scale = _PlatTran.localScale.ToString("R");
        }
        GameObject Objects = GameObject.Find("Objects");
        if (Objects == null)
        {
            return _all;
        }
        for (int i = 0; i < Objects.transform.childCount; i++)
        {
            Transform _Child = Objects.transform.GetChild(i);
            ObjectItem _ObjectItem = new ObjectItem();
            // Each child's name is saved as its ID, the same name-as-config-ID rule that OnSelect
            // and the restore code rely on. Position and rotation are world values, and scale is
            // local.
            _ObjectItem.ID = _Child.name;
            _ObjectItem.Position = _Child.position.ToString("R");
            _ObjectItem.Rotation = _Child.rotation.ToString("R");
            _ObjectItem.Scale = _Child.localScale.ToString("R");
            _ObjectItem.Color = GetColor(_Child.gameObject);
            _all.Objects.Add(_ObjectItem);
        }
        return _all;
    }
    /// <summary>
    /// Writes r, g, b and a with the invariant culture, for example "(1,0.5,0,1)". Objects without
    /// an ItemColor save an empty string.
    /// </summary>
    string GetColor(GameObject _Obj)
    {
        ItemColor _ItemColor = _Obj.GetComponent<ItemColor>();
        if (null != _ItemColor)
        {
            Color _Color = _ItemColor.GetColor();
            return "(" + _Color.r.ToString(CultureInfo.InvariantCulture) + "," + _Color.g.ToString(CultureInfo.InvariantCulture) + "," + _Color.b.ToString(CultureInfo.InvariantCulture) + "," + _Color.a.ToString(CultureInfo.InvariantCulture) + ")";
        }
        return "";

    }
    /// <summary>
    /// Sends the save; self-use mode goes to SelfUseSave instead. HideLoading runs first in the
    /// callback. Code "100" shows the packing dialog with boxingPrice and refreshes the bag,
    /// leaving the reopened loading view for RefreshBag to close. Code "171" opens the buy-parts
    /// list with the sent json and the response. Any other code shows the returned msg.
    /// </summary>
    public void UploadSave(string json, bool step)
    {
        if (isSelfUse)
        {
            SelfUseSave(json);
            return;
        }
        JsonData jsonData = new JsonData();
        jsonData["idx"] = BoxID;
        jsonData["boxjson"] = json;
        jsonData["audioId"] = this._used_Music.Record;
        jsonData["saveStatus"] = step;
        TraceLog.Instance.Log(jsonData.ToJson(), LogLevel.Log);
        HttpHelper.Ins.PostJson("music/saveBox", jsonData.ToJson(), (res) =>
        {
            PopUpUtil.Ins.HideLoading();
            if (res.Code == 200)
            {
                TraceLog.Instance.Log("保存结果:" + res.Result, LogLevel.Log);
                if (res.Result == null || res.Result == "")
                {
                    PopUpUtil.Ins.ShowTipWindow("保存失败!", 5);
                    return;
                }
                try
                {
                    JsonData jd = JsonMapper.ToObject(res.Result);
                    string Code = jd["code"].ToString();
                    if (Code == "100")
                    {
                        string _BoxingPrice = jd["boxingPrice"].ToString();
                        MBUIMG.Self.ShowFengzhuang(_BoxingPrice);
                        PopUpUtil.Ins.ShowLoading();
                        RefreshBag();
                    }
                    else if (Code == "171")
                    {
                        Debug.Log(res.Result);
                        MBUIBuyPartList.Self.Show(json, res.Result);
                    }
                    else if (Code == "172")
                    {
                        PopUpUtil.Ins.ShowTipWindow("保存失败," + jd["msg"].ToString(), 3);
                    }
                    else
                    {
                        PopUpUtil.Ins.ShowTipWindow("保存失败," + jd["msg"].ToString(), 3);
                    }
                }
                catch (System.Exception e)
                {
                    TraceLog.Instance.Log("保存失败:" + e.Message, LogLevel.Error);
                    PopUpUtil.Ins.ShowTipWindow("保存失败!!", 5);
                }
            }
            else
            {
                TraceLog.Instance.Log("保存失败:" + res.Code + "," + res.ErrStr + "," + res.Result, LogLevel.Error);
                PopUpUtil.Ins.ShowTipWindow("保存失败!!!Error=" + res.Code, 5);
            }
        }, Token);
    }
    /// <summary>
    /// Self-use save. It sends the same idx, boxjson and audioId fields but no saveStatus. Code
    /// "100" leaves the scene through Back; any other code shows the raw response.
    /// </summary>
    void SelfUseSave(string json)
    {
        JsonData jsonData = new JsonData();
        jsonData["idx"] = BoxID;
        jsonData["boxjson"] = json;
        jsonData["audioId"] = this._used_Music.Record;
        HttpHelper.Ins.PostJson2SydaRo("http://backend.example/backend-app/musicGiftScenes/detailInset", jsonData.ToJson(), (res) =>
        {
            PopUpUtil.Ins.HideLoading();
            if (res.Code == 200)
            {
                Debug.Log(res.Result);
                if (res.Result == null || res.Result == "")
                {
                    PopUpUtil.Ins.ShowTipWindow("保存失败!", 5);
                    return;
                }
                try
                {
                    JsonData jd = JsonMapper.ToObject(res.Result);
                    string Code = jd["code"].ToString();
                    if (Code == "100")
                    {
                        Back();
                    }
                    else
                    {
                        PopUpUtil.Ins.ShowTipWindow("保存失败：" + res.Result, 3);
                    }
                }
                catch (System.Exception e)
                {
                    TraceLog.Instance.Log("保存失败:" + e.Message, LogLevel.Error);
                    PopUpUtil.Ins.ShowTipWindow("保存失败!!", 5);
                }
            }
            else
            {
                TraceLog.Instance.Log("保存失败:" + res.Code + "," + res.ErrStr + "," + res.Result, LogLevel.Error);
                PopUpUtil.Ins.ShowTipWindow("保存失败!!!Error=" + res.Code, 5);
            }
        }, Token);
    }
    /// <summary>
    /// Name kept for UploadImageFin, which is static and reads it through Self both for the request
    /// and for a retry.
    /// </summary>
    string _fengzhuang_name = "";
    /// <summary>
    /// Starts packing: shows the loading view, hands a screen capture to NativeBridge.UploadImage,
    /// and stores the name.
    /// </summary>
    public void Fengzhuang(string name)
    {
        PopUpUtil.Ins.ShowLoading();
        NativeBridge.UploadImage(ScreenCaptureUtil.Capture());
        _fengzhuang_name = name;
    }
    /// <summary>
    /// An empty url counts as a failed upload: loading closes, and confirming calls Fengzhuang
    /// again with the stored name. Otherwise the url, the screen height and width in pixels, and
    /// the name are posted, and code "100" leaves through Back.
    /// </summary>
    public static void UploadImageFin(string url)
    {
        if (url == "")
        {
            PopUpUtil.Ins.HideLoading();
            PopUpUtil.Ins.InitConfirm("封装失败", "上链失败,是否重试?", "确定", "取消", () =>
            {
                Self.Fengzhuang(Self._fengzhuang_name);
            }, null);
            PopUpUtil.Ins.ShowConfirm();
            return;
        }
        WWWForm form = new WWWForm();
        form.AddField("idx", BoxID);
        form.AddField("preview", url);
        form.AddField("imgHigh", Screen.height);
        form.AddField("imgWidth", Screen.width);
        form.AddField("name", Self._fengzhuang_name);
        HttpHelper.Ins.Post("music/boxing", form, (res) =>
        {
            PopUpUtil.Ins.HideLoading();
            if (res.Code == 200)
            {
                TraceLog.Instance.Log("封装结果:" + res.Result, LogLevel.Log);
                if (res.Result == null || res.Result == "")
                {
                    PopUpUtil.Ins.ShowTipWindow("封装失败!", 5);
                    return;
                }
                try
                {
                    JsonData jd = JsonMapper.ToObject(res.Result);
                    string Code = jd["code"].ToString();
                    if (Code == "100")
                    {
                        Self.Back();
                    }
                    else
                    {
                        PopUpUtil.Ins.ShowTipWindow("封装失败," + jd["msg"].ToString(), 3);
                    }
                }
                catch (System.Exception e)
                {
                    TraceLog.Instance.Log("封装失败:" + e.Message, LogLevel.Error);
                    PopUpUtil.Ins.ShowTipWindow("封装失败!!", 5);
                }
            }
            else
            {
                TraceLog.Instance.Log("封装失败:" + res.Code + "," + res.ErrStr + "," + res.Result, LogLevel.Error);
                PopUpUtil.Ins.ShowTipWindow("封装失败!!!Error=" + res.Code, 5);
            }
        }, Token);
    }

    /// <summary>
    /// Leaves the editor: it notifies the native side, clears GameDataManager.NeedCheck, and loads
    /// the demo scene or the center scene depending on AppConst.IsDemo.
    /// </summary>
    public void Back()
    {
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
    /// Polls the async load once per frame until isDone is true, then logs and calls
    /// NativeBridge.Pause.
    /// </summary>
    IEnumerator SwitchScene(string name)
    {
        AsyncOperation asyncLoad = SceneManager.LoadSceneAsync(name);
        while (!asyncLoad.isDone)
        {
            yield return null;
        }
        TraceLog.Instance.Log("[MusicBoxReadMG] SwitchScene finish", LogLevel.Trace);
        NativeBridge.Pause();
    }
}
