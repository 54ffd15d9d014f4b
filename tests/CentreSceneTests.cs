/*
 * Checks LoadARCenterScene's device check, which sets the AR mode and answers the host with
 * ARReady or an install alert. Also checks HomeSceneManger's demo buttons, each of which loads one
 * scene with a typed or default id. Centre and Demo build their scenes by hand with the objects
 * the scripts look up by name. ARSession.DeviceAvailability is set before the first frame so the
 * check reads it, and the constructor and Dispose reset NeedCheck, the AR mode and availability so
 * each test starts from none.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Android;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.XR.ARFoundation;
using Xunit;

public class CentreSceneTests : EngineTest
{
    GameObject m_Alert;

    public CentreSceneTests()
    {
        GameDataManager.NeedCheck = true;
        GameDataManager.m_ARMode = ARMode.None;
    }

    public override void Dispose()
    {
        base.Dispose();
        ARSession.DeviceAvailability = ARSessionState.Unsupported;
        GameDataManager.NeedCheck = true;
        GameDataManager.m_ARMode = ARMode.None;
    }

    /// <summary>
    /// Host event names, in the order they were sent.
    /// </summary>
    static string[] Events() { return AndroidHost.Calls.Select(c => c.Event).ToArray(); }
    static bool Sent(string ev) { return AndroidHost.Calls.Exists(c => c.Event == ev); }

    /// <summary>The centre scene as the engine starts it, on a device with the given AR answer.</summary>
    LoadARCenterScene Centre(ARSessionState device)
    {
        ARSession.DeviceAvailability = device;
        new GameObject("Loading");
        m_Alert = new GameObject("Alert");
        var scene = new GameObject("LoadARCenterScene").AddComponent<LoadARCenterScene>();
        scene.alertPrefab = m_Alert;
        return scene;
    }

    [Fact]
    public void ReadyDeviceGivesRealModeOnceBothConfigsLoad()
    {
        Centre(ARSessionState.Ready);

        // RunUntil steps frames until ARReady is sent.
        Assert.True(EngineLoop.RunUntil(() => Sent("ARReady")));

        // The answer must come within ten seconds of engine time, with both configs already
        // readable.
        Assert.True(Time.time < 10f);
        Assert.Equal("Wooden base", new ItemConfigCtl().GetConfigByID("1001").Name);
        Assert.Equal("Waltz", new AudioConfigCtl().GetConfigByID("801").Name);
        Assert.True(Permission.HasUserAuthorizedPermission(Permission.Camera));
        Assert.Equal(ARMode.Real, GameDataManager.m_ARMode);
        Assert.False(m_Alert.activeSelf);
    }

    [Fact]
    public void UnsupportedDeviceWithPromptHandledGivesVirtualMode()
    {
        // The install prompt is marked handled beforehand, so an unsupported device goes straight
        // to Virtual with no alert.
        GameDataManager.FinishARCore();
        Centre(ARSessionState.Unsupported);

        Assert.True(EngineLoop.RunUntil(() => Sent("ARReady")));

        Assert.Equal(ARMode.Virtual, GameDataManager.m_ARMode);
        Assert.False(m_Alert.activeSelf);
    }

    [Fact]
    public void UnsupportedDeviceShowsTheAlertAndItsButtonsAnswer()
    {
        LoadARCenterScene scene = Centre(ARSessionState.NeedsInstall);
        var check = new GameObject("NoTipsCheck");

        Assert.True(EngineLoop.RunUntil(() => Sent("HideLoading")));
        Assert.True(m_Alert.activeSelf);
        // Before any button is pressed, only HideLoading has been sent.
        Assert.Equal(new[] { "HideLoading" }, Events());

        // Two NoTips calls leave the check hidden and one more below shows it again. After
        // GoToDownloadAR with the check hidden, the prompt is not recorded as handled; after
        // CancleDownLoad with it shown, it is.
        scene.NoTips(check);
        scene.NoTips(check);
        Assert.False(check.activeSelf);
        scene.GoToDownloadAR();
        Assert.Equal("InstallARCore", Events().Last());
        Assert.False(m_Alert.activeSelf);
        Assert.False(GameDataManager.IsFinishARCore());

        m_Alert.SetActive(true);
        scene.NoTips(check);
        Assert.True(check.activeSelf);
        scene.CancleDownLoad();
        Assert.Equal("ARReady", Events().Last());
        Assert.Equal(ARMode.Virtual, GameDataManager.m_ARMode);
        Assert.False(m_Alert.activeSelf);
        Assert.True(GameDataManager.IsFinishARCore());
    }

    [Fact]
    public void BoxHallOpensInRealModeAndOffersTheWayBackOtherwise()
    {
        // ConfirmBox sits under a Canvas and starts hidden, so the confirm shown is the one
        // LoadARBoxScene finds there.
        var confirm = new GameObject("ConfirmBox");
        confirm.transform.SetParent(new GameObject("Canvas").transform);
        confirm.SetActive(false);

        // With mode None the AR box scene is refused and the confirm is shown instead.
        LoadARCenterScene.LoadARBoxScene();
        Assert.True(confirm.activeSelf);
        confirm.transform.parent.gameObject.AddComponent<LoadARCenterScene>().BackTo();
        Assert.False(confirm.activeSelf);
        Assert.Equal(new[] { "UnityExit" }, Events());
        // BackTo sends only UnityExit and drops the frame rate to 1.
        Assert.Equal(1, Application.targetFrameRate);

        GameDataManager.m_ARMode = ARMode.Real;
        LoadARCenterScene.LoadARBoxScene();
        // In Real mode the scene loads on the next frame.
        EngineLoop.Step();
        Assert.Equal("ARShowBoxScene", SceneManager.GetActiveScene().name);
    }

    /// <summary>The demo scene as the engine starts it, with MG kept from the boot scene.</summary>
    HomeSceneManger Demo(string boxId = "", string otherId = "", string token = "")
    {
        // Press calls Demo once per button; the first call makes MG and later ones reuse it.
        if (GameObject.Find("MG") == null) new GameObject("MG").AddComponent<NativeBridge>();
        new GameObject("Loading");
        var home = new GameObject("HomeSceneManger").AddComponent<HomeSceneManger>();
        home.alertPrefab = new GameObject("Alert");
        home.text = new GameObject("Text").AddComponent<Text>();
        home.m_MusicBoxID = new GameObject("MusicBoxID").AddComponent<InputField>();
        home.m_InputField = new GameObject("OtherID").AddComponent<InputField>();
        home.m_Token = new GameObject("Token").AddComponent<InputField>();
        home.m_MusicBoxID.text = boxId;
        home.m_InputField.text = otherId;
        home.m_Token.text = token;
        return home;
    }

    [Fact]
    public void DemoSceneCatchesAThrowingCheck()
    {
        ARSession.DeviceAvailability = ARSessionState.Ready;
        HomeSceneManger home = Demo();
        // Throwing on ARReady makes the check fail; the handler is removed in finally so other
        // tests' sends do not throw.
        Action<string, string> hostFails = (ev, msg) => { if (ev == "ARReady") throw new InvalidOperationException("host down"); };
        AndroidHost.EventSent += hostFails;
        try
        {
            Assert.True(EngineLoop.RunUntil(() => home.text.text != ""));
        }
        finally { AndroidHost.EventSent -= hostFails; }

        // The caught exception's message is shown in the text.
        Assert.Equal("Exception : host down", home.text.text);
        Assert.Equal("49172", GameDataManager.UID);
        // UID and the prompt state are set even though the send threw.
        Assert.True(GameDataManager.IsFinishARCore());
    }

    [Fact]
    public void DemoButtonsOpenEachSceneWithTheTypedOrDefaultId()
    {
        GameDataManager.NeedCheck = false;
        // Each press builds a fresh demo scene and steps once for its Start, then lowers the frame
        // rate to 1 so the rise to 30 can only come from the button.
        void Press(Action<HomeSceneManger> button, string scene, Func<string> value, string expected, string boxId = "", string otherId = "", string token = "")
        {
            HomeSceneManger home = Demo(boxId, otherId, token);
            EngineLoop.Step();
            Application.targetFrameRate = 1;
            button(home);
            EngineLoop.Step();
            Assert.Equal(scene, SceneManager.GetActiveScene().name);
            Assert.Equal(expected, value());
            Assert.Equal(30, Application.targetFrameRate);
        }

        // With empty fields the buttons fall back to 8, 6, 6, 49172 and 1; a typed box id, other
        // id or token replaces its default.
        Press(h => h.LoadReadMusicBox(), "MBReadScene", () => GameDataManager.BoxID, "8");
        Press(h => h.LoadEditMusicBox(), "MBEditor", () => GameDataManager.BoxID + "|" + GameDataManager.Token, "6|");
        Press(h => h.LoadEditMusicBox(), "MBEditor", () => GameDataManager.BoxID + "|" + GameDataManager.Token, "21|tk", "21", "", "tk");
        Press(h => h.LoadARMusicBox(), "ARShowMusicBoxScene", () => GameDataManager.BoxID, "6");
        Press(h => h.LoadARVituralMusicBox(), "ARVituralMusicBoxScene", () => GameDataManager.BoxID, "22", "22");
        Press(h => h.LoadOtherBox(), "AROtherBoxScene", () => AROtherBoxScene.UUID, "49172");
        Press(h => h.LoadOtherBox(), "AROtherBoxScene", () => AROtherBoxScene.UUID, "777", "", "777");
        Press(h => h.LoadVituralScene(), "ARVituralScene", () => ARVituralManager.ShowType.ToString(), "1");
    }
}
