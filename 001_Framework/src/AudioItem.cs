/*
 * Drives one row of the audio picker. A background-music row shows a highlight image when its ID
 * is the chosen BGM, and a mix-audio row carries a volume slider. SetItem must run first, because
 * it picks the row type from the config and caches the child widgets. Clicks and slider drags go
 * to MBUIAudio only while EditorMG's current music sort matches the row type. The row refreshes
 * itself whenever MBUIAudio raises _g_updateAudio, which it listens to only while enabled.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Framework;

public class AudioItem : MonoBehaviour, IPointerDownHandler
{
    private AudioConfig _item; //需要显示的item
    private int _type; //0bgm 1audio
    
    //-----bgm的item
    private Image bgm_bg; //选中,显示图片
    
    //-----音频的item
    private Slider slider;

    public void OnPointerDown(PointerEventData eventData)
    {
        //0bgm 1audio
        if(_type == 0)//bgm item
        {
            // Only a BGM other than the one in use is sent on, so clicking the chosen row again
            // does nothing.
            if(EditorMG.Self._used_Music.Sort == "BGM" && _item.ID != EditorMG.Self._used_Music.BGM)
            {
                MBUIAudio.Self.OnClickBGM(_item);
            }
        }
    }
    
    public void OnSliderChange(float v) //音频拖拽回调
    {
        if(_type == 1)
        {
            if(EditorMG.Self._used_Music.Sort == "MixAudios")
            {
                MBUIAudio.Self.OnDragAudio(_item, v);
            }
        }
    }
    
    private void OnEnable()
    {
        MBUIAudio._g_updateAudio += _updateAudio;
    }
    
    private void OnDisable()
    {
        MBUIAudio._g_updateAudio -= _updateAudio;
    }
    
    private void _updateAudio()
    {
        if(_type == 0)
        {
            bgm_bg.enabled = EditorMG.Self._used_Music.BGM == _item.ID;
        }
        else
        {
            if (EditorMG.Self._used_Music_MixAudio_dict.ContainsKey(_item.ID))
            {
                float sliderValue = 0;
                // An unparseable Volumn string leaves sliderValue at 0. Assigning slider.value
                // raises onValueChanged when the value changes, which routes back through
                // OnSliderChange.
                float.TryParse(EditorMG.Self._used_Music_MixAudio_dict[_item.ID].Volumn, out sliderValue);
                slider.value = sliderValue;
            }
            // Drags on the slider are accepted only while the music sort is MixAudios.
            slider.enabled = EditorMG.Self._used_Music.Sort == "MixAudios";
        }
    }

    public void SetItem(AudioConfig ac)
    {
        _item = ac;
        _type = _item.Sort == "BGM" ? 0 : 1;
        if(_type == 0)//BGM
        {
            // Rows rely on child 0 holding the Image (BGM) or the Slider (audio), and on child 1
            // holding the name Text.
            bgm_bg = transform.GetChild(0).gameObject.GetComponent<Image>();
            bgm_bg.enabled = false;
            transform.GetChild(1).gameObject.GetComponent<Text>().text = _item.Name;
            
        }
        else//音频
        {
            slider = transform.GetChild(0).gameObject.GetComponent<Slider>();
            transform.GetChild(1).gameObject.GetComponent<Text>().text = _item.Name;
            slider.onValueChanged.AddListener(OnSliderChange);
        }
    }

}
