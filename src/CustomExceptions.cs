/*
 * Menu actions that deliberately raise a managed exception, a null dereference, a stack overflow
 * or a native crash, plus a way back to the cheat scene.
 */
using UnityEngine;
using PrivoTro.DragonFire;
using System;

public class CustomExceptions : MenuState {
    public void ApplicationException() {
        throw new ApplicationException();
    }

    public void NullReferenceException()
    {
        GameObject go = null;
        Debug.Log(go.name);
    }

    public void StackOverlowException()
    {
        OverflowStack(1, 2, 3);
    }

    /// <summary>
    /// Has no base case, and each call makes two more, so it recurses until the stack runs out.
    /// </summary>
    public int OverflowStack(int first, int second, int third)
    {
        return OverflowStack(third, second, first)
            + OverflowStack(second, third, first + 1);
    }
     
    public void NativeCrash()
    {
        NativeTools.Instance.SimulateNativeCrash();
    }

    public void GoBack()
    {
        LevelLoader.LoadScene("CheatScene", true, false, null);
    }
}
