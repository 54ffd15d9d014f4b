using Lean.Touch;
using UnityEngine;

/// <summary>
/// Scales this object by the pinch of the fingers that pass Use. With LimitSize each axis of the
/// scale stays within 0.8 to 1.2.
/// </summary>
public class CustomPitchScale : MonoBehaviour
{
    public LeanFingerFilter Use = new LeanFingerFilter(true);
    public bool LimitSize = false;

    private const float c_MinSize = 0.8f;
    private const float c_MaxSize = 1.2f;

    void Update()
    {
        // 1 means the fingers neither spread nor closed this frame, or fewer than two are down.
        float pinchScale = LeanGesture.GetPinchScale(Use.UpdateAndGetFingers());
        if (pinchScale == 1f)
        {
            return;
        }
        Vector3 scale = transform.localScale * pinchScale;
        if (LimitSize)
        {
            scale = new Vector3(Mathf.Clamp(scale.x, c_MinSize, c_MaxSize), Mathf.Clamp(scale.y, c_MinSize, c_MaxSize), Mathf.Clamp(scale.z, c_MinSize, c_MaxSize));
        }
        transform.localScale = scale;
    }
}
