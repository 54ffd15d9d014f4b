// Stand-in for Unity's webcam: WebCamTexture and WebCamDevice. The device has a blank back and a
// blank front camera; a webcam delivers its first (blank) frame a tenth of a second after Play,
// reporting Unity's 16x16 placeholder size until then and the requested size from then on, and
// delivers a frame every frame, so didUpdateThisFrame is true while it plays.

namespace UnityEngine
{
    public struct WebCamDevice
    {
        public WebCamDevice(string name, bool isFrontFacing) { this.name = name; this.isFrontFacing = isFrontFacing; }
        public string name { get; }
        public bool isFrontFacing { get; }
    }

    public class WebCamTexture : Texture
    {
        public static WebCamDevice[] devices { get { return new[] { new WebCamDevice("Back Camera", false), new WebCamDevice("Front Camera", true) }; } }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            m_Width = requestedWidth;
            m_Height = requestedHeight;
        }

        readonly int m_Width, m_Height;
        float m_FirstFrameAt = float.MaxValue;
        bool Delivered { get { return Time.time >= m_FirstFrameAt; } }
        public override int width { get { return Delivered ? m_Width : 16; } }
        public override int height { get { return Delivered ? m_Height : 16; } }

        public bool isPlaying { get; private set; }
        public bool didUpdateThisFrame { get { return isPlaying && Delivered; } }
        public int videoRotationAngle { get { return 0; } }
        public void Play() { isPlaying = true; m_FirstFrameAt = Mathf.Min(m_FirstFrameAt, Time.time + 0.1f); }
        public void Stop() { isPlaying = false; }
    }
}
