/*
 * Drives a two-button confirmation dialog: Init fills its texts, stores the confirm and cancel
 * callbacks and highlights confirm, and Show reveals it. Confirm or Cancel hide it and run the
 * matching callback. The focus methods swap which of each button's selected and unselected objects
 * is active.
 */
using UnityEngine;
using UnityEngine.UI;

public class ConfirmCtrl : MonoBehaviour
{
    public Text m_Title;
    public Text m_Msg;
    public Text m_Confirm_Title;
    public Text m_Cancel_Title;

    public GameObject m_Confirm_Selected;
    public GameObject m_Cancel_Selected;
    public GameObject m_Confirm_Unselect;
    public GameObject m_Cancel_Unselect;

    private OnConfirmHandler m_OnConfirm;
    private OnCancelHandler m_OnCancel;

    public void Init(string title, string msg, string confirmTitle, string cancelTitle, OnConfirmHandler onConfirm = null, OnCancelHandler onCancel = null)
    {
        // While the dialog is showing, a second Init is ignored, so the visible texts and
        // callbacks stay as they are; Init never shows the dialog itself.
        if (gameObject.activeSelf)
        {
            return;
        }
        m_Title.text = title;
        m_Msg.text = msg;
        m_Confirm_Title.text = confirmTitle;
        m_Cancel_Title.text = cancelTitle;
        m_OnConfirm = onConfirm;
        m_OnCancel = onCancel;
        SetConfimFoucs();
    }

    public void Confirm()
    {
        // Hiding before the callback runs leaves the dialog inactive, so the callback can Init and
        // Show it again.
        gameObject.SetActive(false);
        m_OnConfirm?.Invoke();
    }

    public void Cancel()
    {
        gameObject.SetActive(false);
        m_OnCancel?.Invoke();
    }

    public void SetConfimFoucs()
    {
        m_Confirm_Selected.SetActive(true);
        m_Confirm_Unselect.SetActive(false);
        m_Cancel_Selected.SetActive(false);
        m_Cancel_Unselect.SetActive(true);
    }

    public void SetCancelFoucs()
    {
        m_Confirm_Selected.SetActive(false);
        m_Confirm_Unselect.SetActive(true);
        m_Cancel_Selected.SetActive(true);
        m_Cancel_Unselect.SetActive(false);
    }

    public void Show()
    {
        gameObject.SetActive(true);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
