using System.Collections;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// One clip on its object, loaded by config file name, URL or local path, and played by the
/// AudioSource it adds. Each load raises onFinish or onFailed once.
/// </summary>
public class AudioUtil : MonoBehaviour
{
    public delegate void OnFinishHandler();
    public delegate void OnFailedHandler();
    public event OnFinishHandler onFinish;
    public event OnFailedHandler onFailed;

    private AudioSource m_Source;
    /// <summary>
    /// Whether the clip plays once it arrives: the load sets it, Play sets it and Stop clears it.
    /// </summary>
    private bool m_PlayWhenLoaded;

    private void Awake()
    {
        m_Source = gameObject.AddComponent<AudioSource>();
    }

    public void LoadAudioByName(string fileName, float volume, bool playWhenLoaded)
    {
        Load(AppConfig.AudioUrlPrefix + fileName, volume, playWhenLoaded);
    }

    public void LoadRecordByUrl(string url, float volume, bool play)
    {
        Load(url, volume, play);
    }

    public void LoadRecordByPath(string path, float volume, bool play)
    {
        Load("file://" + path, volume, play);
    }

    private void Load(string url, float volume, bool play)
    {
        // A new load replaces one still on its way, so an older clip cannot arrive after it.
        StopAllCoroutines();
        m_Source.volume = volume;
        m_PlayWhenLoaded = play;
        StartCoroutine(LoadClip(url));
    }

    private IEnumerator LoadClip(string url)
    {
        using (UnityWebRequest request = UnityWebRequestMultimedia.GetAudioClip(url, AudioType.UNKNOWN))
        {
            yield return request.SendWebRequest();

            if (request.result != UnityWebRequest.Result.Success)
            {
                TraceLog.Instance.Log("[AudioUtil] LoadClip " + url + " " + request.error, LogLevel.Error);
                onFailed?.Invoke();
                yield break;
            }

            m_Source.clip = DownloadHandlerAudioClip.GetContent(request);
            if (m_PlayWhenLoaded)
            {
                m_Source.Play();
            }
            onFinish?.Invoke();
        }
    }

    public void SetLoop(bool loop)
    {
        m_Source.loop = loop;
    }

    public void SetVolumn(float volume)
    {
        m_Source.volume = volume;
    }

    public void Play()
    {
        m_PlayWhenLoaded = true;
        m_Source.Play();
    }

    public void Stop()
    {
        m_PlayWhenLoaded = false;
        m_Source.Stop();
    }

    public bool IsPlaying()
    {
        return m_Source.isPlaying;
    }
}
