using UnityEngine;

/// <summary>
/// One clip on its object, loaded by config file name, URL or local path. Only the members the
/// callers use are declared here; loading and playing come with the viewer's work.
/// </summary>
public class AudioUtil : MonoBehaviour
{
    public delegate void OnFinishHandler();
    public delegate void OnFailedHandler();
    public event OnFinishHandler onFinish;
    public event OnFailedHandler onFailed;

    public void LoadAudioByName(string fileName, float volume, bool playWhenLoaded)
    {
    }

    public void LoadRecordByUrl(string url, float volume, bool play)
    {
    }

    public void LoadRecordByPath(string path, float volume, bool play)
    {
    }

    public void SetLoop(bool loop)
    {
    }

    public void SetVolumn(float volume)
    {
    }

    public void Play()
    {
    }

    public void Stop()
    {
    }

    public bool IsPlaying()
    {
        return false;
    }
}
