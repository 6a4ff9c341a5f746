/*
 * Adds an inspector button that saves a PNG screenshot whose name holds a millisecond timestamp.
 */
using UnityEngine;
using Sirenix.OdinInspector;
using System;

public class ScreenshotTaker : MonoBehaviour
{
   [Button]
   public void MakeScreenshot()
   {
      ScreenCapture.CaptureScreenshot($"screenshot_{DateTime.Now:yyyyMMddHHmmssfff}.png");
   }
}
