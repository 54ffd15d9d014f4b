/*
 * Shows and hides three pop-ups (a loading spinner, a confirm window and a tip window) as children
 * of a canvas object named "PopCanvas". Every method looks the canvas up by name and instantiates
 * it from Resources if it is absent. It then looks up the panel by its child name. ShowLoading,
 * ShowLoadingByDesc, InitConfirm, InitTipWindow and ShowTipWindow build a missing panel from its
 * prefab. HideLoading and the confirm and tip show, hide and focus methods do nothing when the
 * panel is missing. So InitConfirm must run before ShowConfirm, and InitTipWindow before ShowTip.
 */
using UnityEngine;
using UnityEngine.UI;


public class PopUpUtil : MonoBehaviour
{
    // The one PopUpUtil, kept on "MG" across scene loads, under both names the callers use.
    public static PopUpUtil Ins { get { return Framework.Single<PopUpUtil, Framework.ScriptMGCreator<PopUpUtil>>.Ins; } }
    public static PopUpUtil Instance { get { return Ins; } }

    /// <summary>
    /// Clears any earlier description, so a loading panel reused after ShowLoadingByDesc shows no
    /// stale text.
    /// </summary>
    public void ShowLoading()
    {
        GameObject canvasGo = GameObject.Find("PopCanvas");
        if (canvasGo == null)
        {
            canvasGo = Instantiate(Resources.Load<GameObject>("Prefabs/PopCanvas"));
            // Renaming matters: Instantiate names the copy "PopCanvas(Clone)", which
            // GameObject.Find("PopCanvas") would miss, and each call would create another canvas.
            canvasGo.name = "PopCanvas";//首先先检查有无canvas 没有的话实例化
        }
        Transform loadingTransform = canvasGo.transform.Find("Loading");
        GameObject loadingGO;
        // A Transform tests false when null or destroyed, so a destroyed panel is rebuilt too.
        if (!loadingTransform)
        {
            loadingGO  = Instantiate(Resources.Load<GameObject>("Prefabs/Loading"));
            loadingGO.name = "Loading";//检查有无pop面板，没有就创建
            loadingTransform = loadingGO.transform;
            // Passing false keeps the prefab's local layout relative to the canvas instead of
            // preserving its world position.
            loadingTransform.SetParent(canvasGo.transform, false);
        }
        else
        {
            loadingGO = loadingTransform.gameObject;
        }
        loadingGO.GetComponent<LoadingLogic>().SetLoadingDesc("");
        // The last sibling is drawn last, so the spinner covers any other pop-up already under the
        // canvas.
        loadingTransform.SetAsLastSibling();
        loadingGO.SetActive(true);
        
    }

    /// <summary>
    /// Same lookup and creation as ShowLoading, but sets the given text.
    /// </summary>
    public void ShowLoadingByDesc( string desc )
    {
        GameObject canvasGo = GameObject.Find("PopCanvas");
        if (canvasGo == null)
        {
            canvasGo = Instantiate(Resources.Load<GameObject>("Prefabs/PopCanvas"));
            canvasGo.name = "PopCanvas";//首先先检查有无canvas 没有的话实例化
        }
        Transform loadingTransform = canvasGo.transform.Find("Loading");
        GameObject loadingGO;
        if (!loadingTransform)
        {
            loadingGO = Instantiate(Resources.Load<GameObject>("Prefabs/Loading"));
            loadingGO.name = "Loading";//检查有无pop面板，没有就创建
            loadingTransform = loadingGO.transform;
            loadingTransform.SetParent(canvasGo.transform, false);
        }
        else
        {
            loadingGO = loadingTransform.gameObject;
        }
        loadingGO.GetComponent<LoadingLogic>().SetLoadingDesc( desc );
        loadingTransform.SetAsLastSibling();
        loadingGO.SetActive(true);
    }

