/*
 * A color picker panel that keeps one color in step across HSV sliders, a hex input field and a
 * preview image. SetInit opens the panel and loads a color into all the controls. Slider changes
 * rebuild the color from HSV and apply it to the currently selected part through EditorMG, while
 * hex edits only update the panel. The same component also cycles a four-state scale mode, stored
 * in the shared Data singleton, and shows only the button that matches it.
 */
using Framework;
using UnityEngine;
using UnityEngine.UI;

public class MBChangeColor : MonoBehaviour
{

    public Color color = Color.white;
    public GameObject[] Change_Btn = new GameObject[4];
    public GameObject change;
    public Slider _Sh;
    public Slider _Ss;
    public Image _Simage;
    public Slider _Sv;
    public InputField _Input;
    public Image _ShowImage;
    private float _h, _s, _v;
    public int Choose = 0;
    /// <summary>
    /// Indexed by Choose, so 0 is "A" and SetXYZ steps through A, X, Y, Z and back to A.
    /// </summary>
    private string[] XYZA = new string[] { "A", "X", "Y", "Z" };
    public void SetInit(Color _color)
    {
        change.SetActive(true);
        color = _color;
        Color.RGBToHSV(color, out _h, out _s, out _v);
        _Sh.value = _h;
        _Ss.value = _s;
        _Sv.value = _v;

        _Input.text = ColorUtility.ToHtmlStringRGB(color);
        _ShowImage.color = color;
        Choose = 0;
        SetBtn();
    }
    public void CloseChange()
    {
        Choose = 0;
        SetBtn();
        Change_Btn[0].SetActive(false);
        change.SetActive(false);
    }
    public void On_Change_H()
    {
        _h = _Sh.value;
        SetSlider();
    }
    public void On_Change_S()
    {
        _s = _Ss.value;
        SetSlider();
    }
    public void On_Change_V()
    {
        _v = _Sv.value;
        SetSlider();
    }

    public void On_Color_Edit()
    {
        // Normalizes the text while typing: "#ff8800" becomes "FF8800".
        string tempColor = _Input.text;
        tempColor = tempColor.Replace("#", "");
        tempColor = tempColor.ToUpper();
        _Input.text = tempColor;
    }
    public void On_Color_EditEnd()
    {
        string tempColor = _Input.text;
        tempColor = tempColor.Replace("#", "");
        tempColor = tempColor.ToUpper();
        // If parsing fails, color keeps its value; the text is then rewritten from color, so
        // input that cannot be parsed is replaced.
        if (ColorUtility.TryParseHtmlString("#" + tempColor, out Color typed))
        {
            color = typed;
        }
        _Input.text = ColorUtility.ToHtmlStringRGB(color);
        _ShowImage.color = color;
        Color.RGBToHSV(color, out _h, out _s, out _v);
        _Sh.value = _h;
        _Ss.value = _s;
        _Sv.value = _v;
    }

    void SetSlider()
    {
        color = Color.HSVToRGB(_h, _s, _v);
        // The hue bar shows the pure hue at full saturation with the current value; for example h
        // 0.5 and v 1 give cyan.
        _Simage.color = Color.HSVToRGB(_h, 1, _v);
        EditorMG.Self.SetPartColor(EditorMG.Self.CurrSelect, color);
        _Input.text = ColorUtility.ToHtmlStringRGB(color);
        _ShowImage.color = color;
    }

    public void SetXYZ(string xyz)
    {
        // Moves to the next mode; after 3 it wraps back to 0.
        Choose++;
        if(Choose == 4)
        {
            Choose = 0;
        }
        SetBtn();
    }
    private void SetBtn()
    {
        Single<Data, NewCreator<Data>>.Ins.ScaleMode = XYZA[Choose];
        for (int i = 0; i < 4; i++)
        {
            Change_Btn[i].SetActive(false);
            if(i == Choose)
            {
                Change_Btn[i].SetActive(true);
            }
        }
    }
}
