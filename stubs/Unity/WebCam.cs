// Stand-in for Unity's webcam: WebCamTexture and WebCamDevice. The device has a blank back and a
// blank front camera; a playing webcam has the requested size and delivers a (blank) frame every
// frame, so didUpdateThisFrame is true while it plays.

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
            width = requestedWidth;
            height = requestedHeight;
        }

        public bool isPlaying { get; private set; }
        public bool didUpdateThisFrame { get { return isPlaying; } }
        public int videoRotationAngle { get { return 0; } }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
