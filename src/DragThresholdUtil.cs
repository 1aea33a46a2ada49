/*
 * Scales the drag threshold to screen density once at startup.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class DragThresholdUtil : MonoBehaviour
{
    void Start()
    {
        int threshold = EventSystem.current.pixelDragThreshold;
        // At 320 dpi a threshold of 10 becomes 20; Max keeps the original when dpi is lower or
        // reported as zero.
        EventSystem.current.pixelDragThreshold = Mathf.Max(threshold, (int)(threshold * Screen.dpi / 160f));
        Debug.Log("DragThresholdUtil is set to : " + EventSystem.current.pixelDragThreshold);
    }
}
