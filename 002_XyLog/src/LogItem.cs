using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// One row of the log list: one line of text in its level's colour on a button whose image
/// alternates shade by row. Tapping it hands SelectFunc the 0-based index of the entry it shows.
/// </summary>
public class LogItem : LogScrollViewItem
{
    public delegate void OnSelect(int _iDataIndex);
    public OnSelect SelectFunc = null;

    public Text TextLog = null;
    public Button BtnSelect = null;

    void Awake()
    {
        BtnSelect.onClick.AddListener(() => { if (null != SelectFunc) SelectFunc(DataIndex - 1); });
    }

    public void Set(string _Log, string _Level, string _Tag, string _Time, bool _IsOdd)
    {
        TextLog.text = "<Color=" + LogUtil.Leve2Color(_Level) + ">[" + _Time + "][" + _Tag + "] " + _Log + "</Color>";
        BtnSelect.image.color = _IsOdd ? new Color(0.235f, 0.235f, 0.235f) : new Color(0.2f, 0.2f, 0.2f);
    }
}
