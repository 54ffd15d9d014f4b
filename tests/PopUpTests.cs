/*
 * Exercises the pop-up helper's three panels (loading, confirm dialog and timed tip) through
 * PopUpUtil.Ins, then inspects the objects it places under the one canvas found by name. Each test
 * drives the helper, reads child Text components through TextAt, and advances frames with
 * EngineLoop so animation and timers can run. The tests rely on panels being created once and
 * reused, so a Transform looked up before a hide is still valid after the next show.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class PopUpTests : EngineTest
{
    /// <summary>
    /// Looked up by name on every use, so reading it before any show or init call throws, because
    /// GameObject.Find returns null.
    /// </summary>
    static Transform Canvas { get { return GameObject.Find("PopCanvas").transform; } }
    static string TextAt(Transform t, string path) { return t.Find(path).GetComponent<Text>().text; }

    [Fact]
    public void LoadingIsOneReusedPanelUnderOneCanvas()
    {
        PopUpUtil.Ins.ShowLoadingByDesc("Saving");
        Transform loading = Canvas.Find("Loading");
        Assert.True(loading.gameObject.activeSelf);
        Assert.Equal("Saving", TextAt(loading, "LoadingDesc"));

        PopUpUtil.Ins.HideLoading();
        Assert.False(loading.gameObject.activeSelf);
        PopUpUtil.Ins.ShowLoading();
        EngineLoop.Run(3);

        // After a hide and a second show there is still one loader component and one canvas, so
        // the panel was reused, not created again.
        Assert.Single(Object.FindObjectsOfType<LoadingLogic>());
        Assert.Single(Object.FindObjectsOfType<Transform>(), t => t.name == "PopCanvas");
        Assert.Same(loading, Canvas.Find("Loading"));
        Assert.True(loading.gameObject.activeSelf);
        // The plain ShowLoading clears the description left by ShowLoadingByDesc, so the label
        // reads empty.
        Assert.Equal("", TextAt(loading, "LoadingDesc"));
        // After three frames the icon has turned away from zero about z, which shows the spinner
        // animates while it is visible.
        Assert.NotEqual(0f, loading.Find("LoadingIcon").localEulerAngles.z);
    }

    [Fact]
    public void ConfirmShowsItsTextsAndEachButtonHidesItAndRunsItsHandler()
    {
        string ran = "";
        PopUpUtil.Ins.InitConfirm("Buy", "Buy 2 parts?", "Yes", "No", () => ran += "ok", () => ran += "cancel");
        Transform win = Canvas.Find("ConfirmWindow");
        Assert.False(win.gameObject.activeSelf);
        PopUpUtil.Ins.ShowConfirm();
        Assert.True(win.gameObject.activeSelf);
        Assert.Equal(new[] { "Buy", "Buy 2 parts?", "Yes", "No" }, new[] { "Title", "Msg", "Confirm/Title", "Cancel/Title" }.Select(p => TextAt(win, p)));

        // An open dialog keeps its texts and handlers when initialised again.
        PopUpUtil.Ins.SetCancelFouce();
        // Each button has a Selected and an Unselect child that are switched opposite to each
        // other; cancel focus turns on Cancel's selected state and Confirm's unselected state.
        Assert.Equal(new[] { false, true, true, false }, new[] { "Confirm/Selected", "Confirm/Unselect", "Cancel/Selected", "Cancel/Unselect" }.Select(p => win.Find(p).gameObject.activeSelf));
        win.GetComponent<ConfirmCtrl>().Init("Other", "", "", "");
        Assert.Equal("Buy", TextAt(win, "Title"));
        // Cancel runs only the cancel handler and hides the window; ran collects handler output in
        // call order.
        win.GetComponent<ConfirmCtrl>().Cancel();
        Assert.Equal("cancel", ran);
        Assert.False(win.gameObject.activeSelf);

        // A fresh init with no cancel handler moves focus back to Confirm, as the next line
        // checks.
        PopUpUtil.Ins.InitConfirm("Save", "Save it?", "Save", "Back", () => ran += ",ok");
        Assert.True(win.Find("Confirm/Selected").gameObject.activeSelf);
        PopUpUtil.Ins.ShowConfirm();
        win.GetComponent<ConfirmCtrl>().Confirm();
        // The earlier entry is kept and only ",ok" is appended, so the new confirm handler
        // replaced the first and the old one did not run.
        Assert.Equal("cancel,ok", ran);
        Assert.Equal("Save", TextAt(win, "Title"));
        Assert.False(win.gameObject.activeSelf);
    }

    [Fact]
    public void TipShowsAndHidesItselfAfterItsTime()
    {
        // InitTipWindow only fills the tip; it stays hidden until ShowTip.
        PopUpUtil.Ins.InitTipWindow("Saved", 1f);
        Transform tip = Canvas.Find("TipInfoWindow");
        Assert.False(tip.gameObject.activeSelf);
        PopUpUtil.Ins.ShowTip();
        Assert.True(tip.gameObject.activeSelf);
        // Twenty steps of 0.1 seconds make 2 seconds, past the 1-second lifetime.
        EngineLoop.Run(20, 0.1f);
        Assert.False(tip.gameObject.activeSelf);

        // Shown again while visible, the timer restarts.
        PopUpUtil.Ins.ShowTipWindow("Bought", 2f);
        EngineLoop.Run(15, 0.1f);
        PopUpUtil.Ins.ShowTip();
        // Trace: shown at 0 s for 2 s, ShowTip at 1.5 s restarts it to end at 3.5 s; at 3.0 s it
        // is still visible, and after 10 more steps (4.0 s) it is gone.
        EngineLoop.Run(15, 0.1f);
        Assert.True(tip.gameObject.activeSelf);
        Assert.Equal("Bought", TextAt(tip, "Content"));
        EngineLoop.Run(10, 0.1f);
        Assert.False(tip.gameObject.activeSelf);
    }
}
