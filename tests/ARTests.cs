/*
 * Drives the two AR music box managers against the test server's box 7. ARShowMusicBoxSceneManager
 * waits for a tap on a detected plane before it shows its box, and ARVituralMusicBoxManager shows
 * and plays its box at once. Open builds each scene by hand and steps once after the load, so the
 * manager's Start runs on the following frame; OpenReal adds the session origin and the parent
 * that the real manager places the box into. Plane hits go in through
 * ARRaycastManager.SimulatedHits and touches through EditorScene.Fingers and Lift, and both are
 * cleared around every test. Changed rewrites the box JSON before Start runs, to cover a missing
 * item or audio config.
 */
using System;
using System.Globalization;
using System.Linq;
using Lean.Common;
using Lean.Touch;
using LitJson;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.XR.ARFoundation;
using UnityEngine.XR.ARSubsystems;
using Xunit;

public class ARTests : EngineTest
{
    public ARTests()
    {
        // Fingers left by an earlier test are dropped and a frame runs before any hit is queued,
        // so each test's first touch is its own.
        LeanTouch.Fingers.Clear();
        EngineLoop.Step();
        ARRaycastManager.SimulatedHits.Clear();
    }

    public override void Dispose()
    {
        // Back, called in the photo test, leaves NeedCheck false; it is set back here so the next
        // test starts with the check on.
        ARRaycastManager.SimulatedHits.Clear();
        GameDataManager.NeedCheck = true;
        base.Dispose();
    }

    /// <summary>The configs, the host's box 7, then the scene's objects; Start runs at the next frame.</summary>
    static T Open<T>(Action<string> load) where T : MonoBehaviour
    {
        DataAnalysis.Init();
        EditorScene.LoadConfigs();
        load("7");
        EngineLoop.Step();
        // Tagged MainCamera so Camera.main finds it, ten units back from the origin where the
        // virtual box stands.
        new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.transform.position = new Vector3(0, 1, -10);
        T m = new GameObject(typeof(T).Name).AddComponent<T>();
        // Each UI field is found by reflection, so both manager types must declare public fields
        // with exactly these names; each field gets a fresh, active, empty object.
        foreach (string ui in new[] { "changeBtn", "UIRootGo", "ShowUIGo", "HiddenUIGo" })
            typeof(T).GetField(ui).SetValue(m, new GameObject(ui));
        return m;
    }

    static ARShowMusicBoxSceneManager OpenReal()
    {
        var m = Open<ARShowMusicBoxSceneManager>(SceneMG.LoadARMusicBox);
        // Set after Open returns but before any further frame, so the manager's Start already sees
        // both; the origin carries the raycast and plane managers that placement switches off.
        m.sessionOrignPrefab = new GameObject("AR Session Origin", typeof(ARRaycastManager), typeof(ARPlaneManager));
        m.aRParentPrefab = new GameObject("ARParent");
        return m;
    }

    static ARVituralMusicBoxManager OpenVirtual() { return Open<ARVituralMusicBoxManager>(SceneMG.LoadVituralMusicBox); }


    /// <summary>
    /// Puts one finger down at the point and then lifts it: a tap.
    /// </summary>
    static void Touch(Vector2 at)
    {
        EditorScene.Fingers(at);
        EditorScene.Lift();
    }

    static void AssertPlaying(Transform bgm)
    {
        // Box 7's music is BGM 801, so the source appears on a child named 801 once its clip is
        // loaded; frames then run until it plays.
        AudioSource s = Wait(() => bgm.Find("801")?.GetComponent<AudioSource>());
        Assert.True(EngineLoop.RunUntil(() => s.isPlaying));
    }

