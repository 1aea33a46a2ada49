/*
 * Each frame sets this object's size to the bounding box of its children that have a
 * RectTransform, taking each child's UITools position as its low corner and its rect size as its
 * extent; width and height mirror the result.
 */
using UnityEngine;

public class ExpandLikeChildsBound : MonoBehaviour
{
    // ---------------------------------------------------------------------------
    [ShowOnly]
    public float width;
    [ShowOnly]
    public float height;

    // ---------------------------------------------------------------------------
    void Start()
    {
    }

    // ---------------------------------------------------------------------------
    void Update()
    {
        if (transform.childCount == 0)
        {
            return;
        }

        // Start inverted so the first measured child sets both corners.
        Vector2 min = new Vector2(float.MaxValue, float.MaxValue);
        Vector2 max = new Vector2(float.MinValue, float.MinValue);

        for (int i = 0; i < transform.childCount; i++)
        {
            GameObject child = transform.GetChild(i).gameObject;
            RectTransform rt = child.GetComponent<RectTransform>();
            if (rt != null)
            {
                Vector2 childPos    = UITools.GetPosition(child);
                Vector2 childSize   = rt.rect.size;

                if (childPos.x < min.x) {
                    min.x = childPos.x;
                }
                if (childPos.y < min.y) {
                    min.y = childPos.y;
                }

                if ((childPos.x + childSize.x) > max.x) {
                    max.x = (childPos.x + childSize.x);
                }
                if ((childPos.y + childSize.y) > max.y) {
                    max.y = (childPos.y + childSize.y);
                }
            }
        }

        // Children at (0,0) sized (50,20) and at (30,10) sized (40,40) give min (0,0), max
        // (70,50), size (70,50).
        Vector2 totalSize = max - min;

        // Only the size is set; the position stays.
        UITools.SetSize(gameObject, totalSize);

        width   = totalSize.x;
        height  = totalSize.y;
    }

}
