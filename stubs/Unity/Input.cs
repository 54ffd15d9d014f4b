// Stand-in for Unity's touch input: Input, Touch and TouchPhase. There is no device: the touches
// of the current frame are whatever a test puts in Input.SimulatedTouches.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Moved, Ended, Canceled }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public TouchPhase phase { get; set; }
    }

    public static class Input
    {
        /// <summary>Stand-in only: the touches on the screen this frame, set by a test.</summary>
        public static readonly List<Touch> SimulatedTouches = new List<Touch>();

        public static int touchCount { get { return SimulatedTouches.Count; } }
        public static Touch[] touches { get { return SimulatedTouches.ToArray(); } }
        public static Touch GetTouch(int index) { return SimulatedTouches[index]; }
    }
}
