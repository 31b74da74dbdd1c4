// Stands in for NGUI's UIGrid: lays its children out in rows or columns of fixed-size cells.
using System.Collections.Generic;
using UnityEngine;

public class UIGrid : MonoBehaviour
{
    public enum Arrangement
    {
        Horizontal,
        Vertical,
    }

    /// <summary>Horizontal fills a row left to right, Vertical a column top to bottom.</summary>
    public Arrangement arrangement = Arrangement.Horizontal;

    /// <summary>Cells per row (or column) before starting the next; 0 puts every child in one line.</summary>
    public int maxPerLine = 0;

    public float cellWidth = 200f;
    public float cellHeight = 200f;

    /// <summary>Set to lay the children out on the next Update.</summary>
    public bool repositionNow = false;

    /// <summary>Children in name order instead of hierarchy order.</summary>
    public bool sorted = false;

    /// <summary>Inactive children take no cell.</summary>
    public bool hideInactive = true;

    bool mStarted = false;

    void Start()
    {
        mStarted = true;
        Reposition();
    }

    void Update()
    {
        if (repositionNow)
        {
            repositionNow = false;
            Reposition();
        }
    }

    /// <summary>
    /// Places the children (active ones only, when hideInactive) one cell apart from the grid's
    /// origin: x grows by cellWidth, y drops by cellHeight; each keeps its own z. Before Start it
    /// waits for Start.
    /// </summary>
    public void Reposition()
    {
        if (!mStarted)
        {
            repositionNow = true;
            return;
        }

        List<Transform> list = new List<Transform>();
        Transform myTrans = transform;
        for (int i = 0; i < myTrans.childCount; ++i)
        {
            Transform t = myTrans.GetChild(i);
            if (t != null && (!hideInactive || t.gameObject.activeSelf))
            {
                list.Add(t);
            }
        }

        if (sorted)
        {
            // A stable sort by name, so children with equal names keep their order.
            List<Transform> byName = new List<Transform>(list);
            list.Sort((a, b) =>
            {
                int c = string.CompareOrdinal(a.name, b.name);
                return c != 0 ? c : byName.IndexOf(a).CompareTo(byName.IndexOf(b));
            });
        }

        int x = 0;
        int y = 0;
        foreach (Transform t in list)
        {
            float depth = t.localPosition.z;
            t.localPosition = (arrangement == Arrangement.Horizontal)
                ? new Vector3(cellWidth * x, -cellHeight * y, depth)
                : new Vector3(cellWidth * y, -cellHeight * x, depth);

            if (++x >= maxPerLine && maxPerLine > 0)
            {
                x = 0;
                ++y;
            }
        }
    }
}
