using UnityEngine;

/// <summary>
/// The touched selectable, or null when nothing is selected.
/// </summary>
public delegate void OnTouchSelect(Transform curr);
