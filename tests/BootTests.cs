/*
 * Runs the entrance objects for three frames and checks the outcome: UnityLoaded reaches the host,
 * CenterScene becomes active, an MG object holding NativeBridge and MG survives the load, and
 * Entrance is gone.
 */
using Framework;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class BootTests : EngineTest
{
    [Fact]
    public void BootSceneReportsLoadedOpensCentreSceneAndKeepsMG()
    {
        new GameObject("EntranceMg").AddComponent<EntranceMg>();
        new GameObject("Entrance").AddComponent<Entrance>();
        int pumped = 0;
        // Callbacks added to UpdateMG run once a frame, so three frames give three calls.
        UpdateMG.Ins.Add(() => pumped++);

        EngineLoop.Run(3);

        Assert.Contains(AndroidHost.Calls, c => c.Event == "UnityLoaded");
        Assert.Equal("CenterScene", SceneManager.GetActiveScene().name);
        GameObject mg = GameObject.Find("MG");
        Assert.NotNull(mg.GetComponent<NativeBridge>());
        Assert.NotNull(mg.GetComponent<MG>());
        Assert.Null(GameObject.Find("Entrance"));
        Assert.Equal(3, pumped);
    }
}
