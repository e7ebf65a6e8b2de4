/*
 * Stacks child rects along one axis, also in edit mode. Each child is placed at a running offset,
 * and its size plus fadding is added to that offset. Update re-lays out the children when their
 * count changes or when any child's transform reports hasChanged.
 */
using UnityEngine;

[ExecuteInEditMode]
public class DynamicCellSizeLayoutGroup : MonoBehaviour
{
    public bool IsHorizontalSort = true;
    public bool ForceExpendOtherSize = true;
    public float fadding = 0.0f;
    public bool ReverseSort = false;

    private int lastChildCount = 0;

    void Start ()
    {
        lastChildCount = this.transform.childCount;
        ResizeAllElements();
    }

    void Update ()
    {
        // A change in child count forces a full relayout and skips the per-child check that frame.
        if (lastChildCount != this.transform.childCount)
        {
            lastChildCount = this.transform.childCount;
            ResizeAllElements();
            return;
        }

        for (var i = 0; i < this.transform.childCount; ++i)
        {
            var t = this.transform.GetChild(i);
            if (t.hasChanged)
            {
                ResizeAllElements();
                break;
            }
        }
    }

    public void ResizeAllElements()
    {
        float offset = 0.0f;
        for(int i = 0; i < this.transform.childCount; ++i)
        {
            var rectTs = this.transform.GetChild(i).GetComponent<RectTransform>();
            var pos = new Vector2();
            if (IsHorizontalSort)
            {
                pos.x = offset;
                pos.y = 0.0f;
            }
            else
            {
                pos.x = 0.0f;
                pos.y = offset;
            }
            // Copies this object's cross-axis size onto each child: height for horizontal
            // stacking, width for vertical stacking.
            if (ForceExpendOtherSize)
            {
                var size = rectTs.sizeDelta;
                if (IsHorizontalSort)
                    size.y = GetComponent<RectTransform>().sizeDelta.y;
                else
                    size.x = GetComponent<RectTransform>().sizeDelta.x;

                rectTs.sizeDelta = size;
            }

            rectTs.anchoredPosition = pos;

            // With widths 100 and 50 and fadding 10, children sit at x 0 and 110. ReverseSort
            // negates each step, giving 0 and -110.
            if (IsHorizontalSort)
                offset += (rectTs.sizeDelta.x + fadding) * ((!ReverseSort) ? 1.0f : -1.0f);
            else
                offset += (rectTs.sizeDelta.y + fadding) * ((!ReverseSort) ? 1.0f : -1.0f);
        }
    }
}
