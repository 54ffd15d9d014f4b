/*
 * A panel for choosing a scene's sound source: background music, a mix of sound effects, a
 * recording, or none. The choice is kept in EditorMG.Self._used_Music.Sort. initPanel builds list
 * items from the audio configs. The toggles change the sort and preview it once, while the
 * editor's play and stop events replay it looping or stop everything. Players are AudioUtil
 * components made on demand under the scene's "Music" object and kept in EditorMG fields, so they
 * outlive the panel. A device recording is stored as RecordPathHeader plus a local path, and
 * UploadRecode turns it into a URL before running a completion action.
 */
using Framework;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class MBUIAudio : MonoBehaviour
{
    private static MBUIAudio self;
    /// <summary>
    /// Returns the instance set in Awake; until then it searches the scene for one.
    /// </summary>
    public static MBUIAudio Self
    {
        get
        {
            if (null == self)
                self = FindObjectOfType(typeof(MBUIAudio)) as MBUIAudio;
            return self;
        }
    }
    public ScrollRect _BGM_View;
    public ScrollRect _Audio_View;
    public Transform toggle_group;
    /// <summary>
    /// Static hook raised after the selection changes, from Show, OnToggle and OnClickBGM, so other
    /// views can refresh.
    /// </summary>
    public static UpdateAudio _g_updateAudio;
    Dictionary<string, AudioItem> BGM_Dict = new Dictionary<string, AudioItem>();
    Dictionary<string, AudioItem> Audio_Dict = new Dictionary<string, AudioItem>();
    private bool isInit;

    /// <summary>
    /// Marks Record values that are local file paths rather than URLs; it is added when a recording
    /// finishes and removed before loading or uploading.
    /// </summary>
    public const string RecordPathHeader = "==!==";
    private void Awake()
    {
        self = this;
        // The panel starts hidden but stays subscribed to the editor's play and stop events until
        // OnDestroy, so it reacts while hidden.
        gameObject.SetActive(false);
        EditorMG._g_Play += OnPlay;
        EditorMG._g_Stop += OnStop;
    }

    private void OnDestroy()
    {
        EditorMG._g_Play -= OnPlay;
        EditorMG._g_Stop -= OnStop;
    }
    void Start()
    {

    }

    void OnPlay()
    {
        PlaySort(true);
    }

    void OnStop()
    {
        StopAll();
    }

    public void Show()
    {
        string sort = EditorMG.Self._used_Music.Sort;
        gameObject.SetActive(true);
        // Turns on the toggle that matches the stored sort; a sort other than the four listed
        // changes no toggle.
        switch (sort)
        {
            case "BGM":
                toggle_group.Find("BGM").GetComponent<Toggle>().isOn = true;
                break;
            case "MixAudios":
                toggle_group.Find("MixAudios").GetComponent<Toggle>().isOn = true;
                break;
            case "Record":
                toggle_group.Find("Record").GetComponent<Toggle>().isOn = true;
                break;
            case "":
                toggle_group.Find("none").GetComponent<Toggle>().isOn = true;
                break;
        }
        if (_g_updateAudio != null)
            _g_updateAudio();
    }

    /// <summary>
    /// 初始化
    /// </summary>
    public void initPanel()
    {
        List<AudioConfig> bgmlist = Controller.Ins.AudioConfigCtl.GetListBySort("BGM");
        List<AudioConfig> audiolist = Controller.Ins.AudioConfigCtl.GetListBySort("Audio");
        // Items are keyed by config ID, so a repeated ID still adds a second row but the
        // dictionary keeps only the last one.
        for (int i = 0; i < bgmlist.Count; i++)
        {
            GameObject _item = Instantiate(Resources.Load("Prefabs/bgmItem") as GameObject);
            _item.name = "a_Item_" + bgmlist[i].Sort + "_" + bgmlist[i].ID;
            _item.transform.SetParent(_BGM_View.content.transform, false);
            AudioItem ai = _item.AddComponent<AudioItem>();
            ai.SetItem(bgmlist[i]);
            BGM_Dict[bgmlist[i].ID] = ai;
        }
        for (int i = 0; i < audiolist.Count; i++)
        {
            GameObject _item = Instantiate(Resources.Load("Prefabs/audioItem") as GameObject);
            _item.name = "a_Item_" + audiolist[i].Sort + "_" + audiolist[i].ID;
            _item.transform.SetParent(_Audio_View.content.transform, false);
            AudioItem ai = _item.AddComponent<AudioItem>();
            ai.SetItem(audiolist[i]);
            Audio_Dict[audiolist[i].ID] = ai;
        }
        isInit = true;
    }

    public void SetPanel()
    {

    }

    public void OnToggle(Toggle toggle)
    {
        if (toggle.isOn)
        {
            // The toggle's object name is used as the sort value, and "none" is stored as an empty
            // string.
            string sort = toggle.transform.name == "none" ? "" : toggle.transform.name;
            EditorMG.Self._used_Music.Sort = sort;
            if (_g_updateAudio != null)
                _g_updateAudio();
            // A toggle preview plays once; only the editor's play event passes true to loop.
            PlaySort(false);
        }
    }
    public void PlaySort(bool isloop)
    {
        // Everything is stopped first, so switching never leaves the old source playing, and an
        // empty sort ends in silence.
        StopAll();
        if (EditorMG.Self._used_Music.Sort == "Record")
        {
            Debug.LogWarning("切换到了录音");
            SetRecord(isloop);
        }
        else if (EditorMG.Self._used_Music.Sort == "BGM")
        {
            SetBGM(isloop);
        }
        else if (EditorMG.Self._used_Music.Sort == "MixAudios")
        {
            SetAllAudio(isloop);
        }
    }
    public void StopAll()
    {
        if (EditorMG.Self._used_BGM != null)
        {
            EditorMG.Self._used_BGM.Stop();
        }
        foreach (AudioUtil item in EditorMG.Self._used_Audio.Values)
        {
            item.Stop();
        }

        if (EditorMG.Self._used_Record != null)
        {
            EditorMG.Self._used_Record.Stop();
        }
    }

    public void OnClickBGM(AudioConfig _item)
    {
        EditorMG.Self._used_Music.BGM = _item.ID;
        CancelInvoke("StopBGM");
        SetBGM(false);
        // Each click previews the BGM for 5 seconds; the earlier timer is cancelled first, so
        // every click gets the full 5 seconds.
        Invoke("StopBGM", 5);
        if (_g_updateAudio != null)
            _g_updateAudio();

    }
    public void StopBGM()
    {
        if (EditorMG.Self._used_BGM != null)
        {
            EditorMG.Self._used_BGM.Stop();
        }
    }
    void SetBGM(bool isloop)
    {
        // The BGM player is made once under Music/BGM and then reused; if either object is
        // missing, no player is made and nothing plays.
        if (EditorMG.Self._used_BGM == null)
        {
            GameObject music = GameObject.Find("Music");
            if (music)
            {
                Transform _bgm = music.transform.Find("BGM");
                if (_bgm)
                {
                    GameObject _temo_bgm = new GameObject();
                    _temo_bgm.transform.SetParent(_bgm);
                    EditorMG.Self._used_BGM = _temo_bgm.AddComponent<AudioUtil>();
                }
            }
        }
        if (EditorMG.Self._used_BGM != null)
        {
            StopBGM();
            AudioConfig item = Controller.Ins.AudioConfigCtl.GetConfigByID(EditorMG.Self._used_Music.BGM);
            if (item != null)
            {
                EditorMG.Self._used_BGM.LoadAudioByName(item.FileName, 1, true);
                EditorMG.Self._used_BGM.SetLoop(isloop);
            }
        }
    }

    public void OnDragAudio(AudioConfig item, float v)
    {
        // Only sounds already in the current mix react to the volume slider; the new volume is
        // saved as text on the mix entry and applied right away.
        if (EditorMG.Self._used_Music_MixAudio_dict.ContainsKey(item.ID))
        {
            EditorMG.Self._used_Music_MixAudio_dict[item.ID].Volumn = v.ToString();
            SetAudio(item, v, false);
        }
    }

    public void SetAudio(AudioConfig item, float v, bool isloop)
    {
        if (!EditorMG.Self._used_Audio.ContainsKey(item.ID))
        {
            GameObject music = GameObject.Find("Music");
            if (music)
            {
                Transform _audio = music.transform.Find("Audio");
                if (_audio)
                {
                    GameObject _temp_audio = new GameObject(item.ID);
                    _temp_audio.transform.SetParent(_audio);
                    AudioUtil a = _temp_audio.AddComponent<AudioUtil>();
                    EditorMG.Self._used_Audio[item.ID] = a;
                }
            }
            else
            {
                PopUpUtil.Instance.ShowTipWindow(item.ToString() + "加载失败", 3);
                return;
            }
        }
        // A sound that is already playing only gets its new volume, so dragging does not restart
        // it; otherwise it is loaded and started.
        if (EditorMG.Self._used_Audio[item.ID].IsPlaying())
        {
            EditorMG.Self._used_Audio[item.ID].SetVolumn(v);
        }
        else
        {
            EditorMG.Self._used_Audio[item.ID].LoadAudioByName(item.FileName, v, true);
            EditorMG.Self._used_Audio[item.ID].SetLoop(isloop);
        }
    }

    public void SetAllAudio(bool isloop)
    {
        for (int i = 0; i < EditorMG.Self._used_Music.MixAudios.Count; i++)
        {
            string id = EditorMG.Self._used_Music.MixAudios[i].ID;
            // A volume that fails to parse leaves vv at 0, so that sound loads silent.
            float.TryParse(EditorMG.Self._used_Music.MixAudios[i].Volumn, out float vv);
            AudioConfig item = Controller.Ins.AudioConfigCtl.GetConfigByID(id);
            if (item != null)
            {
                SetAudio(item, vv, isloop);
            }
        }
    }

    public void SetRecord(bool isloop)
    {
        if (EditorMG.Self._used_Record == null)
        {
            GameObject music = GameObject.Find("Music");
            if (music)
            {
                Transform _bgm = music.transform.Find("Record");
                if (_bgm)
                {
                    GameObject _temo = new GameObject("RecordAudio");
                    _temo.transform.SetParent(_bgm);
                    EditorMG.Self._used_Record = _temo.AddComponent<AudioUtil>();
                }
            }
        }
        if (EditorMG.Self._used_Record == null)
        {
            PopUpUtil.Instance.ShowTipWindow("录音加载失败", 3);
            return;
        }
        // An empty Record string means no recording has been made or chosen yet.
        if (EditorMG.Self._used_Music.Record.Length < 1)
        {
            PopUpUtil.Instance.ShowTipWindow("录音加载失败", 3);
            return;
        }

        // Values that contain the header are loaded as local files; all others are loaded as URLs.
        if (EditorMG.Self._used_Music.Record.Contains(RecordPathHeader))
        {
            string path = EditorMG.Self._used_Music.Record.Replace(RecordPathHeader, "");
            EditorMG.Self._used_Record.LoadRecordByPath(path, 1, true);
        }
        else
        {
            EditorMG.Self._used_Record.LoadRecordByUrl(EditorMG.Self._used_Music.Record, 1, true);
        }
        EditorMG.Self._used_Record.SetLoop(isloop);
    }

    public void OnClickAddRecord()
    {
        // The recorder only opens while the Record sort is selected.
        if (EditorMG.Self._used_Music.Sort == "Record")
        {
          
            NativeBridge.CallRecorder(Application.persistentDataPath + "/record");
        }
    }

    public static void BackRecorderFin(string path)
    {
        // == != 代表此文件不在URL上
        EditorMG.Self._used_Music.Record = RecordPathHeader + path;
        // Plays the new recording once as a preview, without looping.
        self.SetRecord(false);
    }

    public void OnClickYes()
    {
        StopAll();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// The pending completion action for UploadRecode; it runs once and is then cleared.
    /// </summary>
    static System.Action action;
    public static void UploadRecode(System.Action act)
    {
        action = act;
        if (EditorMG.Self._used_Music.Sort == "Record")
        {
            if (EditorMG.Self._used_Music.Record.Contains(RecordPathHeader))
            {
                // A local recording is uploaded first, and the action waits until SetRecodeURL is
                // called, which replaces Record with the URL it is given.
                NativeBridge.UploadRecord(EditorMG.Self._used_Music.Record.Replace(RecordPathHeader, ""));
            }
            else
            {
                SetRecodeURL(EditorMG.Self._used_Music.Record);
            }
        }
        else
        {
            // If no recording is in use, the action runs at once.
            if (action != null)
                action();

            action = null;
        }
    }

    public static void SetRecodeURL(string url)
    {
        EditorMG.Self._used_Music.Record = url;
        if (action != null)
            action();

        action = null;
    }

    public void OnCLickClose()
    {
        StopAll();
        gameObject.SetActive(false);
    }
}
