/*
 * Checks the bridge that receives host commands as Unity messages on the "MG" object and posts
 * events back to the Android host. Each command sets static session data or scene statics, and
 * some also load a scene. Send delivers a command the way the host does, then steps one frame so a
 * scene load takes effect before the active scene is read. Because the AR mode and the recorded
 * host calls are static, the constructor resets both and Dispose resets the AR mode again, so
 * tests don't see each other's state.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class HostCommandTests : EngineTest
{
    public HostCommandTests()
    {
        GameDataManager.m_ARMode = ARMode.None;
        // Send finds the bridge by this name, so the object must be named MG.
        new GameObject("MG").AddComponent<NativeBridge>();
        AndroidHost.Calls.Clear();
    }

    public override void Dispose() { base.Dispose(); GameDataManager.m_ARMode = ARMode.None; }

    /// <summary>Sends one command to "MG" as the host does, then runs the frame that loads a scene.</summary>
    static string Send(string method, string param)
    {
        GameObject.Find("MG").SendMessage(method, param);
        EngineLoop.Step();
        return SceneManager.GetActiveScene().name;
    }

    [Fact]
    public void SessionCommandsSetTheSessionData()
    {
        Send("BackRecorderFin", "r.wav");           // throws outside the editor: logged, the next lines still arrive
        Send("Init", "49172");
        Send("SetToken", "tk");
        // NO and YES set whether AR support counts as installed.
        Send("IsARInstall", "NO");
        Assert.False(GameDataManager.IsFinishARCore());
        Send("IsARInstall", "YES");
        NativeBridge.Pause();
        // Pause drops the frame rate to 1, and Resume restores it to 30.
        Assert.Equal(1, Application.targetFrameRate);
        Send("Resume", "");

        Assert.Equal(("49172", "tk"), (GameDataManager.UID, GameDataManager.Token));
        Assert.True(GameDataManager.IsFinishARCore());
        Assert.Equal(30, Application.targetFrameRate);
        // None of the session commands loads a scene, so there is no active scene name.
        Assert.Null(SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SceneCommandsLoadTheirSceneAfterSettingItsStatics()
    {
        Assert.Equal("MBReadScene", Send("OpenMBReader", "12,My box,Hello"));
        Assert.Equal(("12", "My box", "Hello"), (GameDataManager.BoxID, GameDataManager.BoxShareTitle, GameDataManager.BoxShareContent));
        // Parameters are comma-separated; with only an ID, the title from the previous command is
        // kept, as 13 shows.
        Assert.Equal("MBReadScene", Send("OpenMBReader", "13"));
        Assert.Equal(("13", "My box"), (GameDataManager.BoxID, GameDataManager.BoxShareTitle));
        Assert.Equal("MBEditor", Send("OpenMBEditor", "6"));
        Assert.Equal("6", GameDataManager.BoxID);
        Assert.Equal("ModelShowScene", Send("LoadModelShow", "m1"));
        Assert.Equal("m1", ModelShowMG.ShowModelName);
        Assert.Equal("AROtherBoxScene", Send("LoadOtherHall", "u1"));
        Assert.Equal("u1", AROtherBoxScene.UUID);

        // With no AR mode decided yet, the AR scenes stay closed.
        Assert.Equal("AROtherBoxScene", Send("LoadARScene", ""));

        GameDataManager.m_ARMode = ARMode.Virtual;
        Assert.Equal("ARVituralMusicBoxScene", Send("OpenMBARReader", "7,Box,Text"));
        Assert.Equal(("7", "Box", "Text"), (GameDataManager.BoxID, GameDataManager.BoxShareTitle, GameDataManager.BoxShareContent));
        // In Virtual mode LoadARModel sets show type 0 with the model name, while LoadARScene sets
        // type 1 and an empty name whatever argument it gets.
        Assert.Equal("ARVituralScene", Send("LoadARModel", "m2"));
        Assert.Equal((0, "m2"), (ARVituralManager.ShowType, ARVituralManager.ShowModelName));
        Assert.Equal("ARVituralScene", Send("LoadARScene", "x"));
        Assert.Equal((1, ""), (ARVituralManager.ShowType, ARVituralManager.ShowModelName));

        GameDataManager.m_ARMode = ARMode.Real;
        // Real mode sends the same commands to the real-camera scenes instead.
        Assert.Equal("ARShowMusicBoxScene", Send("OpenMBARReader", "8"));
        Assert.Equal("8", GameDataManager.BoxID);
        Assert.Equal("ARShowScene", Send("LoadARModel", "m3"));
        Assert.Equal((0, "m3"), (ARShowSceneManager.ShowType, ARShowSceneManager.ShowModelName));
        Assert.Equal("ARShowScene", Send("LoadARScene", ""));
        Assert.Equal((1, ""), (ARShowSceneManager.ShowType, ARShowSceneManager.ShowModelName));
        Assert.Equal("ARShowBoxScene", Send("LoadARHall", ""));
    }

    [Fact]
    public void SendersPostToTheHostExceptInDemoMode()
    {
        AppConst.IsDemo = true;
        try { NativeBridge.ARReady(); NativeBridge.Photo("{}"); }
        finally { AppConst.IsDemo = false; }
        Assert.Empty(AndroidHost.Calls);

        NativeBridge.Photo("{\"a\":1}");
        NativeBridge.CreateMusicBox();
        // Each call records the host class, method, event name and payload; CreateMusicBox posts
        // the ShowNFTList event with an empty payload.
        Assert.Equal(new[] { ("com.zenritra.roshop.UnityBridge", "HandleEvent", "Photo", "{\"a\":1}"), ("com.zenritra.roshop.UnityBridge", "HandleEvent", "ShowNFTList", "") },
            AndroidHost.Calls.ToArray());
    }
}
