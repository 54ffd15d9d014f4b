/*
 * Holds the row size and gap that LogScrollViewEx reads in Awake.
 */
using UnityEngine;

public class LogScrollViewCell : MonoBehaviour
{
    // 可视区域
    public Vector2 ItemSize = Vector2.zero;
    public Vector2 ItemSpace = Vector2.zero;
}
