using UnityEngine;

/// <summary>
/// Added to a box's backdrop instance. Its behaviour comes with the viewer's work.
/// </summary>
public class SkyBoxUtil : MonoBehaviour
{
}
