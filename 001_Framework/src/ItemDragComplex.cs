/*
 * Touch control for placed items, built on Lean's drag-translate. Two fingers scale the item, and
 * one finger either slides it across a horizontal plane at its own height or rotates it. Which of
 * the two happens is decided once, when the first finger lands, by a raycast that checks whether
 * it touched this object. Gestures with more than two fingers, or with no movement this frame,
 * fall back to the base Update. Scale axes and rotation limits follow the ScaleMode and LockMode
 * settings in Data.
 */
using System.Collections.Generic;
using UnityEngine;
using Lean.Touch;
using Framework;

public class ItemDragComplex : LeanDragTranslate
{
    public float m_RotOmega = 20.0f;

    /// <summary>
    /// Finger count from the last frame, which lets CheckCount spot the moment a touch starts or
    /// ends.
    /// </summary>
    private int m_PreCount = 0;
    private bool m_IsTouchSelf = false;

    private void CheckCount(List<LeanFinger> _Fingers)
    {
        int _Count = _Fingers.Count;
        if (_Count == m_PreCount)
        {
            return;
        }
        // The hit test runs only on the change from no fingers to one. Other changes, such as
        // going from two fingers down to one, keep the earlier value.
        if (_Count == 1 && m_PreCount == 0)
        {
            Vector2 _ScreenCenter = LeanGesture.GetScreenCenter(_Fingers);
            RaycastHit _RayCastHit;
            Ray _Ray = Camera.main.ScreenPointToRay(_ScreenCenter);
            // IsChildOf also counts the transform itself, so hitting this object or any of its
            // children counts as touching it.
            if (Physics.Raycast(_Ray, out _RayCastHit) && _RayCastHit.transform.IsChildOf(transform))
            {
                m_IsTouchSelf = true;
            }
            else
            {
                m_IsTouchSelf = false;
            }
        }
        else if (_Count == 0 && m_PreCount == 1)
        {
            m_IsTouchSelf = false;
        }
        m_PreCount = _Count;
    }

    protected override void Update()
    {
        List<LeanFinger> _Fingers = Use.UpdateAndGetFingers();
        CheckCount(_Fingers);
        if (_Fingers.Count > 2)
        {
            base.Update();
            return;
        }
        Vector2 _ScreenDelta = LeanGesture.GetScreenDelta(_Fingers);
        if (_ScreenDelta == Vector2.zero)
        {
            base.Update();
            return;
        }
        if (_Fingers.Count == 2)//缩放
        {
            // The pinch ratio multiplies the current scale, so a ratio of 1.1 grows the chosen
            // axes by 10 percent.
            float _Scale = LeanGesture.GetPinchScale(_Fingers);
            Scale(_Scale);
        }
        else
        {
            if (m_IsTouchSelf)
            {
                Vector2 _Pos = LeanGesture.GetScreenCenter(_Fingers);
                Tranlate3D(_Pos);
            }
            else//旋转
            {
                Rotation(_ScreenDelta);
            }
        }
    }

