/*
 * Drives the model-viewing scene end to end. Open builds the objects the manager needs, such as
 * the canvas, loading and tip objects, background image and model parent, assigns them to its
 * fields and returns it. Model waits until a model has been placed under the parent. The tests
 * check that a model loads and turns by itself, and that it follows drags and pinches within its
 * scale limits. They also check that a missing model shows a timed tip, that leaving releases the
 * loaded asset, and that the test manager swaps in a model by its typed name.
 */
using System;
using System.Linq;
using Lean.Touch;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.UI;
using Xunit;

public class ModelShowTests : EngineTest
{
    GameObject m_Canvas, m_Loading, m_Tip, m_Parent;
    RawImage m_Bg;

    public ModelShowTests()
    {
        // Clears fingers left by an earlier test and steps once, so touch state starts empty.
        LeanTouch.Fingers.Clear();
        EngineLoop.Step();
    }

    public override void Dispose()
    {
        // Back sets NeedCheck to false, so the value is put back for the tests that follow.
        GameDataManager.NeedCheck = true;
        base.Dispose();
    }

    /// <summary>The host opens the model, then the scene's objects are made; Start runs at the next frame.</summary>
    T Open<T>(string model) where T : MonoBehaviour
    {
        SceneMG.LoadModelShowScene(model);
        LoadModelTestMG.ShowModelName = model;
        EngineLoop.Step();
        m_Canvas = new GameObject("Canvas", typeof(Canvas));
        m_Loading = new GameObject("Loading");
        m_Tip = new GameObject("TipInfo");
        new GameObject("Info", typeof(Text)).transform.SetParent(m_Tip.transform);
        // The tip starts hidden; the tests wait for it to become active.
        m_Tip.SetActive(false);
        m_Bg = new GameObject("Bg", typeof(RawImage)).GetComponent<RawImage>();
        m_Parent = new GameObject("ModelParent");
        T mg = new GameObject("MG").AddComponent<T>();
        // dynamic lets one helper set these fields on whichever manager type T is.
        dynamic d = mg;
        d.loadingPrefab = m_Loading;
        d.tipInfoPrefab = m_Tip;
        d.bgRawImage = m_Bg;
        d.modelParent = m_Parent;
        return mg;
    }

    Transform Model()
    {
        Transform found = null;
        // Steps frames until the parent has a child, then returns that first child.
        Assert.True(EngineLoop.RunUntil(() => (found = m_Parent.transform.childCount > 0 ? m_Parent.transform.GetChild(0) : null) != null));
        return found;
    }

    /// <summary>
    /// Counts the canvas's direct children named guide(Clone), the guide instance.
    /// </summary>
    static int Guides(GameObject canvas) { return canvas.transform.Cast<Transform>().Count(c => c.name == "guide(Clone)"); }

    [Fact]
    public void TheModelLoadsTurnsByItselfByDragAndPinchesWithinLimits()
    {
        int from = Server.Requests.Count;
        Open<ModelShowMG>("Bear");
        Transform model = Model();
        Assert.Equal("Bear(Clone)", model.name);
        Assert.NotNull(model.GetComponent<ModelShowFinger>());
        Assert.False(m_Loading.activeSelf);
        Assert.Equal(1, Guides(m_Canvas));             // the guide shows until it is finished
        Assert.True(EngineLoop.RunUntil(() => m_Bg.texture != null));
        // The background texture is fetched from the server as a PNG named after the model.
        Assert.Contains(Server.Requests.Skip(from), r => r.Path == "/video/app/Bear.png");

        // With no finger down it turns by -20 degrees a second about up.
        Quaternion before = model.rotation;
        // Half a second at -20 degrees a second is -10 degrees about up, multiplied on the right,
        // so the turn is in local space.
        EngineLoop.Step(0.5f);
        Assert.True(before * Quaternion.AngleAxis(-10, Vector3.up) == model.rotation);

        before = model.rotation;
        // A 30 pixel drag turns the model by 30 * 10 / 30 = 10 degrees about down, multiplied on
        // the left, so the turn is in world space.
        EditorScene.Fingers(new Vector2(500, 900));
        EditorScene.Fingers(new Vector2(530, 900));
        Assert.True(Quaternion.AngleAxis(30 * 10 / 30f, Vector3.down) * before == model.rotation);
        EditorScene.Lift();

        // Fingers spreading by 100 pixels a frame scale the model up to 1.2; after a lift, fingers
        // closing in scale it down to 0.8.
        for (int i = 0; i < 5; i++) EditorScene.Fingers(new Vector2(500 - 50 * i, 900), new Vector2(600 + 50 * i, 900));
        Assert.Equal(new Vector3(1.2f, 1.2f, 1.2f), model.localScale);
        EditorScene.Lift();
        for (int i = 0; i < 5; i++) EditorScene.Fingers(new Vector2(300 + 50 * i, 900), new Vector2(800 - 50 * i, 900));
        Assert.Equal(new Vector3(0.8f, 0.8f, 0.8f), model.localScale);
        EditorScene.Lift();
    }

    [Fact]
    public void AMissingModelShowsTheTipForTwoSecondsAndBackLeaves()
    {
        // Marks the guide as finished, so no guide appears.
        PlayerPrefs.SetInt("GuideFinish", 1);
        ModelShowMG mg = Open<ModelShowMG>("");
        Assert.True(EngineLoop.RunUntil(() => m_Tip.activeSelf));
        Assert.Equal(0, Guides(m_Canvas));
        // The tip text is expected as given; no loading indicator or model remains.
        Assert.Equal("加载模型失败", m_Tip.GetComponentInChildren<Text>().text);
        Assert.False(m_Loading.activeSelf);
        Assert.Equal(0, m_Parent.transform.childCount);
        // The tip is still shown at 1.9 seconds and is hidden by 2.1.
        EngineLoop.Step(1.9f);
        Assert.True(m_Tip.activeSelf);
        EngineLoop.Step(0.2f);
        Assert.False(m_Tip.activeSelf);

        mg.Back();
        // Back sends UnityExit to the host, and two frames later CenterScene is the active scene.
        Assert.Equal("UnityExit", AndroidHost.Calls.Last().Event);
        Assert.False(GameDataManager.NeedCheck);
        EngineLoop.Run(2);
        Assert.Equal("CenterScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void LeavingTheModelSceneReleasesItsLoadedModel()
    {
        PlayerPrefs.SetInt("GuideFinish", 1);
        // HeldLoads counts loaded assets not yet released; opening one model adds one, and leaving
        // returns to the starting count.
        int held = Addressables.HeldLoads;
        ModelShowMG mg = Open<ModelShowMG>("Bear");
        Model();
        Assert.Equal(held + 1, Addressables.HeldLoads);
        mg.Back();
        EngineLoop.Run(2);
        Assert.Equal("CenterScene", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        Assert.Equal(held, Addressables.HeldLoads);
    }

    [Fact]
    public void TheModelTestSwapsInTheTypedModel()
    {
        LoadModelTestMG mg = Open<LoadModelTestMG>("Bear");
        // The input field is assigned after Open, before a model name is typed into it.
        mg.m_InputField = new GameObject("Input", typeof(InputField)).GetComponent<InputField>();
        Model();
        mg.m_InputField.text = "Fox";
        mg.LoadModel();
        Assert.True(EngineLoop.RunUntil(() => m_Parent.transform.GetChild(0).name == "Fox(Clone)"));
        // The old model is replaced, not kept beside the new one.
        Assert.Equal(1, m_Parent.transform.childCount);
    }
}
