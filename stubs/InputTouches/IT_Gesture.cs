// Stand-in for InputTouches' gesture class IT_Gesture (with the two flags this project added to it):
// the host raises drags and pinches through SendDragging/SendPinch. The game only sets the two flags
// and never reads them, so it relies on the library to drop gestures: nothing is delivered while a
// touch that began on the UI is held (isTouchDownUI) or while the camera jumps (isJumpping).
using UnityEngine;

public struct DragInfo
{
    /// <summary>The movement of the drag this frame, in screen pixels.</summary>
    public Vector2 delta;
    public DragInfo(Vector2 delta) { this.delta = delta; }
}

public struct PinchInfo
{
    /// <summary>The change of the distance between the two fingers this frame, in pixels (positive spreads).</summary>
    public float magnitude;
    public PinchInfo(float magnitude) { this.magnitude = magnitude; }
}

public static class IT_Gesture
{
    public delegate void DraggingHandler(DragInfo dragInfo);
    public delegate void PinchHandler(PinchInfo pinchInfo);

    public static event DraggingHandler onDraggingE;
    public static event PinchHandler onPinchE;

    /// <summary>Set by the game while a touch that began on the UI is held.</summary>
    public static bool isTouchDownUI;
    /// <summary>Set by the game while the camera jumps to a target.</summary>
    public static bool isJumpping;
    /// <summary>What GetDPIFactor answers (screen dpi over the library's reference dpi); 1 here.</summary>
    public static float dpiFactor = 1f;

    public static float GetDPIFactor() => dpiFactor;

    static bool Blocked => isTouchDownUI || isJumpping;

    /// <summary>Raises onDraggingE; returns false (and delivers nothing) while blocked or with no listener.</summary>
    public static bool SendDragging(DragInfo dragInfo)
    {
        var handler = onDraggingE;
        if (Blocked || handler == null) return false;
        handler(dragInfo);
        return true;
    }

    /// <summary>Raises onPinchE; returns false (and delivers nothing) while blocked or with no listener.</summary>
    public static bool SendPinch(PinchInfo pinchInfo)
    {
        var handler = onPinchE;
        if (Blocked || handler == null) return false;
        handler(pinchInfo);
        return true;
    }
}
