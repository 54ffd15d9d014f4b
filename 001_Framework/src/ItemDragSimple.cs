/*
 * Touch control for the platform, built on Lean's drag-translate. A single finger that first
 * landed on the platform moves it using horizontal screen motion only, and one that landed
 * elsewhere spins it about a vertical axis. Any other finger count, or a finger that is not
 * moving, is left to the base Update. CheckCount decides once per touch whether the object was
 * hit.
 */
using UnityEngine;
using Lean.Touch;
using Framework;
using System.Collections.Generic;

public class ItemDragSimple : LeanDragTranslate
{
    public float m_RotOmega = 20.0f;

    private int m_PreCount = 0;
    private bool m_IsTouchSelf = false;

    private void CheckCount(List<LeanFinger> _Fingers)
    {
        int _Count = _Fingers.Count;
        if (_Count == m_PreCount)
        {
            return;
        }
        if (_Count == 1 && m_PreCount == 0)
        {
            Vector2 _ScreenCenter = LeanGesture.GetScreenCenter(_Fingers);
            RaycastHit _RayCastHit;
            Ray _Ray = Camera.main.ScreenPointToRay(_ScreenCenter);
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
        // Every finger count except one is handed to the base Update unchanged.
        if (_Fingers.Count != 1)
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
        // Dragging from the platform itself uses the base translation, and the Translate override
        // below strips vertical motion from it.
        if (m_IsTouchSelf)
        {
            base.Update();
            return;
        }
        Rotation(_ScreenDelta);
    }

    /// <summary>
    /// 旋转
    /// </summary>
    /// <param name="_Delta"></param>
    private void Rotation(Vector2 _Delta)
    {
        // With vertical motion dropped, the angle equals the horizontal pixel distance times
        // m_RotOmega and frame time.
        _Delta.y = 0;
        // The pivot is the centre of the first MeshCollider in the hierarchy, so one must exist.
        MeshCollider _Col = gameObject.GetComponentInChildren<MeshCollider>();
        if (_Delta.x > 0)
        {
            transform.RotateAround(_Col.bounds.center, Vector3.down, _Delta.magnitude * m_RotOmega * Time.deltaTime);
        }
        else if (_Delta.x < 0)
        {
            transform.RotateAround(_Col.bounds.center, Vector3.up, _Delta.magnitude * m_RotOmega * Time.deltaTime);
        }
    }

    /// <summary>
    /// 平移
    /// </summary>
    /// <param name="screenDelta"></param>
    protected override void Translate(Vector2 screenDelta)
    {
        // Zeroing y limits moves to left–right screen motion.
        screenDelta.y = 0;
        base.Translate(screenDelta);
    }
}
