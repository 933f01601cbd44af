/*
 * Declares the MIDI type options and the callback delegate types shared across the game;
 * IntArrayDelegate takes params, so a caller can pass a code inline, as sendMessage(2) does.
 */
using System;

public enum EMidiType
{
    E17,        // Double Hand   Min 17
    E14,        // Double Hand   Min 14
    E10,        // Single Hand   Min 10
    Ec,
}

public delegate void FloatDelegate(float delta);
public delegate void IntArrayDelegate(params int[] a);
public delegate void ObjectDelegate(object o);
public delegate void StringDelegate(string str);
public delegate void VoidDelegate();

/* ObjectDelegate  use WWW,event callback or IEnumerator            */
/* use delegate parameter */
/* IntArrayDelegate use one or multiple request step parameter*/
/* StringDelegate   use scene name path or string request*/
/* FloatDelegate    use delta time(change progress few)*/
