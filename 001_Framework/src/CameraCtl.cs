/*
 * Orbits the main camera around the world origin by touch: one finger turns it, and two fingers
 * move it in or out. Each frame Update picks the gesture by finger count, and both gestures read
 * fingers through the same filter. Pitch and distance are held within the constant limits below.
 */
using UnityEngine;
using Lean.Touch;

/// <summary>
/// 模型展示的相机控制
/// </summary>
public class CameraCtl : MonoBehaviour
{
    public float m_RotOmega = 10.0f;

    private Transform m_Camera;

    private LeanFingerFilter m_LeanFingerFilter = new LeanFingerFilter(true);

    /// <summary>
    /// localEulerAngles.x runs from 0 to 360, so MinAngle 350 stands for -10 degrees, and pitch is
    /// kept between it and MaxAngle 35.
    /// </summary>
    private const float MinAngle = 350f;
    private const float MaxAngle = 35f;

    private const float MinLength = 5f;
    private const float MaxLength = 15f;

    void Start()
    {
        if (null == m_Camera)
        {
            m_Camera = Camera.main.transform;
        }
    }

    void Update()
    {
        if (LeanTouch.Fingers.Count == 1)//单指旋转
        {
            FingerRot();
            return;
        }
        if (LeanTouch.Fingers.Count == 2)//双指缩放
        {
            FingerPinch();
        }
    }

    void FingerRot()
    {
        Vector2 frameDeltaPos = LeanGesture.GetScreenDelta(m_LeanFingerFilter.UpdateAndGetFingers(false));
        if (frameDeltaPos.sqrMagnitude <= 0.001f)
        {
            return;
        }
        float deltaAbsX = Mathf.Abs(frameDeltaPos.x);
        float deltaAbsY = Mathf.Abs(frameDeltaPos.y);

        if (deltaAbsX > deltaAbsY) //横向移动
        {
            // Horizontal drags yaw around world up; the angle is the screen pixels times
            // m_RotOmega times frame time.
            m_Camera.RotateAround(Vector3.zero, Vector3.up, frameDeltaPos.x * m_RotOmega * Time.deltaTime);
        }
        else//纵向移动
        {
            float curXRot = m_Camera.localEulerAngles.x;
            // The step is capped at 3 degrees and takes the sign of the vertical drag; for example
            // y = -50 gives -3 once 50·10·dt exceeds 3.
            float deltaXY = Mathf.Min(3f, deltaAbsY * m_RotOmega * Time.deltaTime) * (frameDeltaPos.y / deltaAbsY);
            if (deltaXY < 0)
            {
                // A negative step tilts the camera further down and is refused once pitch has
                // reached 35. The check runs before the step, so the last step can pass the limit
                // by up to 3 degrees.
                if (curXRot < 180 && curXRot >= MaxAngle)
                {
                    return;
                }
                m_Camera.RotateAround(Vector3.zero, -m_Camera.right, deltaXY);
            }
            else if (deltaXY > 0)
            {
                // A positive step tilts the camera up and is refused once pitch lies between 180
                // and 350, that is at -10 or beyond.
                if (curXRot > 180 && curXRot <= MinAngle)
                {
                    return;
                }
                m_Camera.RotateAround(Vector3.zero, -m_Camera.right, deltaXY);
            }
        }
    }

    void FingerPinch()
    {
        if (null == m_Camera)
        {
            return;
        }
        // A scale of exactly 1 means the finger spread did not change this frame.
        float pinchScale = LeanGesture.GetPinchScale(m_LeanFingerFilter.UpdateAndGetFingers(false), 0f);
        if (pinchScale == 1f)
        {
            return;
        }
        // The ratio becomes a world-space step, tripled and capped at 1: a scale of 1.1 moves 0.3
        // forward, and 0.8 moves 0.6 back.
        pinchScale = Mathf.Min((pinchScale - 1.0f) * 3f, 1f);
        float _Length = m_Camera.position.magnitude;
        if (_Length < MinLength && pinchScale > 0)//扩大&&太小
        {
            return;
        }
        if (_Length > MaxLength && pinchScale < 0)//缩小&&太大
        {
            return;
        }
        // Clamping treats the step along forward as a change in distance to the origin. At length
        // 14.8 a step of -0.5 becomes -0.2, and at length 5.3 a step of 1 becomes 0.3.
        if (_Length - pinchScale > MaxLength)
        {
            pinchScale = _Length - MaxLength;
        }
        else if (_Length - pinchScale < MinLength)
        {
            pinchScale = _Length - MinLength;
        }
        Debug.Log("2--------" + pinchScale.ToString() + ",_Length = " + _Length.ToString());

        Vector3 pos = m_Camera.position;
        pos += m_Camera.forward * pinchScale;
        m_Camera.position = pos;
    }
}
