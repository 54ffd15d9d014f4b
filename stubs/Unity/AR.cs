// Stand-in for AR Foundation (UnityEngine.XR.ARFoundation, UnityEngine.XR.ARSubsystems) and Pose:
// there is no AR device. ARSession.CheckAvailability ends in the state a test puts in
// ARSession.DeviceAvailability (Unsupported by default); ARRaycastManager.Raycast hits only the planes
// a test puts in ARRaycastManager.SimulatedHits (none by default, so it returns false).
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.XR.ARSubsystems;

namespace UnityEngine
{
    public struct Pose
    {
        public Vector3 position;
        public Quaternion rotation;
        public Pose(Vector3 position, Quaternion rotation) { this.position = position; this.rotation = rotation; }
    }
}

namespace UnityEngine.XR.ARSubsystems
{
    [Flags]
    public enum TrackableType
    {
        PlaneWithinPolygon = 1,
        All = 31,
    }
}

namespace UnityEngine.XR.ARFoundation
{
    public enum ARSessionState { None, Unsupported, CheckingAvailability, NeedsInstall, Ready }

    public class ARSession : MonoBehaviour
    {
        /// <summary>Stand-in only: what the device answers to an availability check.</summary>
        public static ARSessionState DeviceAvailability = ARSessionState.Unsupported;

        public static ARSessionState state { get; private set; } = ARSessionState.None;

        /// <summary>Takes a frame, then sets state to the device's answer.</summary>
        public static IEnumerator CheckAvailability()
        {
            state = ARSessionState.CheckingAvailability;
            yield return null;
            state = DeviceAvailability;
        }
    }

    public struct ARRaycastHit
    {
        public ARRaycastHit(Pose pose, TrackableType hitType) { this.pose = pose; this.hitType = hitType; }
        public Pose pose { get; }
        public TrackableType hitType { get; }
    }

    public class ARRaycastManager : MonoBehaviour
    {
        /// <summary>Stand-in only: the plane hits under any screen point, nearest first.</summary>
        public static readonly List<ARRaycastHit> SimulatedHits = new List<ARRaycastHit>();

        public bool Raycast(Vector2 screenPoint, List<ARRaycastHit> hitResults, TrackableType trackableTypes = TrackableType.All)
        {
            hitResults.Clear();
            if (enabled) hitResults.AddRange(SimulatedHits.FindAll(h => (h.hitType & trackableTypes) != 0));
            return hitResults.Count > 0;
        }
    }

    public class ARPlaneManager : MonoBehaviour
    {
        public bool trackablesActive { get; private set; } = true;
        public void SetTrackablesActive(bool active) { trackablesActive = active; }
    }
}
