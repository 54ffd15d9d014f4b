/*
 * Drives the editor's screen UI. It reacts to EditorMG's static events for scene state, play, stop
 * and UI updates, and forwards button presses to EditorMG and the PopUpUtil popups. OnSceneState
 * is the hub: it records the new state on EditorMG, then sets loading, panels and the selection
 * controls, and finally runs the caller's callback. Panels are toggled as a group, hidden by
 * CloseAll on play and at start, and shown by OpenAll when playback stops or the part scene
 * becomes normal. The tab buttons pick which bag category fills the scroll view.
 */
using Framework;
using LitJson;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class MBUIMG : MonoBehaviour
{
    /// <summary>
    /// Set in Awake to the most recently awakened instance and read through Self; OnDestroy does
    /// not reset it.
    /// </summary>
    private static MBUIMG self;
    public static MBUIMG Self
    {
        get
        {
            return self;
        }
    }

    public MBChangeColor mBChangeColor;
    public GameObject Left;
    public GameObject Part;
    public GameObject Right;
    public ScrollRect _View;
    public GameObject BtnPlay, BtnPause;

    public Slider _slider;//上下的滑块
    public Image image_slider, image_slider_btn;

    public Transform xiankuang, suo, del, guiling, gaoji;

    /// <summary>
    /// Registers with EditorMG's static events. OnDestroy removes the same four handlers, because a
    /// static delegate would otherwise keep calling into a destroyed component.
    /// </summary>
    private void Awake()
    {
        self = this;
        EditorMG._g_SceneState += OnSceneState;
        EditorMG._g_Play += OnPlay;
        EditorMG._g_Stop += OnStop;

        EditorMG._g_UpdateUI += UpdateUI;

    }

    private void OnDestroy()
    {
        EditorMG._g_SceneState -= OnSceneState;
        EditorMG._g_Play -= OnPlay;
        EditorMG._g_Stop -= OnStop;

        EditorMG._g_UpdateUI -= UpdateUI;
    }

    /// <summary>
    /// When wire mode is on, it is switched off through Btn_xiankuang before playback, so the parts
    /// get their original materials back and the toggle icon matches.
    /// </summary>
    public void Btn_Play()
    {
        if (EditorMG.Self.isXiankuang)
            Btn_xiankuang();
        EditorMG.Self.PlayAni();
    }

    private void OnPlay()
    {
        CloseAll();
    }

    private void OnStop()
    {
        OpenAll();
    }

    /// <summary>
    /// The state is stored before the switch, so code run by act sees the new value. act runs after
    /// the UI update for every state, including states with no case here.
    /// </summary>
    private void OnSceneState(int state, Action act)
    {
        EditorMG.Self.SceneState = state;
        switch (state)
        {
            case (int)SCENE_STATE.LOADING_SCENE:
                Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.ShowLoading();
                break;

            // InitUI hides everything and fills tab 0. OpenAll then shows the panels again, and
            // onNothing resets the selection controls to their idle look.
            case (int)SCENE_STATE.PART_NORMAL:
                Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
                InitUI();
                OpenAll();
                onNothing();
                break;

            case (int)SCENE_STATE.LOADING_MODEL:
                onNothing();
                break;

            case (int)SCENE_STATE.PART_SELECT:
                onSelect();
                break;
        }

        if (act != null)
            act();
    }

    /// <summary>
    /// The slider value is passed straight through as the selected part's height. onSelect seeds it
    /// from the part's local y, so a drag starts from where the part already is.
    /// </summary>
    public void OnSlider()
    {
        var h = _slider.value;
        EditorMG.Self.SetPartHight(h);
    }

    /// <summary>
    /// Looks up the config by the selected transform's name. For the Platform sort, the delete,
    /// lock and slider controls are left as they were; every other sort shows child 0, hides child
    /// 1 and enables the slider at full opacity.
    /// </summary>
    private void onSelect()
    {
        if (Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetConfigByID(EditorMG.Self.CurrSelect.name).Sort != "Platform")
        {
            del.GetChild(0).gameObject.SetActive(true);
            del.GetChild(1).gameObject.SetActive(false);
            suo.GetChild(0).gameObject.SetActive(true);
            suo.GetChild(1).gameObject.SetActive(false);
            image_slider.color = new Color32(255, 255, 255, 255);
            image_slider_btn.color = new Color32(255, 255, 255, 255);
            _slider.enabled = true;
        }

        // A CreativeItem with an ItemColor component also passes its current colour to
        // mBChangeColor.
        if (Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetConfigByID(EditorMG.Self.CurrSelect.name).Sort == "CreativeItem")
        {
            ItemColor itemColor = EditorMG.Self.CurrSelect.gameObject.GetComponent<ItemColor>();
            if (null != itemColor)
            {
                mBChangeColor.SetInit(itemColor.GetColor());
            }
        }

        // The slider value and the guiling icons are set for every selection, platforms included.
        _slider.value = EditorMG.Self.CurrSelect.localPosition.y;

        guiling.GetChild(0).gameObject.SetActive(true);
        guiling.GetChild(1).gameObject.SetActive(false);
    }

    /// <summary>
    /// Idle look for the selection controls: the slider is disabled and set to 0, its images use
    /// alpha 128 of 255, and child 1 is shown on delete, lock and guiling.
    /// </summary>
    private void onNothing()
    {
        _slider.enabled = false;
        _slider.value = 0;
        image_slider.color = new Color32(255, 255, 255, 128);
        image_slider_btn.color = new Color32(255, 255, 255, 128);

        del.GetChild(0).gameObject.SetActive(false);
        del.GetChild(1).gameObject.SetActive(true);
        suo.GetChild(0).gameObject.SetActive(false);
        suo.GetChild(1).gameObject.SetActive(true);

        guiling.GetChild(0).gameObject.SetActive(false);
        guiling.GetChild(1).gameObject.SetActive(true);
        mBChangeColor.CloseChange();
    }

    private void InitUI()
    {
        CloseAll();
        OnClick_BTN(0);
    }

    /// <summary>
    /// Start runs after Awake, so EditorMG.Self is already available for syncing the wire-mode
    /// icon. The gaoji icon shows child 0 here without reading LockMode; Btn_gaoji later ties child
    /// 0 to LockMode being true.
    /// </summary>
    void Start()
    {
        CloseAll();

        xiankuang.GetChild(0).gameObject.SetActive(!EditorMG.Self.isXiankuang);
        xiankuang.GetChild(1).gameObject.SetActive(EditorMG.Self.isXiankuang);

        gaoji.GetChild(0).gameObject.SetActive(true);
        gaoji.GetChild(1).gameObject.SetActive(false);

    }

    private void UpdateUI()
    {
        int doll, part;
        EditorMG.Self.GetSceneInfo(out doll, out part);
    }

    /// <summary>
    /// Hides the side panels, both Fengzhuang panels and the colour picker, and shows the pause
    /// button in place of play. OpenAll restores only the side panels and the buttons, so the
    /// Fengzhuang panels stay hidden until ShowFengzhuang.
    /// </summary>
    private void CloseAll()
    {
        mBChangeColor.CloseChange();
        Part.SetActive(false);
        Right.SetActive(false);
        Left.SetActive(false);
        BtnPlay.SetActive(false);
        BtnPause.SetActive(true);

        FengzhuangPanel.SetActive(false);
        FengzhuangPanel1.SetActive(false);
    }

    private void OpenAll()
    {
        Part.SetActive(true);
        Right.SetActive(true);
        Left.SetActive(true);
        BtnPlay.SetActive(true);
        BtnPause.SetActive(false);

    }

    /// <summary>
    /// When a platform is in use, Back runs only from the confirm popup's accept callback, and the
    /// early return stops it from also running at once. With no platform, Back runs directly.
    /// </summary>
    public void Btn_back()
    {
        if (EditorMG.Self._used_Platform != null)
        {
            Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.InitConfirm("退出?", "未保存的场景，是否退出?", "退出", "取消", delegate
            {
                EditorMG.Self.Back();
            }, null);
            Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.ShowConfirm();

            return;

        }

        EditorMG.Self.Back();
    }

    /// <summary>
    /// The loading popup is shown first. save hides it itself only when no platform is set or
    /// serialization throws.
    /// </summary>
    public void Btn_Save()
    {
        Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.ShowLoading();
        // _used_Music is dereferenced here, so it must be set before saving. A recording is
        // uploaded first, and save is passed in as the continuation.
        if (EditorMG.Self._used_Music.Sort == "Record")
        {
            MBUIAudio.UploadRecode(save);
        }
        else
        {
            save();
        }
    }

    private void save()
    {
        if (EditorMG.Self._used_Platform == null)
        {
            Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
            Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.ShowTipWindow("请添加底座", 3);
            return;
        }

        // Any exception from Save or JsonMapper is caught, so the loading popup is hidden and the
        // error is logged instead of the screen staying blocked.
        try
        {
            var data = EditorMG.Self.Save();
            string sceneJson = JsonMapper.ToJson(data);
            TraceLog.Instance.Log("保存结果:" + sceneJson, LogLevel.Log, true);

            EditorMG.Self.UploadSave(sceneJson, false);
        }
        catch (Exception e)
        {
            Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.HideLoading();
            TraceLog.Instance.Log("保存异常:" + e, LogLevel.Error, true);
        }
    }

    /// <summary>
    /// Music can only be chosen once a platform is placed; otherwise a tip is shown and the audio
    /// panel stays closed.
    /// </summary>
    public void Btn_music()
    {
        if (EditorMG.Self._used_Platform == null)
        {
            Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.ShowTipWindow("请先放置底座", 3);
            return;
        }
        MBUIAudio.Self.Show();
    }

    /// <summary>
    /// Index of the open tab. It starts at -1, so the first OnClick_BTN(0) from InitUI is never
    /// skipped as a repeat.
    /// </summary>
    int _currShow = -1;
    /// <summary>
    /// Six tab buttons whose indices match the bag categories in OnClick_BTN, 0 for Platform
    /// through 5 for Env. Each has an Image at child 0 and a highlight object at child 1.
    /// </summary>
    public Transform[] btn_list = new Transform[6];
    public GameObject FengzhuangPanel;
    public GameObject FengzhuangPanel1;
    public Text Text_price;
    private string _price = "0";
    public InputField Text_input;
    /// <summary>
    /// The shared flag is flipped before the broadcast, because each PartItem reads
    /// EditorMG.Self.isXiankuang when it handles "xiankuang".
    /// </summary>
    public void Btn_xiankuang()
    {
        EditorMG.Self.isXiankuang = !EditorMG.Self.isXiankuang;
        xiankuang.GetChild(0).gameObject.SetActive(!EditorMG.Self.isXiankuang);
        xiankuang.GetChild(1).gameObject.SetActive(EditorMG.Self.isXiankuang);
        EditorMG.ChangePartState("xiankuang");
    }

    public void Btn_suo()
    {
        EditorMG.Self.LockPart();
    }

    /// <summary>
    /// Unlocking is broadcast to every non-platform PartItem, which re-enables its MeshColliders;
    /// locking goes through EditorMG.LockPart instead.
    /// </summary>
    public void Btn_jiesuo()
    {
        EditorMG.ChangePartState("jiesuo");
        Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.InitTipWindow("已解锁全部组件", 3); 
        Single<PopUpUtil, ScriptMGCreator<PopUpUtil>>.Ins.ShowTip();
    }

    /// <summary>
    /// Ignored when nothing is selected or when the selection's config sort is Platform, so the
    /// base cannot be deleted from here.
    /// </summary>
    public void Btn_Del()
    {
        if (EditorMG.Self.CurrSelect != null && Single<Controller, NewCreator<Controller>>.Ins.ItemConfigCtl.GetConfigByID(EditorMG.Self.CurrSelect.name).Sort != "Platform")
            EditorMG.Self.DelPart();
    }

    public void Btn_guiling()
    {
        EditorMG.Self.ResetPart();
    }

    /// <summary>
    /// Toggles the global LockMode in Data. The broadcast makes each non-platform PartItem disable
    /// its LeanTwistRotate while LockMode is true.
    /// </summary>
    public void Btn_gaoji()
    {
        Single<Data, NewCreator<Data>>.Ins.LockMode = !Single<Data, NewCreator<Data>>.Ins.LockMode;

        gaoji.GetChild(0).gameObject.SetActive(Single<Data, NewCreator<Data>>.Ins.LockMode);
        gaoji.GetChild(1).gameObject.SetActive(!Single<Data, NewCreator<Data>>.Ins.LockMode);
        EditorMG.ChangePartState("gaoji");
    }

    /// <summary>
    /// Unity's Destroy is deferred to the end of the frame, so childCount stays the same while this
    /// loop destroys children by index. The new cells sit after the old ones until the old ones are
    /// gone.
    /// </summary>
    private void InitScrollview(BagSort bagSort)
    {
        for (int i = 0; i < _View.content.childCount; i++)
        {
            Destroy(_View.content.GetChild(i).gameObject);
        }
        GameObject item = Resources.Load("Prefabs/MBItem_g") as GameObject;
        for (int k = 0; k < bagSort.List.Count; k++)
        {
            GameObject goItem = Instantiate(item);
            // The cell name joins sort and ID; for example, sort Doll with ID 12 gives
            // s_Item_Doll_12.
            goItem.gameObject.name = "s_Item_" + bagSort.List[k].ItemConfig.Sort + "_" + bagSort.List[k].ItemConfig.ID;
            goItem.transform.SetParent(_View.content.transform, false);

            UIPartItem itemBase = goItem.AddComponent<UIPartItem>();
            itemBase.InitItem(bagSort.List[k]);
        }
        _View.gameObject.SetActive(true);
    }

    /// <summary>
    /// A repeat click on the open tab returns before anything is rebuilt, so the list is only
    /// refreshed when the tab changes.
    /// </summary>
    public void OnClick_BTN(int idx)
    {
        if (_currShow == idx)//如果点的是当前页面就跳出
            return;

        _currShow = idx;

        // The view is hidden first and only InitScrollview shows it again. An index above 5
        // therefore leaves the view hidden with every tab drawn grey.
        _View.gameObject.SetActive(false);

        for (int i = 0; i < btn_list.Length; i++)
        {
            if (i != idx)
            {
                btn_list[i].GetChild(0).GetComponent<Image>().color = Color.gray;
                btn_list[i].GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                btn_list[i].GetChild(0).GetComponent<Image>().color = Color.black;
                btn_list[i].GetChild(1).gameObject.SetActive(true);
            }
        }

        if (idx == 0)
        {
            InitScrollview(BagData.MyBag.Platform);
        }
        else if (idx == 1)
        {
            InitScrollview(BagData.MyBag.Doll);
        }
        else if (idx == 2)
        {
            InitScrollview(BagData.MyBag.BigItem);
        }
        else if (idx == 3)
        {
            InitScrollview(BagData.MyBag.SmallItem);
        }
        else if (idx == 4)
        {
            InitScrollview(BagData.MyBag.CreativeItem);
        }
        else if (idx == 5)
        {
            InitScrollview(BagData.MyBag.Env);
        }
    }
    /// <summary>
    /// The price string is shown exactly as given; it is not parsed.
    /// </summary>
    public void ShowFengzhuang(string price)
    {
        _price = price;
        Text_price.text = _price;
        FengzhuangPanel.SetActive(true);
    }

    /// <summary>
    /// Moves from the first Fengzhuang panel to the second one, which holds Text_input.
    /// </summary>
    public void OnClick_Fengzhuang()
    {
        FengzhuangPanel.SetActive(false);
        FengzhuangPanel1.SetActive(true);

    }

    /// <summary>
    /// Empty input does nothing. Neither panel is closed here; OnClick_No or CloseAll hides them.
    /// </summary>
    public void OnClick_ConfirmFengzhuang()
    {
        if (Text_input.text != "")
        {
            EditorMG.Self.Fengzhuang(Text_input.text);
        }
    }

    public void OnClick_No()
    {
        FengzhuangPanel.SetActive(false);
        FengzhuangPanel1.SetActive(false);

    }

    public void OnClick_Back()
    {
        EditorMG.Self.Back();
    }
}
