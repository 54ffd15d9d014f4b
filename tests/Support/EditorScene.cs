// Test support: the MBEditor scene as the engine would load it (blank objects with the names and
// components its code finds, inspector fields set, UI events wired as the scene wires them), the
// configs loaded from the server stand-in, and fingers put on the stand-in's screen.
using System;
using System.Linq;
using Lean.Touch;
using UnityEngine;
using UnityEngine.UI;

public sealed class EditorScene
{
    /// <summary>The seeded user's token (stubs/Server/seed/server.json).</summary>
    public const string Token = "token-49172";

    public EditorMG Editor;
    public MBUIMG UI;
    public MBChangeColor ChangeColor;
    public MarkMG Mark;
    public MBUIAudio Audio;
    public MBUIBuy Buy;
    public MBUIBuyPartList BuyList;
    public LeanSelectByFinger Select;
    public Camera Camera;

    /// <summary>Loads the item and audio configs from the server stand-in, as the centre scene does.</summary>
    public static void LoadConfigs()
    {
        int done = 0;
        new ItemConfigCtl().Init(() => done++);
        new AudioConfigCtl().Init(() => done++);
        if (!EngineLoop.RunUntil(() => done == 2)) throw new TimeoutException("configs not loaded");
    }

    /// <summary>Loads the configs, sets the session (box, token) and builds the scene; its Start runs at
    /// the next frame, then <see cref="WaitLoaded"/> runs frames until it has opened.</summary>
    public static EditorScene Create(string boxId, bool selfUse = false)
    {
        LoadConfigs();
        GameDataManager.BoxID = boxId;
        GameDataManager.Token = Token;
        Input.SimulatedTouches.Clear();
        var s = new EditorScene();

        GameObject cam = Obj("Main Camera", null, typeof(Camera));
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 6, -6);
        cam.transform.LookAt(Vector3.zero);
        s.Camera = cam.GetComponent<Camera>();

        GameObject touch = Obj("LeanTouch", null, typeof(LeanTouch), typeof(LeanSelectByFinger), typeof(CustomTouch));
        s.Select = touch.GetComponent<LeanSelectByFinger>();
        CustomTouch custom = touch.GetComponent<CustomTouch>();
        s.Select.OnSelected.AddListener(_ => custom.OnSelect());
        s.Select.OnDeselected.AddListener(_ => custom.OnDeselect());
        s.Select.OnNothing.AddListener(custom.OnNothing);

        s.Mark = Obj("MarkMG", null, typeof(MarkMG)).GetComponent<MarkMG>();
        Obj("Mark", s.Mark.transform);

        Transform canvas = Obj("Canvas", null, typeof(Canvas)).transform;
        MBChangeColor c = s.ChangeColor = Obj("ChangeColor", canvas, typeof(MBChangeColor)).GetComponent<MBChangeColor>();
        c.change = Obj("change", c.transform);
        c.Change_Btn = new[] { "A", "X", "Y", "Z" }.Select(n => Obj(n, c.transform)).ToArray();
        c._Sh = Get<Slider>("H", c.transform);
        c._Ss = Get<Slider>("S", c.transform);
        c._Sv = Get<Slider>("V", c.transform);
        c._Simage = Get<Image>("SImage", c.transform);
        c._ShowImage = Get<Image>("Show", c.transform);
        c._Input = Get<InputField>("Hex", c.transform);
        c._Sh.onValueChanged.AddListener(_ => c.On_Change_H());
        c._Ss.onValueChanged.AddListener(_ => c.On_Change_S());
        c._Sv.onValueChanged.AddListener(_ => c.On_Change_V());
        c._Input.onValueChanged.AddListener(_ => c.On_Color_Edit());
        c._Input.onEndEdit.AddListener(_ => c.On_Color_EditEnd());

        MBUIMG u = s.UI = Get<MBUIMG>("UI", canvas);
        u.mBChangeColor = c;
        Transform ui = u.transform;
        u.Left = Obj("Left", ui);
        u.Part = Obj("Part", ui);
        u.Right = Obj("Right", ui);
        u.BtnPlay = Obj("BtnPlay", ui);
        u.BtnPause = Obj("BtnPause", ui);
        u.FengzhuangPanel = Obj("FengzhuangPanel", ui);
        u.FengzhuangPanel1 = Obj("FengzhuangPanel1", ui);
        u.Text_price = Get<Text>("Text_price", ui);
        u.Text_input = Get<InputField>("Text_input", ui);
        u._View = View("View", u.Left.transform);
        u._slider = Get<Slider>("Slider", u.Part.transform);
        u._slider.maxValue = 2;
        u._slider.onValueChanged.AddListener(_ => u.OnSlider());
        u.image_slider = Get<Image>("SliderBg", u.Part.transform);
        u.image_slider_btn = Get<Image>("SliderBtn", u.Part.transform);
        u.xiankuang = Pair("xiankuang", u.Right.transform);
        u.suo = Pair("suo", u.Right.transform);
        u.del = Pair("del", u.Right.transform);
        u.guiling = Pair("guiling", u.Right.transform);
        u.gaoji = Pair("gaoji", u.Right.transform);
        u.btn_list = Enumerable.Range(0, 6).Select(i => Pair("Tab" + i, u.Left.transform, typeof(Image))).ToArray();

