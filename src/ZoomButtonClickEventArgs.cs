/*
 * An event payload that carries no data beyond System.EventArgs.
 */
using UnityEngine;

public class ZoomButtonClickEventArgs : System.EventArgs
{
    public ZoomButtonClickEventArgs()
    { 
    }
}