    [Fact]
    public void TheFirstTouchOnAPlanePlacesTheHiddenBoxAndStartsIt()
    {
        ARShowMusicBoxSceneManager m = OpenReal();
        Transform parent = m.aRParentPrefab.transform;
        // The box is built under the hidden parent before any touch.
        Transform box = Wait(() => parent.Find("Box"));
        Assert.NotNull(box.Find("Model/Platform/1001/Objects/4001"));
        Assert.Equal("请对准平面 缓慢移动镜头", Pop("TipInfoWindow").GetComponent<TipInfoCtrl>().m_Content.text);
        // Raised by a tenth of the (unit) base's height, scaled 0.1, with the finger rotation.
        Assert.Equal(new Vector3(0, 0.1f, 0), box.localPosition);
        Assert.Equal(new Vector3(0.1f, 0.1f, 0.1f), box.localScale);
        Assert.NotNull(box.Find("Model/Platform").GetComponent<ARVituralMusicBoxTraslate>());

        // With no hit queued, the tap places nothing and the parent stays hidden.
        Touch(new Vector2(500, 900));
        Assert.False(m.aRParentPrefab.activeSelf);

        // The hit at (1, 0, 2) moves the parent there; plane tracking and raycasting are then
        // switched off, and rotation and music start.
        TouchPlane();
        Assert.True(m.aRParentPrefab.activeSelf);
        Assert.Equal(new Vector3(1, 0, 2), parent.position);
        ARPlaneManager planes = m.sessionOrignPrefab.GetComponent<ARPlaneManager>();
        Assert.False(planes.trackablesActive || planes.enabled || m.sessionOrignPrefab.GetComponent<ARRaycastManager>().enabled);
        Assert.True(box.Find("Model/Platform").GetComponent<PlatformRot>().isPlay);
        AssertPlaying(box.Find("Music/BGM"));

        // A later hit elsewhere, even with raycasting turned back on, leaves the parent where it
        // is: only the first plane tap places the box.
        ARRaycastManager.SimulatedHits[0] = new ARRaycastHit(new Pose(new Vector3(5, 0, 5), Quaternion.identity), TrackableType.PlaneWithinPolygon);
        m.sessionOrignPrefab.GetComponent<ARRaycastManager>().enabled = true;
        Touch(new Vector2(100, 100));
        Assert.Equal(new Vector3(1, 0, 2), parent.position);
    }

    /// <summary>An AR scene, before its Start, made to open box 7 with its detail changed (one text replaced).</summary>
    static T Changed<T>(T m, string from, string to)
    {
        // The copy goes under its own key so the seeded box 7 stays as it was; BoxID is switched
        // before the next frame runs the manager's Start.
        Server.Boxes["ar-7"] = Server.Boxes["7"].Replace(from, to);
        GameDataManager.BoxID = "ar-7";
        return m;
    }

    // Box 7's music made two mix tracks, the second with no audio config.
    const string BGM801 = "\"Sort\":\"BGM\",\"BGM\":\"801\",\"MixAudios\":[]";
    /// <summary>
    /// BGM is emptied and Sort switched so the music comes from the mix list alone; 999 is the id
    /// with no audio config.
    /// </summary>
    const string MixWithUnknown = "\"Sort\":\"MixAudios\",\"BGM\":\"\",\"MixAudios\":[{\"ID\":\"901\",\"Volumn\":\"0.8\"},{\"ID\":\"999\",\"Volumn\":\"0.5\"}]";

    static void TouchPlane()
    {
        // One plane hit is queued ahead of the tap, so the tap's raycast returns it.
        ARRaycastManager.SimulatedHits.Add(new ARRaycastHit(new Pose(new Vector3(1, 0, 2), Quaternion.identity), TrackableType.PlaneWithinPolygon));
        Touch(new Vector2(500, 900));
    }

    [Fact]
    public void TheARBoxShowsTheOtherPartsWhenOneHasNoItemConfig()
    {
        // 3001 becomes 9999, an id with no item config; the two other parts must still be built.
        ARShowMusicBoxSceneManager m = Changed(OpenReal(), "\"ID\":\"3001\"", "\"ID\":\"9999\"");
        Transform objects = Wait(() => m.aRParentPrefab.transform.Find("Box/Model/Platform/1001/Objects"));
        Assert.NotNull(objects.Find("2001"));
        Assert.NotNull(objects.Find("4001"));
    }

    [Fact]
    public void TheARBoxPlaysItsMixTracksWhenOneHasNoAudioConfig()
    {
        ARShowMusicBoxSceneManager m = Changed(OpenReal(), BGM801, MixWithUnknown);
        Transform box = Wait(() => m.aRParentPrefab.transform.Find("Box"));
        TouchPlane();
        // Track 901 must play even though 999 beside it cannot load.
        AudioSource s = Wait(() => box.Find("Music/Audio/901")?.GetComponent<AudioSource>());
        Assert.True(EngineLoop.RunUntil(() => s.isPlaying));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void BothARBoxesReadTheirDotDecimalTransformsUnderACommaLocale(bool real)
    {
        CultureInfo culture = CultureInfo.CurrentCulture;
        // Under de-DE a dot is not the decimal separator, so a scale written 0.5 and parsed with
        // the current culture would not come out as 0.5; the assert shows that both managers read
        // it with culture-independent rules.
        CultureInfo.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            GameObject parent = real ? OpenReal().aRParentPrefab : OpenVirtual().gameObject;
            // The real box sits under the parent; the virtual one is found by name in the scene.
            Transform part = Wait(() => (real ? parent.transform.Find("Box") : GameObject.Find("Box")?.transform)?.Find("Model/Platform/1001/Objects/4001"));
            Assert.Equal(new Vector3(0.5f, 0.5f, 0.5f), part.localScale);
        }
        finally
        {
            // Restored in finally so a failing assert never leaves the culture set for later
            // tests.
            CultureInfo.CurrentCulture = culture;
        }
    }

