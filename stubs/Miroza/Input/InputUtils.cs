// Working replacement of the maker's InputUtils (global namespace): pointer 0 is the mouse, read from UnityEngine.Input;
// part of the replacement of the Miroza framework, written from the game's callers.
using UnityEngine;

public static class InputUtils
{
    /// <summary>True in the frame the pointer went down. Only pointer 0 (the mouse) exists.</summary>
    public static bool OnPressed(int index = 0)
    {
        return index == 0 && Input.GetMouseButtonDown(0);
    }

    /// <summary>True while the pointer is down.</summary>
    public static bool OnHeld(int index = 0)
    {
        return index == 0 && Input.GetMouseButton(0);
    }

    /// <summary>True in the frame the pointer went up.</summary>
    public static bool OnReleased(int index = 0)
    {
        return index == 0 && Input.GetMouseButtonUp(0);
    }

    /// <summary>The pointer's screen position; zero for a pointer that does not exist.</summary>
    public static Vector2 GetTouchPosition(int index = 0)
    {
        if (index != 0)
            return Vector2.zero;
        return Input.mousePosition;
    }
}
