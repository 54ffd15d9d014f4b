/*
 * Shows a text tip that hides itself after a delay, five seconds unless another time is given;
 * Init sets the text and time but leaves the tip hidden.
 */
using UnityEngine;
using UnityEngine.UI;

public class TipInfoCtrl : MonoBehaviour
{
    public Text m_Content;

    private float m_ExistTime = 5f;

    public void Init(string content, float existTime = 5f)
    {
        m_Content.text = content;
        m_ExistTime = existTime;
        gameObject.SetActive(false);
    }

    public void SetTipContent(string content)
    {
        m_Content.text = content;
    }

    public void SetExistTime(float existTime)
    {
        m_ExistTime = existTime;
    }

    public void Show()
    {
        if (gameObject.activeSelf)
        {
            // Cancelling the pending Hide restarts the countdown, so calling Show on a visible tip
            // keeps it up for the full time again.
            CancelInvoke("Hide");
        }
        gameObject.SetActive(true);
        Invoke("Hide", m_ExistTime);
    }

    public void Show(string content, float existTime = 5f)
    {
        m_Content.text = content;
        m_ExistTime = existTime;
        Show();
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