    /// <summary>
    /// Even hiding creates the canvas when it is missing, but never creates the loading panel.
    /// </summary>
    public void HideLoading()
    {
        GameObject canvasGo = GameObject.Find("PopCanvas");
        if (canvasGo == null)
        {
            canvasGo = Instantiate(Resources.Load<GameObject>("Prefabs/PopCanvas"));
            canvasGo.name = "PopCanvas";//先检查有无canvas 没有的话实例化
        }
        Transform loadingTransform = canvasGo.transform.Find("Loading");
        if (loadingTransform)
        {
            loadingTransform.gameObject.SetActive(false);//检查有无pop面板，没有直接退出
        }
    }

    /// <summary>
    /// Only configures the window; ShowConfirm displays it. Hide runs first, so a window still open
    /// from an earlier call is closed while its texts and handlers are replaced.
    /// </summary>
    public void InitConfirm(string title,
        string msg,
        string confirmTitle,
        string cancelTitle, 
        OnConfirmHandler onConfirm = null,
        OnCancelHandler onCancel = null)
    {
        GameObject canvasGo = GameObject.Find("PopCanvas");
        if (canvasGo == null)
        {
            canvasGo = Instantiate(Resources.Load<GameObject>("Prefabs/PopCanvas"));
            canvasGo.name = "PopCanvas";//首先先检查有无canvas 没有的话实例化
        }
        Transform confirmWinTransform = canvasGo.transform.Find("ConfirmWindow");
        GameObject confirmWinGO;
        if (!confirmWinTransform)
        {
            confirmWinGO = Instantiate(Resources.Load<GameObject>("Prefabs/ConfirmWindow"));
            confirmWinGO.name = "ConfirmWindow";//检查有无pop面板
            confirmWinTransform = confirmWinGO.transform;
            confirmWinTransform.SetParent(canvasGo.transform, false);
        }
        else
        {
            confirmWinGO = confirmWinTransform.gameObject;
        }
        ConfirmCtrl ctrl = confirmWinGO.GetComponent<ConfirmCtrl>();
        ctrl.Hide();
        ctrl.Init(title,
            msg, confirmTitle, cancelTitle,
            onConfirm,
            onCancel);
    }

    /// <summary>
    /// Raises the window above other pop-ups before showing it; does nothing if InitConfirm never
    /// created it.
    /// </summary>
    public void ShowConfirm()
    {
        GameObject canvasGo = GameObject.Find("PopCanvas");
        if (canvasGo == null)
        {
            canvasGo = Instantiate(Resources.Load<GameObject>("Prefabs/PopCanvas"));
            canvasGo.name = "PopCanvas";//先检查有无canvas 没有的话实例化
        }
        Transform confirmWinTransform = canvasGo.transform.Find("ConfirmWindow");
        if (confirmWinTransform)
        {
            ConfirmCtrl ctrl = confirmWinTransform.gameObject.GetComponent<ConfirmCtrl>();
            confirmWinTransform.SetAsLastSibling();
            ctrl.Show();
        } 
    }

    /// <summary>
    /// Does nothing when no confirm window exists.
    /// </summary>
    public void HideConfirm()
    {
        GameObject canvasGo = GameObject.Find("PopCanvas");
        if (canvasGo == null)
        {
            canvasGo = Instantiate(Resources.Load<GameObject>("Prefabs/PopCanvas"));
            canvasGo.name = "PopCanvas";//先检查有无canvas 没有的话实例化
        }
        Transform confirmWinTransform = canvasGo.transform.Find("ConfirmWindow");
        if (confirmWinTransform)
        {
            confirmWinTransform.gameObject.GetComponent<ConfirmCtrl>().Hide();
        }
    }

    /// <summary>
    /// Forwards focus to ConfirmCtrl; does nothing when no confirm window exists.
    /// </summary>
    public void SetConfirmFouce()
    {
        GameObject canvasGo = GameObject.Find("PopCanvas");
        if (canvasGo == null)
        {
            canvasGo = Instantiate(Resources.Load<GameObject>("Prefabs/PopCanvas"));
            canvasGo.name = "PopCanvas";//先检查有无canvas 没有的话实例化
        }
        Transform confirmWinTransform = canvasGo.transform.Find("ConfirmWindow");
        if (confirmWinTransform)
        {
            confirmWinTransform.gameObject.GetComponent<ConfirmCtrl>().SetConfimFoucs();
        }
    }

