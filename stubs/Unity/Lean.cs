// Stand-in for the Lean Touch and Lean Common assets (namespaces Lean.Touch and Lean.Common):
// fingers taken from Input's touches once a frame, the gestures computed from them (centre, delta,
// pinch, twist), the finger filter, the drag/pinch/twist components, and selection by finger
// (a finger that lands on an object's collider selects the LeanSelectable above it; a tap on nothing
// clears the selection). The stand-in has no UI raycaster, so no finger ever starts over the GUI.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace Lean.Common
{
    public static class LeanCommon
    {
        public const string HelpUrlPrefix = "Lean/";
    }

    /// <summary>An object that can be selected; LeanSelect components hold the selection.</summary>
    public class LeanSelectable : MonoBehaviour
    {
        public bool IsSelected { get; private set; }

        internal void SetSelected(bool value)
        {
            if (IsSelected == value) return;
            IsSelected = value;
            foreach (LeanSelectableBehaviour b in GetComponentsInChildren<LeanSelectableBehaviour>(true))
                if (b.Selectable == this) b.SelectionChanged();
        }

        /// <summary>Removes this object from every selection.</summary>
        public void Deselect()
        {
            foreach (LeanSelect s in FindObjectsOfType<LeanSelect>()) s.Deselect(this);
            SetSelected(false);
        }
    }

    /// <summary>Holds selected objects (one at a time) and raises its events as they change.</summary>
    public class LeanSelect : MonoBehaviour
    {
        [System.Serializable] public class LeanSelectableEvent : UnityEvent<LeanSelectable> { }

        public List<LeanSelectable> Selectables = new List<LeanSelectable>();
        public LeanSelectableEvent OnSelected = new LeanSelectableEvent();
        public LeanSelectableEvent OnDeselected = new LeanSelectableEvent();
        public UnityEvent OnNothing = new UnityEvent();

        public void Select(LeanSelectable selectable)
        {
            if (Selectables.Contains(selectable)) return;
            DeselectAll();
            Selectables.Add(selectable);
            selectable.SetSelected(true);
            OnSelected.Invoke(selectable);
        }

        public void Deselect(LeanSelectable selectable)
        {
            if (!Selectables.Remove(selectable)) return;
            selectable.SetSelected(false);
            OnDeselected.Invoke(selectable);
        }

        public void DeselectAll()
        {
            foreach (LeanSelectable s in Selectables.ToArray()) Deselect(s);
        }
    }

    /// <summary>The base of components that react to the selection of the LeanSelectable above them.</summary>
    public abstract class LeanSelectableBehaviour : MonoBehaviour
    {
        public LeanSelectable Selectable { get { return GetComponentInParent<LeanSelectable>(); } }
        internal void SelectionChanged() { OnSelectionChanged(); }
        protected virtual void OnSelectionChanged() { }
    }

    /// <summary>Colours the renderer with selectedColor while selected, else defaultColor.</summary>
    public class LeanSelectableRendererColor : LeanSelectableBehaviour
    {
        public Color defaultColor = Color.white;
        public Color selectedColor = Color.green;

        protected override void OnSelectionChanged() { UpdateColor(); }

        public virtual void UpdateColor()
        {
            Renderer r = GetComponent<Renderer>();
            if (r != null) r.material.color = Selectable != null && Selectable.IsSelected ? selectedColor : defaultColor;
        }
    }
}

namespace Lean.Touch
{
    using Lean.Common;

    public class LeanFinger
    {
        public int Index;
        public Vector2 LastScreenPosition;
        public Vector2 ScreenPosition;
        internal Vector2 StartScreenPosition;
        /// <summary>Always false: the stand-in has no UI to start over.</summary>
        public bool StartedOverGui;
        public bool Down;
        public bool Up;
        public Vector2 ScreenDelta { get { return ScreenPosition - LastScreenPosition; } }
    }

