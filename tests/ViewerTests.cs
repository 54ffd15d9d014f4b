/*
 * Drives the music-box viewer from start to finish. Open follows the app's boot path into
 * MBReadScene and gives the reader empty GameObjects for its UI and light fields. Tests then wait
 * for the box to be built from the server's box detail and check object placement under Box, music
 * under Box/Music, the pop-ups shown on failure, and the events sent to the host. Server and
 * AndroidHost record every request and call, so tests take a count first and look only at later
 * entries. Static settings a test changes (IsDemo, NeedCheck, ARMode, server boxes, missing clips)
 * are restored in finally blocks so later tests start from the defaults.
 */
using System;
using System.IO;
using System.Linq;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class ViewerTests : EngineTest
{
    MusicBoxReadMG m_Reader;
    GameObject m_Camera;

    /// <summary>
    /// As the app gets there: the boot's bridge and stats, the configs as the centre scene loads them,
    /// the host's OpenMBReader, then MBReadScene's objects; its Start runs at the next frame.
    /// </summary>
    void Open(string param)
    {
        // The next lines find the bridge by the object name MG, so that name is what connects
        // them.
        new GameObject("MG").AddComponent<NativeBridge>();
        DataAnalysis.Init();
        EditorScene.LoadConfigs();
        GameObject.Find("MG").GetComponent<NativeBridge>().OpenMBReader(param);
        // One step lets the scene switch take effect before its name is checked, and before the
        // viewer's objects are created, so they belong to the new scene.
        EngineLoop.Step();
        Assert.Equal("MBReadScene", SceneManager.GetActiveScene().name);

        // The camera needs the MainCamera tag; the backdrop test later compares the backdrop's
        // position with this camera's.
        m_Camera = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" };
        m_Camera.transform.position = new Vector3(0, 1, -10);
        // The fields are set right after AddComponent and before the next frame, so they are
        // already in place when Start runs.
        m_Reader = new GameObject("MusicBoxReadMG").AddComponent<MusicBoxReadMG>();
        m_Reader.UIRootGo = new GameObject("UIRoot");
        m_Reader.m_Light = new GameObject("Directional Light");
        m_Reader.ShowUIGo = new GameObject("ShowUI");
        m_Reader.HiddenUIGo = new GameObject("HiddenUI");
        m_Reader.changeBtn = new GameObject("ChangeBtn");
        m_Reader.PlayGo = new GameObject("Play");
        m_Reader.StopGo = new GameObject("Stop");
    }

    /// <summary>A path below Box, once it is there.</summary>
    static GameObject Find(string path)
    {
        // Returns null until Box exists, which lets Wait keep polling instead of throwing.
        Transform t = GameObject.Find("Box")?.transform.Find(path);
        return t == null ? null : t.gameObject;
    }


    static ConfirmCtrl ShownConfirm(string title)
    {
        // Wait polls until the confirm window exists; the title then shows which failure raised
        // it, and by then the loader must already be hidden.
        ConfirmCtrl confirm = Wait(() => Pop("ConfirmWindow")?.GetComponent<ConfirmCtrl>());
        Assert.True(confirm.gameObject.activeSelf);
        Assert.Equal(title, confirm.m_Title.text);
        Assert.False(Pop("Loading").gameObject.activeSelf);
        return confirm;
    }

    static void AssertMusic(string folder, params string[] tracks)
    {
        // Waiting for the last listed track makes sure the folder exists before its sources are
        // read.
        Wait(() => Find("Music/" + folder + "/" + tracks.Last()));
        AudioSource[] sources = Find("Music/" + folder).GetComponentsInChildren<AudioSource>();
        // The sources are captured once, and RunUntil steps frames until every one plays, because
        // clips arrive after their objects do.
        Assert.True(EngineLoop.RunUntil(() => sources.All(s => s.isPlaying)));
        // Names are compared in child order, so the check covers both the count and the order of
        // the tracks.
        Assert.Equal(tracks, sources.Select(s => s.name));
        Assert.All(sources, s => Assert.True(s.loop));
    }

    [Fact]
    public void SavedBoxIsBuiltUnderBoxModelWithItsBackdropObjectsAndMusic()
    {
        // The request count is taken before Open so only this test's requests are searched.
        int from = Server.Requests.Count;
        Open("7,My box,Hello");

        GameObject tree = Wait(() => Find("Model/Platform/1001/Objects/3001"), 0);
        GameObject doll = Wait(() => Find("Model/Platform/1001/Objects/2001"), 0);
        GameObject flower = Wait(() => Find("Model/Platform/1001/Objects/4001"), 0);
        GameObject env = Wait(() => Find("Model/Env/6001"), 0);
        EngineLoop.Step(0);

        // The box id, the first comma-separated part of the open parameter, is sent as the form
        // body.
        Assert.Contains(Server.Requests.Skip(from), r => r.Path == "/box/BoxDetail" && r.Body == "BoxID=7");
        Assert.False(Pop("Loading").gameObject.activeSelf);
        Assert.Equal(new Vector3(0.3f, 0.2f, 0.1f), tree.transform.position);
        // Quaternion == compares by dot product within a tolerance, so the rounded components
        // still match a 90-degree turn about y.
        Assert.True(new Quaternion(0, 0.70711f, 0, 0.70711f) == tree.transform.rotation);
        Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), flower.transform.localScale);
        Assert.Equal(new Color(1, 0.5f, 0.5f, 1), flower.GetComponent<Renderer>().material.GetColor("_Color"));
        // Only the doll's config is loopable or clickable.
        Assert.True(doll.GetComponent<EffectItem>().isPlay);
        Assert.Null(tree.GetComponent<EffectItem>());
        Assert.Null(flower.GetComponent<EffectItem>());
        Assert.NotNull(env.GetComponent<SkyBoxUtil>());
        Assert.Equal(m_Camera.transform.position, env.transform.position);
        Assert.False(m_Reader.m_Light.activeSelf);
        Assert.True(m_Reader.StopGo.activeSelf);
        Assert.False(m_Reader.PlayGo.activeSelf);
        AssertMusic("BGM", "801");
        // The clip's name is the track id with a bgm_ prefix.
        Assert.Equal("bgm_801", Find("Music/BGM/801").GetComponent<AudioSource>().clip.name);
    }

    [Theory]
    [InlineData("8", "Audio", new[] { "901", "902" })]
    [InlineData("9", "Record", new[] { "RecordAudio" })]
    public void MixedTracksAndRecordingStartPlaying(string box, string folder, string[] tracks)
    {
        Open(box + ",t,c");
        AssertMusic(folder, tracks);
        if (box == "8")
            Assert.Equal(new[] { 0.8f, 0.5f }, tracks.Select(t => Find("Music/Audio/" + t).GetComponent<AudioSource>().volume));
    }

    [Fact]
    public void StopBeforeTheClipArrivesKeepsItStoppedAndPlayStopSwitchEverything()
    {
        Open("7,t,c");
        AudioSource bgm = Wait(() => Find("Music/BGM/801")?.GetComponent<AudioSource>());
        // Stop is called while the clip is still loading; the checks below show that a late clip
        // does not start on its own.
        m_Reader.Stop();
        Assert.True(m_Reader.PlayGo.activeSelf);
        Assert.False(m_Reader.StopGo.activeSelf);
        EffectItem doll = Wait(() => Find("Model/Platform/1001/Objects/2001")?.GetComponent<EffectItem>());
        Assert.True(EngineLoop.RunUntil(() => bgm.clip != null));
        // One more step after the clip arrives gives any play-on-load a chance to run before the
        // test asserts that it did not.
        EngineLoop.Step();
        // Play and Stop also switch the platform's rotation, not only the music and the looping
        // objects.
        PlatformRot rot = Find("Model/Platform").GetComponent<PlatformRot>();
        Assert.False(bgm.isPlaying);
        Assert.True(bgm.loop);
        Assert.False(doll.isPlay);
        Assert.False(rot.isPlay);

        m_Reader.Play();
        Assert.False(m_Reader.PlayGo.activeSelf);
        Assert.True(m_Reader.StopGo.activeSelf);
        Assert.True(bgm.isPlaying);
        Assert.True(doll.isPlay);
        Assert.True(rot.isPlay);

        m_Reader.Stop();
        Assert.False(bgm.isPlaying);
        Assert.False(doll.isPlay);
        Assert.False(rot.isPlay);
    }

    [Fact]
    public void ShareSavesAScreenshotAndSendsItWithTheBoxTitleThenPauses()
    {
        Open("7,My box,Hello");
        EngineLoop.Step();
        m_Reader.ShareCapture();

        // The host gets a JSON message whose id and two names come from the three parts of the
        // open parameter, plus the saved image path.
        JsonData sent = JsonMapper.ToObject(AndroidHost.Calls.Single(c => c.Event == "PhotoMusicBox").Message);
        Assert.Equal(7, (int)sent["id"]);
        Assert.Equal("My box", (string)sent["styleName"]);
        Assert.Equal("Hello", (string)sent["seriesName"]);
        byte[] png = File.ReadAllBytes((string)sent["imgPath"]);
        // The file must begin with the standard PNG signature bytes.
        Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png.Take(4));
        // After sharing, the target frame rate is left at one frame per second.
        Assert.Equal(1, Application.targetFrameRate);
    }

    [Theory]
    [InlineData(false, "CenterScene")]
    [InlineData(true, "DemoScene")]
    public void CreateBoxAsksForTheListThenGoesBack(bool demo, string scene)
    {
        Open("7,t,c");
        EngineLoop.Step();
        int from = AndroidHost.Calls.Count;
        // IsDemo is static, so it is reset in finally even if an assertion fails.
        AppConst.IsDemo = demo;
        try
        {
            m_Reader.CreateBox();
            // In demo mode no event reaches the host.
            Assert.Equal(demo ? new string[0] : new[] { "ShowNFTList", "UnityExit" }, AndroidHost.Calls.Skip(from).Select(c => c.Event));
            // CreateBox clears NeedCheck in both modes; finally puts it back to true for later
            // tests.
            Assert.False(GameDataManager.NeedCheck);
            EngineLoop.Step();
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
        }
        finally { AppConst.IsDemo = false; GameDataManager.NeedCheck = true; }
    }

    [Fact]
    public void PanelsSwitchAndARMusicBoxOpensTheVirtualSceneInVirtualMode()
    {
        Open("7,t,c");
        EngineLoop.Step();
        // HiddenUI hides the three panels and leaves only the change button; ChangeModel and then
        // ShowUI bring the panels back step by step.
        m_Reader.HiddenUI();
        Assert.True(m_Reader.changeBtn.activeSelf);
        Assert.False(m_Reader.UIRootGo.activeSelf || m_Reader.ShowUIGo.activeSelf || m_Reader.HiddenUIGo.activeSelf);
        m_Reader.ChangeModel();
        Assert.True(m_Reader.ShowUIGo.activeSelf);
        Assert.False(m_Reader.changeBtn.activeSelf);
        m_Reader.ShowUI();
        Assert.True(m_Reader.UIRootGo.activeSelf && m_Reader.HiddenUIGo.activeSelf);
        Assert.False(m_Reader.ShowUIGo.activeSelf);

        GameDataManager.m_ARMode = ARMode.Virtual;
        try
        {
            // ARMusicBox picks its scene from the static AR mode, so the mode is set first and
            // reset afterwards.
            m_Reader.ARMusicBox();
            EngineLoop.Step();
            Assert.Equal("ARVituralMusicBoxScene", SceneManager.GetActiveScene().name);
        }
        finally { GameDataManager.m_ARMode = ARMode.None; }
    }

    [Fact]
    public void FailedDetailRequestOffersARetryThatLoadsTheBox()
    {
        Open("7,t,c");
        // The variable is changed after Open and still takes effect, so the request reads it when
        // it is sent; nothing answers at this base, so the detail request fails.
        Environment.SetEnvironmentVariable("UNITY_WEB_BASE", "http://127.0.0.1:1");
        ConfirmCtrl confirm = ShownConfirm("网络异常");

        // The real base is restored before Confirm so the retry succeeds and the platform is
        // built.
        Environment.SetEnvironmentVariable("UNITY_WEB_BASE", Server.BaseUrl);
        confirm.Confirm();
        Wait(() => Find("Model/Platform/1001"));
    }

    [Fact]
    public void UnknownBaseOffersARetry()
    {
        // The platform ID has no base config, so loading raises the resource-error confirm rather
        // than the network one.
        Server.Boxes["905"] = "{\"Env\":\"\",\"Platform\":{\"ID\":\"9999\",\"Position\":\"(0,0,0)\",\"Rotation\":\"(0,0,0,1)\",\"Scale\":\"(1,1,1)\"},"
            + "\"Music\":{\"Sort\":\"BGM\",\"BGM\":\"801\",\"MixAudios\":[],\"Record\":\"\"},\"Objects\":[]}";
        try
        {
            Open("905,t,c");
            ShownConfirm("资源加载错误");
        }
        finally { Server.Boxes.Remove("905"); }
    }

    [Fact]
    public void EmptyDetailShowsATip()
    {
        Open("10,t,c");
        // Box 10's detail comes back empty; that case shows a tip instead of a confirm.
        TipInfoCtrl tip = Wait(() => Pop("TipInfoWindow")?.GetComponent<TipInfoCtrl>());
        Assert.True(tip.gameObject.activeSelf);
        Assert.Equal("数据加载失败，请退出界面重试", tip.m_Content.text);
        Assert.False(Pop("Loading").gameObject.activeSelf);
    }

    [Fact]
    public void AFailedOrUnknownMixTrackStillLetsTheOthersPlay()
    {
        // One mix clip is marked missing, so its download fails.
        Server.MissingClips.Add("mix_902.wav");
        // Box 8 with a mix track between its two that has no audio config.
        Server.Boxes["907"] = Server.Boxes["8"].Replace("{\"ID\":\"902\"", "{\"ID\":\"9997\",\"Volumn\":\"0.5\"},{\"ID\":\"902\"");
        try
        {
            Open("907,t,c");
            AudioSource piano = Wait(() => Find("Music/Audio/901")?.GetComponent<AudioSource>());
            Assert.True(EngineLoop.RunUntil(() => piano.isPlaying));
            // Track 902 still gets its AudioSource but no clip, while 901 plays.
            Assert.Null(Find("Music/Audio/902").GetComponent<AudioSource>().clip);
        }
        finally { Server.MissingClips.Remove("mix_902.wav"); Server.Boxes.Remove("907"); }
    }

    [Fact]
    public void AnObjectWithNoItemConfigIsSkippedAndTheRestAndTheMusicLoad()
    {
        // Box 7 with its first object, the dancer, made an ID with no item config.
        Server.Boxes["906"] = Server.Boxes["7"].Replace("\"ID\":\"2001\"", "\"ID\":\"9998\"");
        try
        {
            Open("906,t,c");
            // The remaining objects still load even though one object was skipped.
            Wait(() => Find("Model/Platform/1001/Objects/3001"));
            AssertMusic("BGM", "801");
        }
        finally { Server.Boxes.Remove("906"); }
    }
}
