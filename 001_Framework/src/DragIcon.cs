/*
 * Ends a drag of a UI icon by removing the dragged copy and turning the release point into a spot
 * on the ground plane y = 0, which is handed to OnEndFunc.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Networking;
using UnityEngine.EventSystems;

public class DragIcon : DragMe
{
    public delegate void OnEndDelegate(Vector3 Pos);
    public OnEndDelegate OnEndFunc;

    // 改正Icon位置
    public override void OnEndDrag(PointerEventData eventData)
    {
        // 销毁拖出去的Icon
        if (m_DraggingIcons[eventData.pointerId] != null)
        {
            Destroy(m_DraggingIcons[eventData.pointerId]);
        }
        m_DraggingIcons[eventData.pointerId] = null;

        Vector3 _CamPos = Camera.main.transform.position;//（0,0,0）
        Vector3 _RayPos = eventData.position;
        // The screen point gets a depth of 2, so ScreenToWorldPoint returns a point 2 units in
        // front of the camera along the pointer ray.
        _RayPos += Vector3.forward * 2.0f;
        _RayPos = Camera.main.ScreenToWorldPoint(_RayPos);
        if (_RayPos.y < 0)
        {
            _RayPos.y = 0;
        }

        Vector3 _Dir = _RayPos - _CamPos;
        // A ray with no vertical part never meets the ground and would divide by zero below.
        if (Vector3.Dot(Vector3.up, _Dir) == 0)
        {
            Debug.Log("90度，移不过去");
            return;
        }
        float _Num1 = Vector3.Dot(Vector3.zero - _RayPos, Vector3.up);
        float _Num2 = Vector3.Dot(_Dir, Vector3.up);
        // _T is the ray parameter at which the line from _RayPos along _Dir reaches y = 0.
        float _T = _Num1 / _Num2;
        Vector3 _Pos3 = _T * _Dir + _RayPos;

        _CamPos.y = 0;
        Vector3 _Dir2 = _Pos3 - _CamPos;
        float _Length = _Dir2.magnitude;
        _Dir2.Normalize();
        // The ground point is limited to 20 units horizontally from the point on the ground
        // directly below the camera.
        if (_Length > 20)
        {
            _Length = 20;
        }
        // When the ground lies behind the ray, the spot is mirrored to the opposite side at the
        // full 20 units.
        if (_T < 0)
        {
            _Dir2 *= -1f;
            _Length = 20f;
        }
        _Pos3 = _CamPos + _Dir2 * _Length;

        if (OnEndFunc != null)
        {
            OnEndFunc(_Pos3);
        }

    }
}