    /// <summary>The fingers on the screen, read from Input's touches at the first use after each frame
    /// ends (so in a frame's Update they are that frame's); a finger whose touch ended (or vanished)
    /// stays one frame more with Up set.</summary>
    public class LeanTouch : MonoBehaviour
    {
        static readonly List<LeanFinger> s_Fingers = new List<LeanFinger>();
        static bool s_Stale = true;

        static LeanTouch() { EngineLoop.FrameEnded += () => s_Stale = true; }

        public static List<LeanFinger> Fingers
        {
            get
            {
                if (s_Stale) Refresh();
                return s_Fingers;
            }
        }

        static void Refresh()
        {
            s_Stale = false;
            s_Fingers.RemoveAll(f => f.Up);
            var seen = new HashSet<LeanFinger>();
            foreach (UnityEngine.Touch t in Input.touches)
            {
                LeanFinger f = s_Fingers.Find(x => x.Index == t.fingerId);
                if (f == null)
                {
                    f = new LeanFinger { Index = t.fingerId, ScreenPosition = t.position - t.deltaPosition, Down = true };
                    f.StartScreenPosition = f.ScreenPosition;
                    s_Fingers.Add(f);
                }
                else f.Down = false;
                f.LastScreenPosition = f.ScreenPosition;
                f.ScreenPosition = t.position;
                f.Up = t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled;
                seen.Add(f);
            }
            foreach (LeanFinger f in s_Fingers.Where(f => !seen.Contains(f)))
            {
                f.Down = false;
                f.Up = true;
                f.LastScreenPosition = f.ScreenPosition;
            }
        }
    }

    public static class LeanGesture
    {
        /// <summary>The mean of a point of each finger; zero with no finger.</summary>
        static Vector2 Mean(List<LeanFinger> fingers, System.Func<LeanFinger, Vector2> point)
        {
            if (fingers.Count == 0) return Vector2.zero;
            Vector2 sum = Vector2.zero;
            foreach (LeanFinger f in fingers) sum += point(f);
            return sum / fingers.Count;
        }

        public static Vector2 GetScreenCenter(List<LeanFinger> fingers) { return Mean(fingers, f => f.ScreenPosition); }
        static Vector2 LastCenter(List<LeanFinger> fingers) { return Mean(fingers, f => f.LastScreenPosition); }

        /// <summary>The mean movement of the fingers since the last frame.</summary>
        public static Vector2 GetScreenDelta(List<LeanFinger> fingers) { return Mean(fingers, f => f.ScreenDelta); }

        /// <summary>How much the fingers spread since the last frame (now over then); 1 with fewer than two.</summary>
        public static float GetPinchScale(List<LeanFinger> fingers, float wheelSensitivity = 0f)
        {
            if (fingers.Count < 2) return 1f;
            Vector2 c = GetScreenCenter(fingers), lc = LastCenter(fingers);
            float now = fingers.Average(f => Vector2.Distance(f.ScreenPosition, c));
            float last = fingers.Average(f => Vector2.Distance(f.LastScreenPosition, lc));
            return now > 0f && last > 0f ? now / last : 1f;
        }

        /// <summary>The mean turn of the fingers about their centre since the last frame, counter-clockwise positive.</summary>
        public static float GetTwistDegrees(List<LeanFinger> fingers)
        {
            if (fingers.Count < 2) return 0f;
            Vector2 c = GetScreenCenter(fingers), lc = LastCenter(fingers);
            return fingers.Average(f => Vector2.SignedAngle(f.LastScreenPosition - lc, f.ScreenPosition - c));
        }
    }

    /// <summary>Which fingers a component uses: all fingers, less those that started over the GUI when
    /// asked, and none while RequiredSelectable is not selected.</summary>
    [System.Serializable]
    public class LeanFingerFilter
    {
        public bool IgnoreStartedOverGui;
        public LeanSelectable RequiredSelectable;

