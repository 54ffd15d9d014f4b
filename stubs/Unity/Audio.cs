// Stand-in for Unity's audio: AudioClip (a name and a length, no samples are played) and AudioSource
// (plain state: clip, volume, loop, playing, following the frame clock); a clip loaded over the web
// request (UnityWebRequestMultimedia, DownloadHandlerAudioClip) takes its length from the bytes it got.
namespace UnityEngine
{
    public enum AudioType { UNKNOWN = 0 }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        /// <summary>A clip of loaded bytes; a RIFF/WAVE header gives its length (data size over byte rate).</summary>
        internal static AudioClip FromData(string name, byte[] d)
        {
            var clip = new AudioClip { name = name };
            if (d.Length < 12 || System.Text.Encoding.ASCII.GetString(d, 0, 4) != "RIFF" || System.Text.Encoding.ASCII.GetString(d, 8, 4) != "WAVE") return clip;
            int byteRate = 0;
            for (int i = 12; i + 8 <= d.Length; i += 8 + System.BitConverter.ToInt32(d, i + 4))
            {
                string id = System.Text.Encoding.ASCII.GetString(d, i, 4);
                if (id == "fmt " && i + 20 <= d.Length) byteRate = System.BitConverter.ToInt32(d, i + 16);
                if (id == "data" && byteRate > 0) { clip.length = (float)System.BitConverter.ToInt32(d, i + 4) / byteRate; break; }
            }
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        float m_Volume = 1f;
        float m_StartedAt;
        bool m_Playing;

        public AudioClip clip { get; set; }
        public bool loop { get; set; }
        /// <summary>Kept within 0 to 1, as Unity does.</summary>
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }

        /// <summary>True from Play until Stop, or until a clip that does not loop has run its length.</summary>
        public bool isPlaying
        {
            get
            {
                if (m_Playing && !loop && clip != null && Time.time - m_StartedAt >= clip.length) m_Playing = false;
                return m_Playing;
            }
        }

        public void Play()
        {
            if (clip == null) return;
            m_Playing = true;
            m_StartedAt = Time.time;
        }
        public void Stop() { m_Playing = false; }
    }
}

namespace UnityEngine.Networking
{
    public static class UnityWebRequestMultimedia
    {
        public static UnityWebRequest GetAudioClip(string uri, AudioType audioType)
        {
            return new UnityWebRequest(uri, "GET") { downloadHandler = new DownloadHandlerAudioClip(uri, audioType) };
        }
    }

    public class DownloadHandlerAudioClip : DownloadHandler
    {
        readonly string m_Uri;
        AudioClip m_Clip;

        public DownloadHandlerAudioClip(string uri, AudioType audioType) { m_Uri = uri; }

        /// <summary>Made from the received bytes on first read, named after the file in the URL.</summary>
        public AudioClip audioClip
        {
            get
            {
                if (m_Clip == null && m_Data != null) m_Clip = AudioClip.FromData(System.IO.Path.GetFileNameWithoutExtension(m_Uri), m_Data);
                return m_Clip;
            }
        }

        public static AudioClip GetContent(UnityWebRequest www) { return ((DownloadHandlerAudioClip)www.downloadHandler).audioClip; }
    }
}
