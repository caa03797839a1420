/*
 * Confines the cursor to the window and enables game mouse movement.
 */
using UnityEngine;

public static class Mouse
{
    public static bool canMove = false;

    public static void SetGameMouse ()
    {
        Cursor.lockState = CursorLockMode.Confined;
        canMove = true;
    }
}
