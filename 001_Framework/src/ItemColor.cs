/*
 * Tints an object and all its child renderers through the "_Color" shader property and remembers
 * the last colour for GetColor. Renderer.material gives each renderer its own material instance,
 * so other users of the shared material keep their colour.
 */
using UnityEngine;

public class ItemColor : MonoBehaviour
{
    public Color m_Color = Color.white;

    public Color GetColor()
    {
        return m_Color;
    }
    public void SetColor(Color _Color)
    {
        Renderer _Renderer = gameObject.GetComponent<Renderer>();
        if (null != _Renderer)
        {
            _Renderer.material.SetColor("_Color", _Color);
        }

        Renderer[] _Renderers = gameObject.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < _Renderers.Length; i++)
        {
            _Renderers[i].material.SetColor("_Color", _Color);
        }

        m_Color = _Color;
    }
}
