/*
 * On Awake, sets the CanvasScaler to match height when the camera is wider than 9:16 portrait,
 * otherwise to match width.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScaleController : MonoBehaviour
{
    [SerializeField]
    private CanvasScaler scaler;
    [SerializeField]
    private Camera mainCamera;
    
    private void Awake()
    {
        if (scaler != null && mainCamera != null)
        {
            Debug.Log($"[CanvasScaleController - Rescale] Aspect = {mainCamera.aspect:0.0000}, 9/16 = {9f / 16f:0.0000}, 3/4 = {3f / 4f:0.0000}");
            
            // For example, a 3:4 tablet (0.75) matches height, while an exact 9:16 phone (0.5625)
            // is not greater and matches width.
            if (mainCamera.aspect > 9f / 16f)
            {
                scaler.matchWidthOrHeight = 1f;
            }
            else
            {
                scaler.matchWidthOrHeight = 0f;
            }
        }
    }
}
