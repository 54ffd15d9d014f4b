/*
 * Covers CameraCtl's orbit and zoom, CamShot's webcam backdrop, CanvasAdjust's fit, the cleanup
 * after the packaging screenshot and SoundMG's volume. The constructor clears fingers and makes a
 * fresh main camera at the origin for each test; Dispose sets the platform back to Android because
 * the webcam theory changes it. Each EditorScene.Fingers call holds the given fingers for one
 * frame, so a loop of calls is a drag or pinch over that many frames.
 */
using Lean.Touch;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CameraTests : EngineTest
{
    Camera m_Cam;

    public CameraTests()
    {
        LeanTouch.Fingers.Clear();
        EngineLoop.Step();
        m_Cam = new GameObject("Main Camera", typeof(Camera)) { tag = "MainCamera" }.GetComponent<Camera>();
    }

    public override void Dispose()
    {
        Application.platform = RuntimePlatform.Android;
        base.Dispose();
    }

    /// <summary>
    /// Euler x comes back between 0 and 360, so angles above 180 are shifted down: 350 reads as
    /// -10, which lets the pitch limits be checked as a signed range.
    /// </summary>
    static float Pitch(Transform t) { float x = t.localEulerAngles.x; return x > 180 ? x - 360 : x; }

    [Fact]
    public void OneFingerOrbitsTheOriginWithinThePitchLimitsAndTwoZoomWithin5To15()
    {
        m_Cam.transform.position = new Vector3(0, 0, -10);
        new GameObject("Ctl").AddComponent<CameraCtl>();
        EditorScene.Fingers(new Vector2(500, 900));
        EditorScene.Fingers(new Vector2(560, 900));
        // 60 pixels at 10 degrees per pixel-second over a 1/30 s frame: 20 degrees about up.
        Assert.True(Quaternion.AngleAxis(20, Vector3.up) == m_Cam.transform.rotation);
        Assert.Equal(10f, m_Cam.transform.position.magnitude, 3);
        // Thirty frames of 30-pixel upward moves would turn far past any limit; the pitch must
        // stop between 35 and 38 degrees.
        for (int i = 1; i <= 30; i++) EditorScene.Fingers(new Vector2(560, 900 - 30 * i));
        Assert.InRange(Pitch(m_Cam.transform), 35f, 38f);
        // Dragging the other way stops between -13 and -10, and the distance to the origin stays
        // 10.
        for (int i = 1; i <= 30; i++) EditorScene.Fingers(new Vector2(560, 30 * i));
        Assert.InRange(Pitch(m_Cam.transform), -13f, -10f);
        Assert.Equal(10f, m_Cam.transform.position.magnitude, 3);
        EditorScene.Lift();

        // Spreading zooms in down to 5; closing zooms out up to 15, even from just inside it.
        for (int i = 0; i < 20; i++) EditorScene.Fingers(new Vector2(500 - 20 * i, 900), new Vector2(600 + 20 * i, 900));
        Assert.Equal(5f, m_Cam.transform.position.magnitude, 3);
        EditorScene.Lift();
        // 14.9 lies just inside the far limit; the next closing step would overshoot it, so the
        // result is clamped to 15.
        m_Cam.transform.position = m_Cam.transform.position.normalized * 14.9f;
        EditorScene.Fingers(new Vector2(300, 900), new Vector2(800, 900));
        EditorScene.Fingers(new Vector2(400, 900), new Vector2(700, 900));
        Assert.Equal(15f, m_Cam.transform.position.magnitude, 3);
        EditorScene.Lift();
    }

    [Theory]
    [InlineData(RuntimePlatform.Android)]
    [InlineData(RuntimePlatform.WindowsEditor)]
    public void TheWebcamBackdropFillsTheViewFromItsFirstFrameAndChangeCamSwapsLens(RuntimePlatform platform)
    {
        Application.platform = platform;
        CamShot shot = new GameObject("CamShot").AddComponent<CamShot>();
        Transform panel = m_Cam.transform.Find("Plane");
        // panel is looked up again inside the check because the Plane child may not exist yet when
        // the test starts.
        Assert.True(EngineLoop.RunUntil(() => (panel = m_Cam.transform.Find("Plane")) != null && panel.gameObject.activeSelf));
        EngineLoop.Run(5);
        WebCamTexture back = shot.Texture();
        Assert.True(back.isPlaying);
        Assert.Same(back, panel.GetComponent<MeshRenderer>().material.mainTexture);
        // The 10-unit plane spans the view's height at its depth (portrait: its width stands upright).
        float viewHeight = 2 * panel.localPosition.z * Mathf.Tan(30 * Mathf.Deg2Rad);
        Assert.Equal(viewHeight, 10 * (platform == RuntimePlatform.Android ? panel.localScale.x : panel.localScale.z), 1);
        // The plane keeps the shape of the delivered image, not that of the size before its first frame.
        Assert.Equal((float)back.width / back.height, panel.localScale.x / panel.localScale.z, 3);

        // Switching lens stops the old texture, replaces the plane rather than adding a second
        // one, and marks the front camera.
        shot.ChangeCam();
        Assert.True(EngineLoop.RunUntil(() => shot.Texture() != null && m_Cam.transform.Find("Plane").gameObject.activeSelf));
        Assert.False(back.isPlaying);
        Assert.Equal(1, m_Cam.transform.childCount);
        Assert.True(shot.m_IsFront);
    }

    [Fact]
    public void PackagingsScreenshotDestroysItsScreenSizedTexture()
    {
        EditorScene s = EditorScene.Create("7");
        Assert.True(s.WaitLoaded());
        s.UI.ShowFengzhuang("10");
        s.UI.OnClick_Fengzhuang();
        s.UI.Text_input.text = "My box";
        s.UI.OnClick_ConfirmFengzhuang();
        Assert.Contains(AndroidHost.Calls, c => c.Event == "UploadImage");
        EngineLoop.Step();
        // One frame after the screenshot, no Texture2D of screen size is left.
        Assert.DoesNotContain(Resources.FindObjectsOfTypeAll<Texture2D>(), t => t.width == Screen.width && t.height == Screen.height);
    }

    [Theory]
    [InlineData(false, 7.817f, 11.547f)]
    [InlineData(true, 6.769f, 10f)]
    public void CanvasAdjustCentresTheCanvasAndCoversTheView(bool orthographic, float width, float height)
    {
        m_Cam.orthographic = orthographic;
        var canvas = new GameObject("Canvas", typeof(RectTransform)).AddComponent<CanvasAdjust>();
        canvas.transform.position = new Vector3(2, 1, 10);
        EngineLoop.Step();
        // Moved onto the camera's axis at its own depth.
        Assert.Equal(new Vector3(0, 0, 10), canvas.transform.position);
        Vector2 size = canvas.GetComponent<RectTransform>().sizeDelta;
        // Perspective at depth 10: the height is 2 × 10 × tan 30° = 11.547 and the width is 11.547
        // × aspect = 7.817. Orthographic: the height is twice the default size 5, so 10, and the
        // width is 6.769, the same 0.677 aspect.
        Assert.Equal(width, size.x, 2);
        Assert.Equal(height, size.y, 2);
    }

    [Fact]
    public void SoundStartsSilentAndTheSliderSetsTheVolume()
    {
        SoundMG sound = new GameObject("Sound", typeof(AudioSource)).AddComponent<SoundMG>();
        // The volume is zero before the slider is ever touched.
        Assert.Equal(0f, sound.m_Audio.volume);
        Slider slider = new GameObject("Slider", typeof(Slider)).GetComponent<Slider>();
        slider.onValueChanged.AddListener(sound.OnChangeValue);
        slider.value = 0.6f;
        Assert.Equal(0.6f, sound.GetComponent<AudioSource>().volume);
    }
}
