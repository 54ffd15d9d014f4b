/*
 * Pooled row marker: its creation row and current 1-based data row.
 */
using UnityEngine;

public class LogScrollViewItem : MonoBehaviour
{
    // 私有变量
    public int ItemIndex = 0;   // 方便计算
    public int DataIndex = 0;
}
