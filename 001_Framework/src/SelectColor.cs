/*
 * Variant of Lean's selectable renderer colour. It writes the selected or default colour to the
 * "_Color" property of this object's renderer and of every renderer below it, so multi-part models
 * are tinted as a whole. The selected colour is used only while a Selectable is linked and
 * selected.
 */
using UnityEngine;
using Lean.Common;

[ExecuteInEditMode]
[AddComponentMenu("Lean/Common/Lean Selectable Renderer Color")]
[HelpURL(LeanCommon.HelpUrlPrefix + "LeanSelectableRendererColor")]
public class SelectColor : LeanSelectableRendererColor
{
    public override void UpdateColor()
    {
        Color _Color = Selectable != null && Selectable.IsSelected ? selectedColor : defaultColor;
        Renderer _Renderer = transform.GetComponent<Renderer>();
        if (null != _Renderer)
        {
            _Renderer.material.SetColor("_Color", _Color);
        }
        Renderer[] _Renderers = transform.GetComponentsInChildren<Renderer>();
        for (int i = 0; i < _Renderers.Length; i++)
        {
            _Renderers[i].material.SetColor("_Color", _Color);
        }
    }
}