    /// <summary>
    /// The cancel-side counterpart of SetConfirmFouce, with the same no-op when the window is
    /// missing.
    /// </summary>
    public void SetCancelFouce()
    {
        GameObject canvasGo = GameObject.Find("PopCanvas");
        if (canvasGo == null)
        {
            canvasGo = Instantiate(Resources.Load<GameObject>("Prefabs/PopCanvas"));
            canvasGo.name = "PopCanvas";//先检查有无canvas 没有的话实例化
        }
        Transform confirmWinTransform = canvasGo.transform.Find("ConfirmWindow");
        if (confirmWinTransform)
        {
            confirmWinTransform.gameObject.GetComponent<ConfirmCtrl>().SetCancelFoucs();
        }
    }

    /// <summary>
    /// Creates the tip panel if needed and passes the message and existTime (default 5) to
    /// TipInfoCtrl.Init without showing it; ShowTip displays it.
    /// </summary>
    public void InitTipWindow(string msg, float existTime = 5.0f)
    {
        GameObject canvasGo = GameObject.Find("PopCanvas");
        if (canvasGo == null)
        {
            canvasGo = Instantiate(Resources.Load<GameObject>("Prefabs/PopCanvas"));
            canvasGo.name = "PopCanvas";//首先先检查有无canvas 没有的话实例化
        }
        Transform tipTransform = canvasGo.transform.Find("TipInfoWindow");
        GameObject tipGo;
        if (!tipTransform)
        {
            tipGo = Instantiate(Resources.Load<GameObject>("Prefabs/TipInfoWindow"));
            tipGo.name = "TipInfoWindow";//检查有无pop面板
            tipTransform = tipGo.transform;
            tipTransform.SetParent(canvasGo.transform, false);
        }
        else
        {
            tipGo = tipTransform.gameObject;
        }
        tipGo.GetComponent<TipInfoCtrl>().Init(msg, existTime);
    }

    /// <summary>
    /// Unlike ShowTipWindow, this moves the tip to the last sibling first, so it is drawn above the
    /// other pop-ups.
    /// </summary>
    public void ShowTip()
    { 
        GameObject canvasGo = GameObject.Find("PopCanvas");
        if (canvasGo == null)
        {
            canvasGo = Instantiate(Resources.Load<GameObject>("Prefabs/PopCanvas"));
            canvasGo.name = "PopCanvas";//先检查有无canvas 没有的话实例化
        }
        Transform tipTransform = canvasGo.transform.Find("TipInfoWindow");
        if (tipTransform)
        {
            TipInfoCtrl ctrl = tipTransform.gameObject.GetComponent<TipInfoCtrl>();
            tipTransform.SetAsLastSibling();
            ctrl.Show();
        }
    }

    /// <summary>
    /// Creates and shows in one step, without changing sibling order, so a loading or confirm panel
    /// placed later under the canvas draws over it.
    /// </summary>
    public void ShowTipWindow(string msg, float existTime = 5.0f)
    {
        GameObject canvasGo = GameObject.Find("PopCanvas");
        if (canvasGo == null)
        {
            canvasGo = Instantiate(Resources.Load<GameObject>("Prefabs/PopCanvas"));
            canvasGo.name = "PopCanvas";//首先先检查有无canvas 没有的话实例化
        }
        Transform tipTransform = canvasGo.transform.Find("TipInfoWindow");
        GameObject tipGo;
        if (!tipTransform)
        {
            tipGo = Instantiate(Resources.Load<GameObject>("Prefabs/TipInfoWindow"));
            tipGo.name = "TipInfoWindow";//检查有无pop面板
            tipTransform = tipGo.transform;
            tipTransform.SetParent(canvasGo.transform, false);
        }
        else
        {
            tipGo = tipTransform.gameObject;
        }
        tipGo.GetComponent<TipInfoCtrl>().Show(msg, existTime);
    }


}
