/*
 * Spins the object about its local up axis at m_Omiga degrees per second while the inherited
 * isPlay flag is true.
 */
using UnityEngine;

public class PlatformRot : EffectItem
{
    public float m_Omiga = 20f;
    private void Update()
    {
        if (isPlay)
        {
            transform.Rotate(Vector3.up, Time.deltaTime * m_Omiga);
        }
    }

}
