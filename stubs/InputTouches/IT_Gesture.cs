// Stand-in for the InputTouches plug-in's gesture detector (not the real plug-in): a swipe from the pointer going down and up.
using System;
using UnityEngine;

public class SwipeInfo
{
    public Vector2 startPoint, endPoint;
    // Degrees counter-clockwise from the right, 0..360 (screen y points up).
    public float angle;
}

public class IT_Gesture : MonoBehaviour
{
    public delegate void SwipeEndHandler(SwipeInfo sw);
    public static event SwipeEndHandler onSwipeEndE;

    [SerializeField] bool pressing;
    [SerializeField] Vector2 start;

    void Update()
    {
        if (Input.GetMouseButtonDown(0)) { pressing = true; start = Input.mousePosition; }
        if (!Input.GetMouseButtonUp(0) || !pressing) return;
        pressing = false;
        Vector2 end = Input.mousePosition;
        float angle = (float)(Math.Atan2(end.y - start.y, end.x - start.x) * 180.0 / Math.PI);
        if (angle < 0f) angle += 360f;
        if (onSwipeEndE != null) onSwipeEndE(new SwipeInfo { startPoint = start, endPoint = end, angle = angle });
    }

    internal static void ResetState() { onSwipeEndE = null; }
}
