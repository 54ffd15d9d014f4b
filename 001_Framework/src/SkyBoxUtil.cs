using UnityEngine;

/// <summary>
/// Added to a box's backdrop instance, it makes the backdrop a skybox: after the camera has moved
/// each frame, the backdrop is centred on the main camera, so the camera never nears its edge.
/// </summary>
public class SkyBoxUtil : MonoBehaviour
{
    private void LateUpdate()
    {
        transform.position = Camera.main.transform.position;
    }
}
