/*
 * Keeps the "Mark" child at a target's position each frame; calling Set with null clears the
 * target and hides the marker.
 */
using UnityEngine;

public class MarkMG : MonoBehaviour
{
    private Transform m_Ref;
    private Transform m_line;

    public void Set(Transform _Ref)
    {
        if(_Ref == null)
        {
            m_Ref = _Ref;
            gameObject.SetActive(false);
            return;
        }
        m_Ref = _Ref;
        Vector3 pos = m_Ref.position;

        if(m_line == null)
        {
            m_line = transform.Find("Mark");
        }
        m_line.position = pos;
        gameObject.SetActive(true);
    }

    /// <summary>
    /// The position is copied every frame, so the marker follows a moving target; with no target or
    /// no marker, nothing moves.
    /// </summary>
    private void Update()
    {
        if(null == m_Ref ||  null == m_line)
        {
            return;
        }
        Vector3 pos = m_Ref.position;
        m_line.position = pos;
    }
}
