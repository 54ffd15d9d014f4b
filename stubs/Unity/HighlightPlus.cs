// Stand-in for the HighlightPlus asset's HighlightEffect: it keeps its outline settings and whether
// the object is highlighted; nothing is drawn.
using UnityEngine;

namespace HighlightPlus
{
    public enum QualityLevel { Fastest }
    public enum SeeThroughMode { Never }

    public class HighlightEffect : MonoBehaviour
    {
        public bool highlighted { get; private set; }
        public bool cullBackFaces;
        public float outlineWidth;
        public Color outlineColor;
        public QualityLevel outlineQuality;
        public bool outlineIndependent;
        public float glow;
        public float overlay;
        public Color overlayColor;
        public float overlayMinIntensity;
        public SeeThroughMode seeThrough;

        public void SetHighlighted(bool state) { highlighted = state; }
        /// <summary>Applies changed settings; with nothing drawn there is nothing to rebuild.</summary>
        public void Refresh() { }
    }
}
