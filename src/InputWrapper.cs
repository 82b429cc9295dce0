/*
 * Reads the first touch on screen, giving its phase and its screen position. Both calls fall back
 * to a sentinel value when there is no touch.
 */
using UnityEngine;

public static class InputWrapper
{
    static Vector3 TouchPosition = Vector3.zero;

    public static TouchInfo GetTouchInfo()
    {
        if (Input.touchCount > 0)
        {
            return (TouchInfo)Input.GetTouch(0).phase;
        }

        return TouchInfo.None;
    }

    /// <summary>
    /// Only x and y are written to the shared static vector, so z stays 0. With no touch the result
    /// is (-1, -1, -1).
    /// </summary>
    public static Vector3 GetTouchScreenPosition()
    {
        if (Input.touchCount > 0)
        {
            Touch touch = Input.GetTouch(0);

            TouchPosition.x = touch.position.x;
            TouchPosition.y = touch.position.y;

            return TouchPosition;
        }

        return -Vector3.one;
    }
}
