/*
 * Each frame resizes this object to its first child's size plus padding on the axes flagged to
 * expand, keeping its own size on the other axes.
 */
using UnityEngine;

public class ExpandLikeChild : MonoBehaviour
{
    // ---------------------------------------------------------------------------
    public bool expandHorizontaly;
    public bool expandVerticaly;
    public int addHorizontaly;
    public int addVerticaly;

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
        // With no child the size is left as is.
        if (transform.childCount == 0)
        {
            return;
        }

        GameObject child = transform.GetChild(0).gameObject;

        Vector2 parentSize = UITools.GetSize(gameObject);
        Vector2 childSize = UITools.GetSize(child);
        // A child 100 wide with addHorizontaly 20 gives a width of 120.
        width   = (expandHorizontaly) ? childSize.x + addHorizontaly : parentSize.x;
        height  = (expandVerticaly)   ? childSize.y + addVerticaly : parentSize.y;

        UITools.SetSize(gameObject, new Vector2(width, height));
    }

}
