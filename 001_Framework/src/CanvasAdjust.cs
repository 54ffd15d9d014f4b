/*
 * Fits this RectTransform to the camera's visible area at the object's depth. It then enlarges one
 * side to a fixed height-to-width ratio, so the rect covers the whole view.
 */
using Lean.Common;
using UnityEngine;
using UnityEngine.AddressableAssets;

public class CanvasAdjust : MonoBehaviour
{
    Camera cam;
    // Start is called before the first frame update
    void Start()
    {
        cam = Camera.main;
        // Moves the object onto the camera's centre line while keeping its depth.
        Vector3 centerPosOnPlane = Vector3.Project(this.transform.position - cam.transform.position, cam.transform.forward);
        transform.position = cam.transform.position + centerPosOnPlane;
        float distance = Vector3.Distance(cam.transform.position, transform.position);
        float frustumHeight;
        float frustumWidth;
        if (cam.orthographic)
        {
            frustumHeight = cam.orthographicSize * 2;
            frustumWidth = frustumHeight * cam.aspect;
        }
        else
        {
            frustumHeight = 2.0f * distance * Mathf.Tan(cam.fieldOfView * 0.5f * Mathf.Deg2Rad);
            frustumWidth = frustumHeight * cam.aspect;
        }

        // 用实际像素计算Plane的Size
        var aspect = (float)Screen.height / Screen.width;
        var sizeratio = 1.4772152f;
        // Plane的宽高比与设备的的像素宽高比,得到Plane的Width
        // 计算结果值，影响到图片实际显示
        if (sizeratio > aspect)
        {
            frustumHeight = frustumWidth * sizeratio;
        }
        else
        {
            frustumWidth = frustumHeight / sizeratio;
        }

        gameObject.GetComponent<RectTransform>().sizeDelta = new Vector2(frustumWidth, frustumHeight);
    }
}