        public LeanFingerFilter(bool ignoreStartedOverGui) { IgnoreStartedOverGui = ignoreStartedOverGui; }

        public List<LeanFinger> UpdateAndGetFingers(bool ignoreUpFingers = false)
        {
            if (RequiredSelectable != null && !RequiredSelectable.IsSelected) return new List<LeanFinger>();
            return LeanTouch.Fingers.Where(f => !(IgnoreStartedOverGui && f.StartedOverGui) && !(ignoreUpFingers && f.Up)).ToList();
        }

        /// <summary>The fingers for a drag, pinch or twist: with no RequiredSelectable set, the
        /// LeanSelectable of the component's own object must be selected.</summary>
        internal List<LeanFinger> UpdateAndGetFingers(Component owner)
        {
            if (RequiredSelectable == null) RequiredSelectable = owner.GetComponent<LeanSelectable>();
            return UpdateAndGetFingers();
        }
    }

    /// <summary>Moves the object across the screen with the fingers' movement.</summary>
    public class LeanDragTranslate : MonoBehaviour
    {
        public LeanFingerFilter Use = new LeanFingerFilter(true);
        public Camera Camera;

        protected virtual void Update()
        {
            Vector2 delta = LeanGesture.GetScreenDelta(Use.UpdateAndGetFingers(this));
            if (delta != Vector2.zero) Translate(delta);
        }

        protected virtual void Translate(Vector2 screenDelta)
        {
            Camera cam = Camera != null ? Camera : Camera.main;
            if (cam == null) return;
            Vector3 screenPoint = cam.WorldToScreenPoint(transform.position);
            screenPoint += (Vector3)screenDelta;
            transform.position = cam.ScreenToWorldPoint(screenPoint);
        }
    }

    /// <summary>Scales the object by the fingers' pinch.</summary>
    public class LeanPinchScale : MonoBehaviour
    {
        public LeanFingerFilter Use = new LeanFingerFilter(true);

        protected virtual void Update()
        {
            float scale = LeanGesture.GetPinchScale(Use.UpdateAndGetFingers(this));
            if (scale != 1f) transform.localScale *= scale;
        }
    }

    /// <summary>Turns the object about the view axis with the fingers' twist.</summary>
    public class LeanTwistRotate : MonoBehaviour
    {
        public LeanFingerFilter Use = new LeanFingerFilter(true);

        protected virtual void Update()
        {
            float degrees = LeanGesture.GetTwistDegrees(Use.UpdateAndGetFingers(this));
            Camera cam = Camera.main;
            if (degrees != 0f && cam != null) transform.Rotate(cam.transform.forward, degrees, Space.World);
        }
    }

    public class LeanSelectableByFinger : LeanSelectable { }

    /// <summary>A finger that lands selects the LeanSelectable above the collider under it; a tap (a
    /// finger lifted within a few pixels of where it landed) over nothing clears the selection and
    /// raises OnNothing, so a drag that starts off every object keeps the selection.</summary>
    public class LeanSelectByFinger : LeanSelect
    {
        const float TapPixels = 10f;
        public LeanFingerFilter Use = new LeanFingerFilter(true);

        protected virtual void Update()
        {
            foreach (LeanFinger f in Use.UpdateAndGetFingers())
            {
                bool tap = f.Up && Vector2.Distance(f.ScreenPosition, f.StartScreenPosition) < TapPixels;
                if (!f.Down && !tap) continue;
                Camera cam = Camera.main;
                LeanSelectable hit = null;
                if (cam != null && Physics.Raycast(cam.ScreenPointToRay(f.ScreenPosition), out RaycastHit info))
                    hit = info.transform.GetComponentInParent<LeanSelectable>();
                if (hit != null)
                {
                    if (f.Down) Select(hit);
                }
                else if (tap)
                {
                    DeselectAll();
                    OnNothing.Invoke();
                }
            }
        }
    }
}
