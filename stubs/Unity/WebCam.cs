// Stand-in for Unity's webcam: WebCamTexture and WebCamDevice. The cameras are what a test puts in
// WebCamTexture.SimulatedDevices (none by default); a playing webcam has the requested size and
// delivers no frames, so didUpdateThisFrame stays false.
using System.Collections.Generic;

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
        /// <summary>Stand-in only: the device's cameras.</summary>
        public static readonly List<WebCamDevice> SimulatedDevices = new List<WebCamDevice>();
        public static WebCamDevice[] devices { get { return SimulatedDevices.ToArray(); } }

        public WebCamTexture(string deviceName, int requestedWidth, int requestedHeight, int requestedFPS)
        {
            width = requestedWidth;
            height = requestedHeight;
        }

        public bool isPlaying { get; private set; }
        public bool didUpdateThisFrame { get { return false; } }
        public int videoRotationAngle { get { return 0; } }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }
}