    [Fact]
    public void ATapOnAPlaneBeforeTheConfigArrivesPlacesTheBoxAndStartsItOnceLoaded()
    {
        ARShowMusicBoxSceneManager m = OpenReal();
        // The first frame runs Start, which sends the config request, then Update with the touch.
        TouchPlane();
        // The tap is taken before the box exists: the parent shows and plane detection stops at
        // once, and the box starts when it arrives.
        Assert.True(m.aRParentPrefab.activeSelf);
        Assert.False(m.sessionOrignPrefab.GetComponent<ARPlaneManager>().enabled);
        Transform box = Wait(() => m.aRParentPrefab.transform.Find("Box"));
        AssertPlaying(box.Find("Music/BGM"));
        Assert.True(box.Find("Model/Platform/1001/Objects/2001").GetComponent<EffectItem>().isPlay);
    }

    [Fact]
    public void TheVirtualBoxPlaysAtOnceAndItsSelectedBaseDragsWhileTheCameraWaits()
    {
        ARVituralMusicBoxManager m = OpenVirtual();
        Camera cam = Camera.main;
        // A LeanSelectByFinger lets a finger on the platform select it.
        new GameObject("LeanTouch", typeof(LeanSelectByFinger));
        Transform platform = Wait(() => GameObject.Find("Box")?.transform.Find("Model/Platform"));
        Wait(() => platform.Find("1001/Objects/2001"));
        Assert.True(platform.GetComponent<PlatformRot>().isPlay);
        Assert.True(platform.Find("1001/Objects/2001").GetComponent<EffectItem>().isPlay);
        AssertPlaying(GameObject.Find("Box").transform.Find("Music/BGM"));

        // The origin's screen point, where the platform stands.
        Vector2 at = cam.WorldToScreenPoint(Vector3.zero);
        Vector3 camAt = cam.transform.position;
        // The finger goes down on the platform and moves 40 pixels right on the next frame: the
        // platform is selected and dragged right, while CameraCtl is switched off and the camera
        // stays put.
        EditorScene.Fingers(at);
        EditorScene.Fingers(at + new Vector2(40, 0));
        Assert.True(platform.GetComponent<LeanSelectableByFinger>().IsSelected);
        Assert.False(m.GetComponent<CameraCtl>().enabled);
        Assert.Equal(camAt, cam.transform.position);
        Assert.True(platform.position.x > 0.1f);
        EditorScene.Lift();

        // A tap on nothing deselects; a drag then only orbits the camera again.
        Touch(new Vector2(5, 5));
        Vector3 placed = platform.position;
        EditorScene.Fingers(new Vector2(5, 5));
        EditorScene.Fingers(new Vector2(45, 5));
        Assert.True(m.GetComponent<CameraCtl>().enabled);
        Assert.NotEqual(camAt, cam.transform.position);
        Assert.Equal(placed, platform.position);
    }

    [Fact]
    public void TheVirtualBoxOffersARetryWhenTheNetworkFails()
    {
        OpenVirtual();
        // Set after Open but before the next frame's Start sends its request, so the first request
        // fails and the confirm window offers a retry.
        Environment.SetEnvironmentVariable("UNITY_WEB_BASE", "http://127.0.0.1:1");
        ConfirmCtrl confirm = Wait(() => Pop("ConfirmWindow")?.GetComponent<ConfirmCtrl>());
        Assert.True(EngineLoop.RunUntil(() => confirm.gameObject.activeSelf));
        Assert.Equal("网络异常", confirm.m_Title.text);

        // The real base is put back before Confirm, so the retry succeeds and box 7 is built.
        Environment.SetEnvironmentVariable("UNITY_WEB_BASE", Server.BaseUrl);
        confirm.Confirm();
        Wait(() => GameObject.Find("Box")?.transform.Find("Model/Platform/1001"));
    }

