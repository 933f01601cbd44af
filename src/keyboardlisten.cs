/*
 * Turns keyboard presses into integer-array events for OnEvent each frame. Fourteen letter keys
 * send {0, index, 50} on press and {1, index, 0} on release. Escape or Break pops and runs the top
 * back-stack handler. With IsListenOther set, the arrow keys and Return send two-element arrays.
 */
using UnityEngine;

public class keyboardlisten : MonoBehaviour {
    public bool isListen;
    /// <summary>
    /// Receives every key event. Letter keys send arrays of length 3, while arrow and Return keys
    /// send length 2, so a handler that reads the third element needs to check Length first.
    /// </summary>
    public IntArrayDelegate OnEvent;

    public bool IsListenOther;
    public void Update()
    {
        // Polling continues when either isListen is true or a handler is set, and stops only when
        // both are off; a set OnEvent alone therefore keeps both the keys and Escape active.
        if (isListen == false && OnEvent == null)
        {
            return;
        }
        JudgeKeyState();

    }
    void JudgeKeyState()
    {
        // Indices follow the key order: A S D F G H J K L give 0 to 8, and Y U I O P give 9 to 13.
        // Example: pressing S sends {0, 1, 50} on the press frame and {1, 1, 0} on the release
        // frame.
        if (Input.GetKeyDown(KeyCode.A))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 0, 50 });
        }
        if (Input.GetKeyUp(KeyCode.A))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 0, 0 });
        }

        if (Input.GetKeyDown(KeyCode.S))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 1, 50 });
        }
        if (Input.GetKeyUp(KeyCode.S))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 1, 0 });
        }
        
        if (Input.GetKeyDown(KeyCode.D))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 2, 50 });
        }
        if (Input.GetKeyUp(KeyCode.D))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 2, 0 });
        }
        if (Input.GetKeyDown(KeyCode.F))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 3, 50 });
        }
        if (Input.GetKeyUp(KeyCode.F))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 3, 0 });
        }
        if (Input.GetKeyDown(KeyCode.G))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 4, 50 });
        }
        if (Input.GetKeyUp(KeyCode.G))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 4, 0 });
        }
        if (Input.GetKeyDown(KeyCode.H))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 5, 50 });
        }
        if (Input.GetKeyUp(KeyCode.H))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 5, 0 });
        }
        if (Input.GetKeyDown(KeyCode.J))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 6, 50 });
        }
        if (Input.GetKeyUp(KeyCode.J))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 6, 0 });
        }
        if (Input.GetKeyDown(KeyCode.K))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 7, 50 });
        }
        if (Input.GetKeyUp(KeyCode.K))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 7, 0 });
        }
        if (Input.GetKeyDown(KeyCode.L))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 8, 50 });
        }
        if (Input.GetKeyUp(KeyCode.L))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 8, 0 });
        }
        if (Input.GetKeyDown(KeyCode.Y))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 9, 50 });
        }
        if (Input.GetKeyUp(KeyCode.Y))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 9, 0 });
        }
        if (Input.GetKeyDown(KeyCode.U))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 10, 50 });
        }
        if (Input.GetKeyUp(KeyCode.U))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 10, 0 });
        }
        if (Input.GetKeyDown(KeyCode.I))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 11, 50 });
        }
        if (Input.GetKeyUp(KeyCode.I))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 11, 0 });
        }
        if (Input.GetKeyDown(KeyCode.O))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 12, 50 });
        }
        if (Input.GetKeyUp(KeyCode.O))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 12, 0 });
        }
        if (Input.GetKeyDown(KeyCode.P))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 0, 13, 50 });
        }
        if (Input.GetKeyUp(KeyCode.P))
        {
            if (OnEvent != null)
                OnEvent(new int[] { 1, 13, 0 });
        }
        // Escape works without OnEvent: it invokes the delegate popped from StaticData's back
        // stack, such as a UIbase panel's Break.
        if (Input.GetKeyDown(KeyCode.Escape)|| Input.GetKeyDown(KeyCode.Break))
        {
            StaticData.PopBackStack()();
        }

        // These events reuse a first element of 0 with second values 5, 3 and 4, which are also
        // letter-key indices; only the array length tells them apart.
        if (IsListenOther)
        {
            if (Input.GetKeyDown(KeyCode.UpArrow))
            {
                if (OnEvent != null)
                    OnEvent(new int[] { 0,5 });
            }
            if (Input.GetKeyDown(KeyCode.DownArrow))
            {
                if (OnEvent != null)
                    OnEvent(new int[] { 0,3 });
            }
            if (Input.GetKeyDown(KeyCode.Return))
            {
                if (OnEvent != null)
                    OnEvent(new int[] { 0,4 });
            }
        }


    }
}
