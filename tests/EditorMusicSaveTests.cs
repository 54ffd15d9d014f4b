/*
 * Drives the music box editor through EditorScene against the test server: playing, the music
 * panel's BGM, mix and record modes, saving with its 100 and 171 answers and refusals, buying
 * parts, packaging and leaving. Open copies a seeded box under its own key before loading, so
 * every save lands on the copy. Host answers go in by SendMessage to the MG bridge that the
 * constructor adds. Host calls are read back from AndroidHost.Calls and server traffic from
 * Server.Requests, and Dispose resets the server's users and NeedCheck.
 */
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Http;
using LitJson;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class EditorMusicSaveTests : EngineTest
{
    // The boot scene's bridge stays through scene loads and takes the host's answers.
    public EditorMusicSaveTests() { new GameObject("MG").AddComponent<NativeBridge>(); }

    // Buying and saving change the seeded user; put it back for the other tests.
    public override void Dispose() { base.Dispose(); Server.ResetUsers(); GameDataManager.NeedCheck = true; }

    /// <summary>Opens a copy of a seeded box (or this box JSON) under an own id, so saving leaves the seed alone.</summary>
    static EditorScene Open(string seeded, string json = null)
    {
        // Stored under "e2-" plus the seed's key, so a save writes the copy and the seed stays
        // intact for other tests.
        Server.Boxes["e2-" + seeded] = json ?? Server.Boxes[seeded];
        EditorScene s = EditorScene.Create("e2-" + seeded);
        Assert.True(s.WaitLoaded());
        return s;
    }
    /// <summary>
    /// SendMessage calls the named method on MG with the string, as the host's answer would.
    /// </summary>
    static void Host(string method, string arg) { GameObject.Find("MG").SendMessage(method, arg); }
    static string[] Sent(string ev) { return AndroidHost.Calls.Where(c => c.Event == ev).Select(c => c.Message).ToArray(); }
    static string Tip() { return Pop("TipInfoWindow")?.GetComponent<TipInfoCtrl>().m_Content.text; }
    static ConfirmCtrl Confirm() { return Pop("ConfirmWindow").GetComponent<ConfirmCtrl>(); }
    static bool Loading() { return Pop("Loading").gameObject.activeSelf; }
    /// <summary>
    /// Sources are looked up under Box/Music by path on each call, so a call sees whichever object
    /// holds the track at that moment.
    /// </summary>
    static AudioSource Source(string path) { return GameObject.Find("Box/Music/" + path)?.GetComponentInChildren<AudioSource>(); }
    /// <summary>
    /// Runs frames until the source at that path has a clip of that name and is playing.
    /// </summary>
    static bool Plays(string path, string clip) { return EngineLoop.RunUntil(() => Source(path)?.clip?.name == clip && Source(path).isPlaying); }
    /// <summary>
    /// List rows are named with the id after an underscore.
    /// </summary>
    static Transform Row(ScrollRect view, string id) { return view.content.Cast<Transform>().First(r => r.name.EndsWith("_" + id)); }
    /// <summary>
    /// The most recent saveBox request the server received.
    /// </summary>
    static StandIn.Server.Received Save() { return Server.Requests.Last(r => r.Path == "/baby-app/music/saveBox"); }
    static JsonData Saved() { return JsonMapper.ToObject(Save().Body); }
    static bool Shown(Component c) { return EngineLoop.RunUntil(() => c.gameObject.activeSelf); }

    [Fact]
    public void PlayHidesTheEditingAndStartsTheBoxStopBringsItBack()
    {
        EditorScene s = Open("7");
        Transform plat = GameObject.Find("Box/Model/Platform").transform;
        // 2001 is selected and Btn_xiankuang is switched on first, so Play must clear both.
        s.Editor.OnSelect(GameObject.Find("2001").transform);
        s.UI.Btn_xiankuang();
        // The doll's effect has particles and no Animator.
        ParticleSystem sparks = new GameObject("Sparks", typeof(ParticleSystem)).GetComponent<ParticleSystem>();
        sparks.transform.SetParent(GameObject.Find("2001").transform, false);

        // Play clears the selection and isXiankuang, hides Top_Camera and the side panels, starts
        // the doll's effect together with its particle child, and loops BGM 801.
        s.UI.Btn_Play();
        Assert.False(s.Editor.isXiankuang || s.Editor.Top_Camera.activeSelf || s.UI.Left.activeSelf || s.UI.Right.activeSelf || s.UI.Part.activeSelf);
        Assert.True(s.Editor.CurrSelect == null && s.UI.BtnPause.activeSelf && GameObject.Find("2001").GetComponent<EffectItem>().isPlay && sparks.isPlaying);
        Assert.True(Plays("BGM", "bgm_801") && Source("BGM").loop);
        Quaternion r = plat.rotation;
        // Three frames turn the platform while the box plays.
        EngineLoop.Run(3);
        Assert.NotEqual(r, plat.rotation);

        // The second press stops the sound, effect and particles and brings the editing back; the
        // platform then holds still.
        s.UI.Btn_Play();
        Assert.True(s.Editor.Top_Camera.activeSelf && s.UI.Left.activeSelf && s.UI.BtnPlay.activeSelf);
        Assert.False(Source("BGM").isPlaying || GameObject.Find("2001").GetComponent<EffectItem>().isPlay || sparks.isPlaying);
        r = plat.rotation;
        EngineLoop.Run(3);
        Assert.Equal(r, plat.rotation);
    }

    [Fact]
    public void BGMTogglePreviewsAndARowPicksATrackForFiveSeconds()
    {
        EditorScene s = Open("7");
        s.UI.Btn_music();
        // Opening the panel on box 7 selects the BGM toggle and previews 801 once, without
        // looping.
        Assert.True(s.Audio.gameObject.activeSelf && s.Audio.toggle_group.Find("BGM").GetComponent<Toggle>().isOn);
        Assert.True(Plays("BGM", "bgm_801") && !Source("BGM").loop);

        // A press on row 802 makes it the box's BGM, marks its row and unmarks 801's, plays it and
        // schedules StopBGM.
        Row(s.Audio._BGM_View, "802").GetComponent<AudioItem>().OnPointerDown(new PointerEventData(null));
        Assert.True(s.Editor._used_Music.BGM == "802" && Row(s.Audio._BGM_View, "802").GetChild(0).GetComponent<Image>().enabled);
        Assert.False(Row(s.Audio._BGM_View, "801").GetChild(0).GetComponent<Image>().enabled);
        Assert.True(Plays("BGM", "bgm_802"));
        Assert.True(s.Audio.IsInvoking("StopBGM"));
        // At 1/30 s a frame, 152 frames are 5.07 s, just past the five-second preview, so StopBGM
        // has run.
        EngineLoop.Run(152);
        Assert.False(s.Audio.IsInvoking("StopBGM"));

        // The none toggle clears the music sort.
        s.Audio.toggle_group.Find("none").GetComponent<Toggle>().isOn = true;
        Assert.Equal("", s.Editor._used_Music.Sort);
        s.Audio.OnCLickClose();
        Assert.False(s.Audio.gameObject.activeSelf);
    }

    [Fact]
    public void MixPlaysEveryTrackAtItsVolumeAndASliderSetsOne()
    {
        EditorScene s = Open("8");
        s.UI.Btn_music();
        // Box 8 opens in MixAudios mode.
        Assert.True(s.Audio.toggle_group.Find("MixAudios").GetComponent<Toggle>().isOn);
        // Yes at once: the preview being loaded never starts (frames of no time: no clip ends).
        s.Audio.OnClickYes();
        string[] ids = { "901", "902", "903" };
        Assert.True(EngineLoop.RunUntil(() => ids.All(id => Source("Audio/" + id)?.clip != null), 10f, 0f));
        Assert.False(s.Audio.gameObject.activeSelf || ids.Any(id => Source("Audio/" + id).isPlaying));
        // The volumes come from the box: 0.8, 0.5, and 0 for 903.
        Assert.Equal(new[] { 0.8f, 0.5f, 0f }, ids.Select(id => Source("Audio/" + id).volume));

        s.UI.Btn_music();
        Slider harp = Row(s.Audio._Audio_View, "903").GetChild(0).GetComponent<Slider>();
        Assert.Equal(0.8f, Row(s.Audio._Audio_View, "901").GetChild(0).GetComponent<Slider>().value);
        // A zero-volume track still has its slider enabled.
        Assert.True(harp.enabled);

        // The slider writes the volume back as text into the used mix entry, sets the source's
        // volume and previews that track.
        harp.value = 0.6f;
        Assert.Equal("0.6", s.Editor._used_Music_MixAudio_dict["903"].Volumn);
        Assert.Equal(0.6f, Source("Audio/903").volume);
        Assert.True(Plays("Audio/903", "mix_903"));
    }

    [Fact]
    public void RecordModeRecordsThroughTheHostAndSavingUploadsTheRecordingFirst()
    {
        EditorScene s = Open("9");
        s.UI.Btn_music();
        // Box 9 opens in Record mode and previews its record_9 clip.
        Assert.True(s.Audio.toggle_group.Find("Record").GetComponent<Toggle>().isOn);
        Assert.True(Plays("Record", "record_9"));

        s.Audio.OnClickAddRecord();
        string dir = Application.persistentDataPath + "/record", path = dir + "/rec1.wav";
        // AddRecord asks the host to record into the record folder.
        Assert.Equal(new[] { dir }, Sent("CallRecorder"));
        Directory.CreateDirectory(dir);
        // A wav from the server is copied to the path the recorder would have written.
        using (Stream wav = new HttpClient().Send(new HttpRequestMessage(HttpMethod.Get, Server.BaseUrl + "/sv/a.wav")).Content.ReadAsStream(), file = File.Create(path)) wav.CopyTo(file);
        Host("BackRecorderFin", path);
        // The host's answer stores the path, and Record holds it behind the "==!==" prefix.
        Assert.Equal((path, "==!==" + path), (GameDataManager.RecordPath, s.Editor._used_Music.Record));
        Assert.True(Plays("Record", "rec1"));

        // Requests are counted here so the check below looks only at those made after Save.
        int from = Server.Requests.Count;
        s.UI.Btn_Save();
        // A local recording is uploaded first: the loading screen stays up and no saveBox goes out
        // for three frames.
        Assert.Equal(new[] { path }, Sent("UploadRecord"));
        EngineLoop.Run(3);
        Assert.True(Loading() && !Server.Requests.Skip(from).Any(r => r.Path.EndsWith("saveBox")));
        // The uploaded url then becomes both the audioId and the Music.Record of the saved box.
        Host("UploadFin", "http://cdn.example/sv/rec1.wav");
        Assert.True(Shown(s.BuyList));
        Assert.Equal("http://cdn.example/sv/rec1.wav", Saved()["audioId"].ToString());
        Assert.Equal("http://cdn.example/sv/rec1.wav", JsonMapper.ToObject<MBJsonData>(Saved()["boxjson"].ToString()).Music.Record);
    }

    [Fact]
    public void SaveAnswered100WritesTheBoxShowsThePackagingPriceAndRefreshesTheBag()
    {
        // On a device whose locale writes decimal commas, the box still reads and saves with dots.
        CultureInfo culture = CultureInfo.CurrentCulture;
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        // Restored in finally so a failing assert never leaves de-DE set for later tests.
        try { SaveAnswered100(); }
        finally { CultureInfo.CurrentCulture = culture; }
    }

    void SaveAnswered100()
    {
        // Box 7 with its flower made a tinted star (a creative item, the one sort with a colour).
        EditorScene s = Open("7", Server.Boxes["7"].Replace("\"ID\":\"4001\"", "\"ID\":\"5001\""));
        // Zeroed locally so the final check proves the bag was read again from the server.
        BagData.MyBag.Dict["3001"].Num = 0;
        // A tree moved off the hundredths is saved where it stands.
        GameObject.Find("3001").transform.position = new Vector3(0.3f, 0.2f, 0.123f);
        s.UI.Btn_Save();
        // The server's 100 answer opens the packaging panel at the boxing price of 10.
        Assert.True(Shown(s.UI.FengzhuangPanel.transform));
        Assert.Equal("10", s.UI.Text_price.text);
        // The save request carries the user's token as a bearer token.
        Assert.Equal("Bearer " + EditorScene.Token, Save().Authorization);
        // This is the box's first save, so idx is its key and saveStatus is false.
        Assert.Equal(("e2-7", false), (Saved()["idx"].ToString(), (bool)Saved()["saveStatus"]));

        // What BoxDetail now returns to the viewer.
        MBJsonData box = JsonMapper.ToObject<MBJsonData>(Server.Boxes["e2-7"]);
        Assert.Equal("6001 1001 (0, 0, 0)", box.Env + " " + box.Platform.ID + " " + box.Platform.Position);
        Assert.Equal(new[] { "2001", "3001", "5001" }, box.Objects.Select(o => o.ID).OrderBy(i => i));
        ObjectItem tree = box.Objects.Single(o => o.ID == "3001"), star = box.Objects.Single(o => o.ID == "5001");
        // The tree keeps its moved position to the thousandth, written with dots despite de-DE.
        Assert.Equal("(0.3, 0.2, 0.123) (0, 0.70710677, 0, 0.70710677)", tree.Position + " " + tree.Rotation);
        // The star keeps its colour, and the tree's empty Color leaves only a trailing space.
        Assert.Equal("(0.5, 0.5, 0.5) (1,0.5,0.5,1) ", star.Scale + " " + star.Color + " " + tree.Color);
        // Sort stays BGM while the mix list is still saved, with 901 at volume 0.
        Assert.Equal("BGM 801 901:0", box.Music.Sort + " " + box.Music.BGM + " " + box.Music.MixAudios[0].ID + ":" + box.Music.MixAudios[0].Volumn);

        // Two trees owned, one in the saved box.
        Assert.True(EngineLoop.RunUntil(() => BagData.MyBag.Dict["3001"].Num == 1 && !Loading()));
    }

    /// <summary>Box 9 (backdrop 6002, not owned) saved with a balance of 20: answered 171, the buy list shows.</summary>
    static EditorScene SaveBox9()
    {
        Server.SetBalance(EditorScene.Token, 20);
        EditorScene s = Open("9");
        s.UI.Btn_Save();
        Assert.True(Shown(s.BuyList));
        return s;
    }

    [Fact]
    public void SaveAnswered171ListsTheMissingPartsAndBuySavesAgain()
    {
        EditorScene s = SaveBox9();
        // 6002 costs 5 against a balance of 20.
        Assert.Equal(("您的余额:￥20", "应付金额:￥5"), (s.BuyList.balance.text, s.BuyList.totlePrice.text));
        // The balance covers the list, so Buy is offered rather than charge.
        Assert.True(s.BuyList.btn_buy.activeSelf && !s.BuyList.btn_charge.activeSelf);
        Transform row = s.BuyList._View.content.Cast<Transform>().Single();
        // There is one row, named by its id, priced 5 for one.
        Assert.Equal("6002 Meadow ￥5X1 ￥5", string.Join(" ", row.name, Text(row, "name"), Text(row, "uPrice"), Text(row, "price")));
        Assert.NotNull(row.Find("icon_bg/icon").GetComponent<IconCtrl>());

        // Buy closes the list and saves again with saveStatus true, leaving 20 − 5 = 15.
        s.BuyList.On_Buy();
        Assert.False(s.BuyList.gameObject.activeSelf);
        Assert.True(Shown(s.UI.FengzhuangPanel.transform));
        Assert.True((bool)Saved()["saveStatus"]);
        Assert.Equal(15, Server.BalanceOf(EditorScene.Token));
    }
    static string Text(Transform t, string path) { return t.Find(path).GetComponent<Text>().text; }

    [Fact]
    public void ASaveRefusedShowsItsMessageAndAListTheBalanceCannotCoverOffersCharge()
    {
        EditorScene s = SaveBox9();
        // The balance is spent on two carousels before Buy: the second save is refused.
        s.Buy.Show("9", "Carousel", "3002");
        s.Buy.On_Add();
        s.Buy.On_Buy();
        Assert.True(EngineLoop.RunUntil(() => Server.BalanceOf(EditorScene.Token) == 2 && !Loading()));
        // With 2 left against 5 due, the save from the list is refused and its message is shown as
        // a tip.
        s.BuyList.On_Buy();
        Assert.True(EngineLoop.RunUntil(() => Tip() == "保存失败,balance too low"));
        Assert.False(s.UI.FengzhuangPanel.activeSelf);

        s.UI.Btn_Save();
        Assert.True(Shown(s.BuyList));
        // The same list now offers charge in place of buy.
        Assert.True(s.BuyList.btn_charge.activeSelf && !s.BuyList.btn_buy.activeSelf);
        s.BuyList.On_Charge();
        // Charge sends PayMusicBoxBill with an empty message and closes the list.
        Assert.Equal(new[] { "" }, Sent("PayMusicBoxBill"));
        Assert.False(s.BuyList.gameObject.activeSelf);
        s.UI.Btn_Save();
        Assert.True(Shown(s.BuyList));
        s.BuyList.On_Cancel();
        Assert.False(s.BuyList.gameObject.activeSelf);
    }

    [Fact]
    public void BuyingOnePartKeepsTheCountWithin1To99AndRefreshesTheBag()
    {
        EditorScene s = Open("10");
        // Set locally to 7; the bag read after buying puts the server's count back.
        BagData.MyBag.Dict["3002"].Num = 7;
        s.Buy.Show("4", "Tree", "3001");
        s.Buy.On_Buy();                             // no balance yet
        Assert.True(EngineLoop.RunUntil(() => Tip() == "balance too low" && !Loading()));
        Server.SetBalance(EditorScene.Token, 20);
        s.Buy.Show("4", "Tree", "3001");
        // Reduce at 1 stays at 1 and keeps the panel open.
        s.Buy.On_Reduce();
        Assert.True(s.Buy.gameObject.activeSelf);
        Assert.Equal("Tree 4元 1 4元", string.Join(" ", s.Buy.text_name.text, s.Buy.text_org_price.text, s.Buy.text_num.text, s.Buy.text_price.text));
        // A hundred adds stop at 99, and 99 × 4 = 396.
        for (int i = 0; i < 100; i++) s.Buy.On_Add();
        Assert.Equal("99 396元", s.Buy.text_num.text + " " + s.Buy.text_price.text);
        // 96 reductions leave 3, and 3 × 4 = 12.
        for (int i = 0; i < 96; i++) s.Buy.On_Reduce();
        Assert.Equal("3 12元", s.Buy.text_num.text + " " + s.Buy.text_price.text);

        s.Buy.On_Buy();
        Assert.False(s.Buy.gameObject.activeSelf);
        Assert.True(EngineLoop.RunUntil(() => BagData.MyBag.Dict["3001"].Num == 5 && !Loading()));
        Assert.Equal("购买成功", Tip());
        // 20 − 12 leaves 8, and the re-read bag shows 3002 at 0.
        Assert.Equal((0, 8m), (BagData.MyBag.Dict["3002"].Num, Server.BalanceOf(EditorScene.Token)));
    }

    [Fact]
    public void PackagingNamesTheBoxHandsTheHostAScreenshotAndPostsBoxing()
    {
        EditorScene s = Open("7");
        s.UI.ShowFengzhuang("10");
        // Packaging moves on to the naming panel.
        s.UI.OnClick_Fengzhuang();
        Assert.True(s.UI.FengzhuangPanel1.activeSelf && !s.UI.FengzhuangPanel.activeSelf);
        // An empty name sends no screenshot.
        s.UI.OnClick_ConfirmFengzhuang();
        Assert.Empty(Sent("UploadImage"));

        s.UI.Text_input.text = "My box";
        s.UI.OnClick_ConfirmFengzhuang();
        // The screenshot is written to a png file, and its path goes to the host.
        string shot = Sent("UploadImage").Single();
        Assert.True(File.Exists(shot) && shot.EndsWith(".png"));

        // An empty url offers a retry, which captures again.
        Host("UploadImageFin", "");
        Assert.Equal("上链失败,是否重试?", Confirm().m_Msg.text);
        Confirm().Confirm();
        Assert.Equal(2, Sent("UploadImage").Length);

        // Packaging costs the boxing price (10): refused with no balance, then charged.
        Host("UploadImageFin", "http://cdn.example/image/default/shot.png");
        Assert.True(EngineLoop.RunUntil(() => Tip() == "封装失败,balance too low"));
        Assert.False(Server.Boxed.ContainsKey("e2-7"));
        // 12 covers the price of 10 and leaves 2; the scene then returns to CenterScene.
        Server.SetBalance(EditorScene.Token, 12);
        Host("UploadImageFin", "http://cdn.example/image/default/shot.png");
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "CenterScene"));
        Assert.Equal(2, Server.BalanceOf(EditorScene.Token));
        var boxed = Server.Boxed["e2-7"];
        // The boxed record keeps the name, the uploaded preview and the screen size.
        Assert.Equal("My box http://cdn.example/image/default/shot.png " + Screen.width + "x" + Screen.height,
            boxed["name"] + " " + boxed["preview"] + " " + boxed["imgWidth"] + "x" + boxed["imgHigh"]);
        Assert.Single(Sent("UnityExit"));
    }

    [Fact]
    public void LeavingAsksFirstWithABaseThenExitsToTheCentre()
    {
        EditorScene s = Open("7");
        // A box with a base asks before leaving, and nothing is sent until Confirm.
        s.UI.Btn_back();
        Assert.Equal("未保存的场景，是否退出?", Confirm().m_Msg.text);
        Assert.Empty(Sent("UnityExit"));
        Confirm().Confirm();
        Assert.Single(Sent("UnityExit"));
        Assert.False(GameDataManager.NeedCheck);
        EngineLoop.Step();
        Assert.Equal("CenterScene", SceneManager.GetActiveScene().name);
        // The editor is destroyed along with its scene, which Unity's == reports as null.
        Assert.True(s.Editor == null);
    }

    [Fact]
    public void WithoutABaseMusicAndSaveTipAndLeavingDoesNotAsk()
    {
        // Box 10 has no base.
        EditorScene s = Open("10");
        s.UI.Btn_music();
        Assert.Equal("请先放置底座", Tip());
        Assert.False(s.Audio.gameObject.activeSelf);
        int from = Server.Requests.Count;
        // Save is refused with a tip, and it neither shows loading nor posts saveBox.
        s.UI.Btn_Save();
        Assert.Equal("请添加底座", Tip());
        Assert.False(Loading());

        // In demo mode, leaving loads DemoScene directly, without asking and without UnityExit;
        // the flag is reset in finally.
        AppConst.IsDemo = true;
        try
        {
            s.UI.Btn_back();
            EngineLoop.Step();
        }
        finally { AppConst.IsDemo = false; }
        Assert.Equal("DemoScene", SceneManager.GetActiveScene().name);
        Assert.Empty(Sent("UnityExit"));
        Assert.DoesNotContain(Server.Requests.Skip(from), r => r.Path == "/baby-app/music/saveBox");
    }

    [Fact]
    public void SelfUseSavesToTheSceneEndpointAndLeaves()
    {
        // A self-use box lives in Server.Scenes, and its save writes there.
        Server.Scenes["e2-s"] = Server.Boxes["8"];
        EditorScene s = EditorScene.Create("e2-s", selfUse: true);
        Assert.True(s.WaitLoaded());
        s.UI.Btn_Save();
        Assert.True(EngineLoop.RunUntil(() => SceneManager.GetActiveScene().name == "CenterScene"));
        Assert.Single(Sent("UnityExit"));
        MBJsonData box = JsonMapper.ToObject<MBJsonData>(Server.Scenes["e2-s"]);
        // The saved scene keeps box 8's base 1002, its single object 5001 and MixAudios.
        Assert.Equal("1002 5001 MixAudios", box.Platform.ID + " " + box.Objects.Single().ID + " " + box.Music.Sort);
    }
}
