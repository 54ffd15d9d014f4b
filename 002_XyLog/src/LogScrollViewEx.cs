/*
 * Recycles a fixed pool of row objects inside a ScrollRect, so only about one view's worth of rows
 * plus one exists, however many rows are logically present. Awake reads the row size and gap from
 * the sibling LogScrollViewCell and computes the pool size. Add raises the logical row count,
 * creates pool items through LoadItem until the pool is full, and resizes content. Each frame,
 * Update checks the content position and, in UpdateV or UpdateH, moves rows that scrolled off one
 * end to the other end and rebinds them through UpdateData. Row content comes from the LoadFunc
 * and UpdateFunc callbacks, with a plain Text label when they are null; data indices start at 1.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// 功能：列表重用[类似QQ ScrollView]

// 1.可设置Itemp大小，间隔
// 2.只缓存视图范围+1个数据
// 3.拉动列表获取数据设置中间以减少处理时间[只处理视图范围内的数据]
// 4.列表动态添加数据 [弹幕]

[RequireComponent(typeof(LogScrollViewCell))]
public class LogScrollViewEx : ScrollRect
{
    /// <summary>
    /// Called once per pooled row when it is first created. It receives the row's 1-based data
    /// index and must return an item whose GameObject has a RectTransform.
    /// </summary>
    public delegate LogScrollViewItem OnLoad(int _ItemIndex);
    /// <summary>
    /// Called after a recycled item's DataIndex has been set to its new row, so the handler reads
    /// DataIndex to rebind content.
    /// </summary>
    public delegate void OnUpdate(LogScrollViewItem _Trans);

    // 公有变量
    public OnUpdate UpdateFunc = null;
    public OnLoad LoadFunc = null;

    // 私有变量
    private int m_iDataNum = 0;
    /// <summary>
    /// Pool size, computed in Awake as view length over cell length, rounded up, plus one.
    /// </summary>
    private int m_iItemNum = 0;
    public int ItemNum {get { return m_iItemNum; } }
    /// <summary>
    /// Awake replaces these defaults for whichever of vertical or horizontal is set; Edge values
    /// are lengths along the scroll axis.
    /// </summary>
    private float m_fItemEdge = 20f;
    private float m_fItemSpace = 1f;
    /// <summary>
    /// Row length plus gap, the distance between the starts of two consecutive rows.
    /// </summary>
    private float m_fCellEdge = 21f;
    private float m_fViewEdge = 1f;
    private float m_fContentEdge = 1f;
    /// <summary>
    /// Last clamped content position handled by UpdateV or UpdateH; a frame with the same position
    /// does nothing.
    /// </summary>
    private float m_fPreContentPos = 0f;
    private LogScrollViewCell m_Cell = null;
    /// <summary>
    /// Pooled rows in ascending DataIndex order, with index 0 the first row and index m_iItemNum -
    /// 1 the last; the recycling loops keep this order by rotating the list.
    /// </summary>
    private List<LogScrollViewItem> m_Lists = new List<LogScrollViewItem>();

    // Unity函数
    protected override void Awake()
    {
        m_Cell = this.gameObject.GetComponent<LogScrollViewCell>();
        // Vertical wins when both flags are set; with neither set, the default lengths above stay.
        if (vertical)
        {
            m_fItemEdge = m_Cell.ItemSize.y;
            m_fItemSpace = m_Cell.ItemSpace.y;
            m_fContentEdge = content.rect.height;
            m_fPreContentPos = content.localPosition.y;
            m_fViewEdge = ((RectTransform)transform).rect.height;
        }
        else if (horizontal)
        {
            m_fItemEdge = m_Cell.ItemSize.x;
            m_fItemSpace = m_Cell.ItemSpace.x;
            m_fContentEdge = content.rect.width;
            m_fPreContentPos = content.localPosition.x;
            m_fViewEdge = ((RectTransform)transform).rect.width;
        }

        // Content starts empty at the origin; Add later sets its length from the row count.
        content.sizeDelta = Vector2.zero;
        content.anchoredPosition3D = Vector3.zero;

        m_fCellEdge = m_fItemEdge + m_fItemSpace;
        // Example: a view 400 high with rows 20 high and a gap of 1 gives 21 per cell; 400 / 21
        // rounds up to 20, so the pool has 21 rows, enough to cover the view while rows are partly
        // cut at both ends.
        m_iItemNum = Mathf.CeilToInt(m_fViewEdge / m_fCellEdge) + 1;
    }

    void Update()
    {
        // No pooled rows yet (nothing added, or just cleared), so there is nothing to recycle.
        if (m_Lists.Count <= 0) return;

        // Horizontal handling runs whenever vertical is off, including when horizontal is off too.
        if (vertical) UpdateV();
        else UpdateH();
    }

    // 垂直
    void UpdateV()
    {
        // Content moves up as the user scrolls down, so a larger y means further down the list.
        float fContentPos = content.localPosition.y;

        // 限制范围
        float fMax = m_fContentEdge - m_fViewEdge - m_fCellEdge;
        // Clamps the position into [0, content length - view length - one cell]; when that bound
        // is negative, the next line leaves 0. Example: 100 rows with 21 per cell and rows 20 high
        // give 2099 of content, and a 400 view makes the bound 1678.
        fContentPos = fContentPos > fMax ? fMax : fContentPos;
        fContentPos = fContentPos < 0 ? 0 : fContentPos;

        if (m_fPreContentPos == fContentPos) return;
        // Row k spans about [cell * (k - 1), cell * k) below the content top, so the first pooled
        // row has left the view once the position passes cell times its DataIndex.
        if (fContentPos > m_fPreContentPos)         // 下移
        {
            m_fPreContentPos = fContentPos;
            int iIndex = 0;
            float Judge = m_fCellEdge * m_Lists[0].DataIndex;
            // Each pass moves the front row to just after the current last row; the loop repeats,
            // so a fast scroll across several rows recycles several in one frame.
            while (fContentPos > Judge)
            {
                // 数据多移动
                iIndex = m_Lists[m_iItemNum - 1].DataIndex + 1;
                // Reading m_Lists[m_iItemNum - 1] as the last row relies on the pool holding
                // m_iItemNum items.
                UpdateData(m_Lists[0], iIndex);

                // 移动位置替换ContentPos
                Vector3 Pos = m_Lists[0].transform.localPosition;
                // Centre of row iIndex in content space: with rows 20 high and 21 per cell, row 1
                // sits at -11 and row 2 at -32.
                Pos.y = m_fItemEdge / 2 - m_fCellEdge * iIndex;
                m_Lists[0].transform.localPosition = Pos;
                m_Lists[0].transform.SetAsLastSibling();        // 放在最后覆盖下层

                // 交换队列
                m_Lists.Add(m_Lists[0]);
                // Moving the front entry to the back keeps m_Lists in ascending DataIndex order.
                m_Lists.RemoveAt(0);
                Judge = m_fCellEdge * m_Lists[0].DataIndex;     // 再判断
            }
        }
        else if (fContentPos < m_fPreContentPos)    // 上移
        {
            m_fPreContentPos = fContentPos;
            int iIndex = 0;
            // Scrolling up: the row before the first pooled row enters the view once the position
            // drops below cell * (first DataIndex - 1). Example with 21 per cell: first row 5
            // gives 84; at 70 the last pooled row becomes row 4, the bound becomes 63, and the
            // loop stops.
            float Judge = m_fCellEdge * (m_Lists[0].DataIndex - 1);
            while (fContentPos < Judge)
            {
                iIndex = m_Lists[0].DataIndex - 1;
                UpdateData(m_Lists[m_iItemNum - 1], iIndex);

                Vector3 Pos = m_Lists[m_iItemNum - 1].transform.localPosition;
                Pos.y = m_fItemEdge / 2 - m_fCellEdge * iIndex;
                m_Lists[m_iItemNum - 1].transform.localPosition = Pos;
                // Becomes the first child, so sibling order keeps matching list order.
                m_Lists[m_iItemNum - 1].transform.SetAsFirstSibling();

                m_Lists.Insert(0, m_Lists[m_iItemNum - 1]);
                // Insert shifts the old last row to index m_iItemNum, which RemoveAt then drops,
                // so the list length stays m_iItemNum.
                m_Lists.RemoveAt(m_iItemNum);
                Judge = m_fCellEdge * (m_Lists[0].DataIndex - 1);
            }
        }
    }

    /// <summary>
    /// Mirror of UpdateV along x: content moves left as the user scrolls right, so positions run
    /// from 0 down to -(content - view - cell).
    /// </summary>
    void UpdateH()  // 水平
    {
        float fContentPos = content.localPosition.x;

        // 限制范围
        float fMax = -(m_fContentEdge - m_fViewEdge - m_fCellEdge);
        fContentPos = fContentPos < fMax ? fMax : fContentPos;
        fContentPos = fContentPos > 0 ? 0 : fContentPos;

        if (m_fPreContentPos == fContentPos) return;

        // Once the position is left of -cell times the first row's DataIndex, the first row has
        // left the view on the left.
        if (fContentPos < m_fPreContentPos)    // 下移
        {
            m_fPreContentPos = fContentPos;
            int iIndex = 0;
            float Judge = -m_fCellEdge * m_Lists[0].DataIndex;
            while (fContentPos < Judge)
            {
                iIndex = m_Lists[m_iItemNum - 1].DataIndex + 1;
                UpdateData(m_Lists[0], iIndex);

                Vector3 Pos = m_Lists[0].transform.localPosition;
                // Row iIndex starts at cell * (iIndex - 1); with rows 20 wide and 21 per cell, row
                // 1 centres at 10 and row 2 at 31.
                Pos.x = m_fItemEdge / 2 + m_fCellEdge * (iIndex - 1);
                m_Lists[0].transform.localPosition = Pos;
                m_Lists[0].transform.SetAsLastSibling();        // 放在最后覆盖下层

                m_Lists.Add(m_Lists[0]);
                m_Lists.RemoveAt(0);
                Judge = -m_fCellEdge * m_Lists[0].DataIndex;
            }
        }
        else if (fContentPos > m_fPreContentPos)
        {
            m_fPreContentPos = fContentPos;
            int iIndex = 0;
            float Judge = -m_fCellEdge * (m_Lists[0].DataIndex - 1);
            // Scrolling back right: the row before the first re-enters once the position rises
            // above -cell * (first DataIndex - 1).
            while (fContentPos > Judge)
            {
                iIndex = m_Lists[0].DataIndex - 1;
                UpdateData(m_Lists[m_iItemNum - 1], iIndex);

                Vector3 Pos = m_Lists[m_iItemNum - 1].transform.localPosition;
                Pos.x = m_fItemEdge / 2 + m_fCellEdge * (iIndex - 1);
                m_Lists[m_iItemNum - 1].transform.localPosition = Pos;
                m_Lists[m_iItemNum - 1].transform.SetAsFirstSibling();

                m_Lists.Insert(0, m_Lists[m_iItemNum - 1]);
                m_Lists.RemoveAt(m_iItemNum);
                Judge = -m_fCellEdge * (m_Lists[0].DataIndex - 1);
            }
        }
    }

    // 增加数据
    public void Add(int _iNum = 1)
    {
        // 添加数据
        if (m_iDataNum <= m_iItemNum)
        {
            // Items are only created while the pool is not full. Example: a pool of 21 holding 18
            // rows and Add(5) creates rows 19 to 21 only; rows 22 and 23 are counted and shown
            // later through recycling.
            int iMax = System.Math.Min(m_iItemNum - m_iDataNum, _iNum);
            for (int i = 1; i <= iMax; ++i)
            {
                LoadItem(m_iDataNum + i);
            }
        }
        // The count grows by the full amount even when no new items were created.
        m_iDataNum += _iNum;

        // 改变滚动范围
        m_fContentEdge = m_fCellEdge * (m_iDataNum - 1) + m_fItemEdge;
        if (vertical)
        {
            // In a vertical ScrollRect, normalizedPosition (1, 0) is the bottom end; the
            // horizontal branch sets the same value, which is the right end there.
            this.normalizedPosition = new Vector2(1, 0);    // 刷新位置需要重新拉动
            content.sizeDelta = new Vector2(0, m_fContentEdge);
        }
        else if (horizontal)
        {
            this.normalizedPosition = new Vector2(1, 0);    // 刷新位置需要重新拉动
            content.sizeDelta = new Vector2(m_fContentEdge, 0);
        }
    }

    // 清理数据
    public void Clear()
    {
        // Destroys every pooled GameObject; a later Add rebuilds the pool from row 1.
        foreach (var Value in m_Lists)
        {
            UnityEngine.Object.Destroy(Value.gameObject);
        }
        m_Lists.Clear();

        m_iDataNum = 0;
        m_fContentEdge = 0;
        content.sizeDelta = Vector2.zero;
        // (1, 1) is the top of a vertical list and the right end of a horizontal one.
        this.normalizedPosition = new Vector2(1, 1);    // 刷新位置
    }

    // 单个Item加载
    void LoadItem(int _ItemIndex)
    {
        LogScrollViewItem Item = null;
        // D3 pads to three digits, so row 7 is named Item007,Data007.
        string StrName = string.Format("Item{0:D3},Data{1:D3}", _ItemIndex, _ItemIndex);    // 调试观察命名

        #region 加载脚本
        // Without a LoadFunc, a bare GameObject with a Text label showing its name serves as the
        // row.
        if (null != LoadFunc) Item = LoadFunc(_ItemIndex);
        else
        {
            GameObject Obj = new GameObject();
            Text TemText = Obj.AddComponent<Text>();
            TemText.font = Font.CreateDynamicFontFromOSFont("Arial", 14);
            TemText.text = StrName;

            Item = Obj.AddComponent<LogScrollViewItem>();
        }
        // ItemIndex stays the row this item was created for; only DataIndex changes when
        // UpdateData recycles it.
        Item.ItemIndex = _ItemIndex;
        Item.DataIndex = _ItemIndex;
        Item.name = StrName;
        #endregion

        // Layer 5 is Unity's built-in UI layer.
        Item.gameObject.layer = 5;  // UI
        // 设置位置
        RectTransform ChildRect = Item.gameObject.GetComponent<RectTransform>();
        ChildRect.SetParent(content.transform);
        ChildRect.localScale = Vector3.one;
        ChildRect.anchorMin = new Vector2(0, 1);
        ChildRect.anchorMax = new Vector2(0, 1);

        // Items take their size from LogScrollViewCell, whatever size LoadFunc gave them.
        ChildRect.sizeDelta = m_Cell.ItemSize;
        if (vertical)
        {
            // Vertical rows are centred half a row width in from the left, with y from the same
            // formula as UpdateV.
            ChildRect.localPosition = new Vector3(m_Cell.ItemSize.x / 2, m_fItemEdge / 2 - m_fCellEdge * _ItemIndex, 0);
        }
        else
        {
            // Horizontal rows sit half a row height below the top, with x from the same formula as
            // UpdateH.
            ChildRect.localPosition = new Vector3(m_fItemEdge / 2 + m_fCellEdge * (_ItemIndex - 1), -m_Cell.ItemSize.y / 2, 0);
        }

        m_Lists.Add(Item);
    }

    // 更新数据
    public void UpdateData(LogScrollViewItem _Item, int _iDataIndex)
    {
        // DataIndex is set before the callback so that UpdateFunc sees the new row.
        _Item.DataIndex = _iDataIndex;

        if (null != UpdateFunc) UpdateFunc(_Item);
        else
        {
            // The default path only relabels a Text on the item itself; an item without one keeps
            // its old label.
            string StrName = string.Format("Item{0:D3},Data{1:D3}", _Item.ItemIndex, _iDataIndex);      // 调试观察命名
            Text ChildText = _Item.gameObject.GetComponent<Text>();
            if (null != ChildText)
            {
                ChildText.text = StrName;
                ChildText.gameObject.name = StrName;
            }
        }
    }
}