        // MBUIAudio hides its panel as it wakes.
        s.Audio = Get<MBUIAudio>("MBUIAudio", canvas);
        s.Audio._BGM_View = View("BGM_View", s.Audio.transform);
        s.Audio._Audio_View = View("Audio_View", s.Audio.transform);
        // The sort toggles, one group; each passes itself to OnToggle as the scene's event does.
        s.Audio.toggle_group = Obj("Toggles", s.Audio.transform, typeof(ToggleGroup)).transform;
        foreach (string sort in new[] { "none", "BGM", "MixAudios", "Record" })
        {
            Toggle t = Get<Toggle>(sort, s.Audio.toggle_group);
            t.group = s.Audio.toggle_group.GetComponent<ToggleGroup>();
            MBUIAudio audio = s.Audio;
            t.onValueChanged.AddListener(_ => audio.OnToggle(t));
        }

        // The one-part purchase and the missing-parts list hide themselves as they wake.
        s.Buy = Get<MBUIBuy>("MBUIBuy", canvas);
        s.Buy.text_num = Get<Text>("num", s.Buy.transform);
        s.Buy.text_org_price = Get<Text>("org_price", s.Buy.transform);
        s.Buy.text_price = Get<Text>("price", s.Buy.transform);
        s.Buy.text_name = Get<Text>("name", s.Buy.transform);
        MBUIBuyPartList l = s.BuyList = Get<MBUIBuyPartList>("MBUIBuyPartList", canvas);
        l.btn_buy = Obj("Buy", l.transform);
        l.btn_charge = Obj("Charge", l.transform);
        l.totlePrice = Get<Text>("Total", l.transform);
        l.balance = Get<Text>("Balance", l.transform);
        l._View = View("View", l.transform);

        GameObject editor = new GameObject("EditorMG");
        Obj("girl", editor.transform);
        s.Editor = editor.AddComponent<EditorMG>();
        s.Editor.isSelfUse = selfUse;
        s.Editor._markMG = s.Mark;
        s.Editor.Top_Camera = Obj("TopCamera", null);
        return s;
    }

    /// <summary>Runs frames until the loading has ended (GState.LoadEnd opened the panels).</summary>
    public bool WaitLoaded() { return EngineLoop.RunUntil(() => Editor.SceneState == GState.LoadEnd && UI.Left.activeSelf); }

    public Vector2 ScreenOf(Vector3 world) { return Camera.WorldToScreenPoint(world); }

    /// <summary>Puts fingers 0..n-1 on the screen at these points and runs one frame.</summary>
    public static void Fingers(params Vector2[] points)
    {
        Input.SimulatedTouches.Clear();
        for (int i = 0; i < points.Length; i++)
            Input.SimulatedTouches.Add(new Touch { fingerId = i, position = points[i], phase = TouchPhase.Moved });
        EngineLoop.Step();
    }

    /// <summary>Lifts every finger: a frame with them going up, then one without them.</summary>
    public static void Lift()
    {
        Input.SimulatedTouches.Clear();
        EngineLoop.Run(2);
    }

    /// <summary>A finger down and up at one point.</summary>
    public void Tap(Vector2 point)
    {
        Fingers(point);
        Lift();
    }

    static GameObject Obj(string name, Transform parent, params Type[] components)
    {
        var go = new GameObject(name, components);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    static T Get<T>(string name, Transform parent) where T : Component { return Obj(name, parent, typeof(T)).GetComponent<T>(); }

    /// <summary>A two-look button: child 0 the on look (with these components), child 1 the off look.</summary>
    static Transform Pair(string name, Transform parent, params Type[] onLook)
    {
        Transform t = Obj(name, parent).transform;
        Obj("On", t, onLook);
        Obj("Off", t);
        return t;
    }

    static ScrollRect View(string name, Transform parent)
    {
        ScrollRect view = Get<ScrollRect>(name, parent);
        view.content = Get<RectTransform>("Content", view.transform);
        return view;
    }
}