    [Fact]
    public void OneFingerDragsTurnTheBoxAboutWorldUpOrRightButNotWhileSelected()
    {
        var box = new GameObject("Platform").AddComponent<ARVituralMusicBoxTraslate>();
        EngineLoop.Step();
        EditorScene.Fingers(new Vector2(100, 100));
        // 10 pixels a frame at 15 degrees per pixel-second over a 1/30 s frame: 5 degrees.
        EditorScene.Fingers(new Vector2(110, 100));
        Assert.True(Quaternion.AngleAxis(5, Vector3.down) == box.transform.rotation);
        // Moving 10 pixels up adds 5 degrees about left, multiplied on the left of the earlier
        // turn, so both turns are about world axes.
        EditorScene.Fingers(new Vector2(110, 90));
        Assert.True(Quaternion.AngleAxis(5, Vector3.left) * Quaternion.AngleAxis(5, Vector3.down) == box.transform.rotation);

        Quaternion before = box.transform.rotation;
        // Once the platform is selected, a further 40-pixel drag leaves its rotation alone.
        new GameObject("LeanSelect").AddComponent<LeanSelect>().Select(box.GetComponent<LeanSelectableByFinger>());
        EditorScene.Fingers(new Vector2(150, 90));
        Assert.True(before == box.transform.rotation);
        EditorScene.Lift();
    }

    [Fact]
    public void AVirtualBoxDecorationWithNoItemConfigLeavesTheOthersAndTheDrag()
    {
        // 2001 becomes 9999, which has no item config; 4001 is still built and the platform keeps
        // its drag component.
        Changed(OpenVirtual(), "\"ID\":\"2001\"", "\"ID\":\"9999\"");
        Transform box = Wait(() => GameObject.Find("Box")?.transform);
        Wait(() => box.Find("Model/Platform/1001/Objects/4001"));
        Assert.NotNull(box.Find("Model/Platform").GetComponent<LeanSelectableByFinger>());
    }

    [Fact]
    public void AVirtualBoxMixLayerWithNoAudioConfigLetsTheOthersPlay()
    {
        Changed(OpenVirtual(), BGM801, MixWithUnknown);
        AudioSource piano = Wait(() => GameObject.Find("Box")?.transform.Find("Music/Audio/901")?.GetComponent<AudioSource>());
        Assert.True(EngineLoop.RunUntil(() => piano.isPlaying));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void PhotoPublishPanelsAndBackInBothARScenes(bool real)
    {
        // dynamic lets the same calls reach either manager type, since both share these member
        // names.
        dynamic m = real ? (MonoBehaviour)OpenReal() : OpenVirtual();
        EngineLoop.Step();
        // Set to 30 first so the drop to 1 after CaptureScreen can be seen.
        Application.targetFrameRate = 30;
        m.CaptureScreen();
        // Exactly one PhotoMusicBox call is sent, and its JSON message carries the box id 7.
        JsonData sent = JsonMapper.ToObject(AndroidHost.Calls.Single(c => c.Event == "PhotoMusicBox").Message);
        Assert.Equal(7, (int)sent["id"]);
        Assert.Equal(1, Application.targetFrameRate);
        m.Publish();
        Assert.Equal("PublishPhoto", AndroidHost.Calls.Last().Event);

        // ChangeModel hides ShowUIGo when it is shown and shows it when hidden; HiddenUI and
        // ShowUI swap the UI root and its hide button with the change button.
        m.ChangeModel();
        Assert.False(m.ShowUIGo.activeSelf);
        m.HiddenUI();
        Assert.True(m.changeBtn.activeSelf);
        Assert.False(m.UIRootGo.activeSelf || m.HiddenUIGo.activeSelf);
        m.ChangeModel();
        Assert.True(m.ShowUIGo.activeSelf);
        m.ShowUI();
        Assert.True(m.UIRootGo.activeSelf && m.HiddenUIGo.activeSelf);
        Assert.False(m.changeBtn.activeSelf || m.ShowUIGo.activeSelf);

        // Back sends UnityExit and clears NeedCheck at once; CenterScene is active two frames
        // later.
        m.Back();
        Assert.Equal("UnityExit", AndroidHost.Calls.Last().Event);
        Assert.False(GameDataManager.NeedCheck);
        EngineLoop.Run(2);
        Assert.Equal("CenterScene", SceneManager.GetActiveScene().name);
    }
}