    /// <summary>
    /// 旋转
    /// </summary>
    /// <param name="_Delta"></param>
    private void Rotation(Vector2 _Delta)
    {
        Collider _Col = gameObject.GetComponentInChildren<Collider>();
        // The normalised delta is used only to judge direction; the angle comes from the raw
        // screen distance times m_RotOmega and frame time.
        Vector3 _VDelta = _Delta.normalized;
        float absX = Mathf.Abs(_VDelta.x);
        float absY = Mathf.Abs(_VDelta.y);
        // LockMode allows turning only about the vertical axis through the collider centre: a drag
        // to the right turns about down, and a drag to the left about up.
        if (Data.Ins.LockMode)
        {
            if (_Delta.x > 0)
            {
                transform.RotateAround(_Col.bounds.center, Vector3.down, _Delta.magnitude * m_RotOmega * Time.deltaTime);
            }
            else if (_Delta.x < 0)
            {
                transform.RotateAround(_Col.bounds.center, Vector3.up, _Delta.magnitude * m_RotOmega * Time.deltaTime);
            }
        }
        else
        {
            // A near-diagonal drag, such as normalised (0.8, 0.6) where the components differ by
            // 0.2, rotates about the drag direction turned 90 degrees in the XY plane: (x, y)
            // becomes (y, -x).
            if (Mathf.Abs(absX - absY) < 0.3f)
            {
                _VDelta = Quaternion.AngleAxis(90f, Vector3.back) * _VDelta;
                transform.RotateAround(_Col.bounds.center, _VDelta, _Delta.magnitude * m_RotOmega * Time.deltaTime);
            }
            else
            {
                // Otherwise the larger component wins: horizontal drags turn about world up or
                // down, and vertical drags tilt about the camera's right axis.
                if (Mathf.Abs(_Delta.x) > Mathf.Abs(_Delta.y))
                {
                    if (_Delta.x > 0)
                    {
                        transform.RotateAround(_Col.bounds.center, Vector3.down, _Delta.magnitude * m_RotOmega * Time.deltaTime);
                    }
                    else if (_Delta.x < 0)
                    {
                        transform.RotateAround(_Col.bounds.center, Vector3.up, _Delta.magnitude * m_RotOmega * Time.deltaTime);
                    }
                }
                else
                {
                    if (_Delta.y < 0)
                    {
                        transform.RotateAround(_Col.bounds.center, -Camera.main.transform.right, _Delta.magnitude * m_RotOmega * Time.deltaTime);
                    }
                    else if (_Delta.y > 0)
                    {
                        transform.RotateAround(_Col.bounds.center, Camera.main.transform.right, _Delta.magnitude * m_RotOmega * Time.deltaTime);
                    }
                }
            }

        }

    }

    protected void Tranlate3D(Vector2 _ScreenPos)
    {
        Camera _Cam = Camera.main;
        if (_Cam == null)
        {
            return;
        }

        Vector3 _CamPos = Camera.main.transform.position;//（0,0,0）
        // The screen point gets depth 2, giving a world point 2 units in front of the camera on
        // the finger's ray; if that point lies below y = 0, it is lifted to 0.
        Vector3 _RayPos = _ScreenPos;
        _RayPos += Vector3.forward * 2.0f;
        _RayPos = Camera.main.ScreenToWorldPoint(_RayPos);
        if (_RayPos.y < 0)
        {
            _RayPos.y = 0;
            Debug.Log("Pos.y < 0");
        }

        Vector3 _Dir = _RayPos - _CamPos;
        if (Vector3.Dot(Vector3.up, _Dir) == 0)
        {
            Debug.Log("90度，移不过去");
            return;
        }
        float _Y = transform.position.y;
        Vector3 _YPos1 = Vector3.up * _Y;
        float _Num1 = Vector3.Dot(_YPos1 - _RayPos, Vector3.up);
        float _Num2 = Vector3.Dot(_Dir, Vector3.up);
        // _T is where the ray reaches the horizontal plane at the item's height. A negative value
        // means that plane is behind the ray, so the item is left in place.
        float _T = _Num1 / _Num2;
        if (_T < 0)
        {
            return;
        }
        Vector3 _Pos3 = _T * _Dir + _RayPos;

        // The camera point is dropped to the item's height so the 20-unit cap measures horizontal
        // distance only; for example, a hit 30 units out is pulled back to 20 along the same
        // direction.
        _CamPos.y = transform.position.y;
        Vector3 _Dir2 = _Pos3 - _CamPos;
        float _Length = _Dir2.magnitude;
        _Dir2.Normalize();
        if (_Length > 20)
        {
            _Length = 20;
        }
        _Pos3 = _CamPos + _Dir2 * _Length;
        _Pos3.y = transform.position.y;

        transform.position = _Pos3;
    }

    /// <summary>
    /// 缩放
    /// </summary>
    /// <param name="_fScale"></param>
    private void Scale(float _fScale)
    {
        // ScaleMode "X", "Y" or "Z" scales that axis only, while "A" and any other value scale all
        // three.
        string _Scale = Data.Ins.ScaleMode;
        Vector3 sca = transform.localScale;
        switch (_Scale)
        {
            case "A":
                sca *= _fScale;
                break;
            case "X":
                sca.x *= _fScale;
                break;
            case "Y":
                sca.y *= _fScale;
                break;
            case "Z":
                sca.z *= _fScale;
                break;
            default:
                sca *= _fScale;
                break;
        }

        transform.localScale = sca;
    }
}
