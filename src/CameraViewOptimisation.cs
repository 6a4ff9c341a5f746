/*
 * Fits the camera to a set of world anchor points by projecting them to screen pixels, scaling the
 * orthographic size so their bounding box fits the pixel size of targetScreenSpace, and sliding
 * the camera so the anchors' centre meets that rect's centre. Calibration is queued on Start and
 * 0.25 s after each banner change. Each run starts from the camera's current size and position.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Game.Advertisement;
using Utilities;

public class CameraViewOptimisation : MonoBehaviour
{
    [SerializeField] private List<Transform> anchorPoints = new List<Transform>();
    [SerializeField] private Camera targetCamera;

    [SerializeField] private RectTransform targetScreenSpace;
    [SerializeField] private Canvas targetCanvas;
    [SerializeField] private RectTransform saveArea;

    private Vector2 screenSize;
    private float initialOffsetY;
    public Vector2 ScreenSize
    {
        get
        {
            // A zero vector marks the screen size as not yet read; it is then read once and
            // cached.
            if (screenSize == default(Vector2))
            {
                screenSize = new Vector2(Screen.width, Screen.height);
            }
            return screenSize;
        }
    }
    public float PixelsPerUnit
    {
        get
        {
            // Orthographic view height is 2 × orthographicSize, e.g. 1920 px over size 5 gives 192
            // px per unit.
            return ScreenSize.y / (targetCamera.orthographicSize * 2);
        }
    }
    private void Start()
    {
        initialOffsetY = saveArea.anchorMin.y;
        StartCoroutine(CoroutineUtils.Delay(new WaitForEndOfFrame(), ScreenCalibrate));

        Ad.BannerStateChanged += OnBannerStateChange;
    }
    private List<Vector3> AnchorPointsOnScreen => anchorPoints.Select(x => targetCamera.WorldToScreenPoint(x.position)).ToList();
    public void ScreenCalibrate()
    {
        var points = AnchorPointsOnScreen;
        var screenSizeInPixels = Vector2.Scale(targetScreenSpace.rect.size, targetCanvas.transform.localScale);
        var minX = points.Min(x => x.x);
        var minY = points.Min(x => x.y);
        var maxX = points.Max(x => x.x);
        var maxY = points.Max(x => x.y);
        var rectOnScreen = new Vector2(maxX - minX, maxY - minY);

        // The larger ratio wins so both spans fit, e.g. anchors spanning 800×600 px in a 1000×1000
        // px area give 0.8, and scaling the size by 0.8 stretches the 800 px span to 1000.
        var sizeScale = Mathf.Max(rectOnScreen.x / screenSizeInPixels.x, rectOnScreen.y / screenSizeInPixels.y);
        targetCamera.orthographicSize *= sizeScale;

        var anchorCenter = Vector2.zero;
        // AnchorPointsOnScreen is evaluated again, so the centre uses positions re-projected after
        // the zoom.
        AnchorPointsOnScreen.ForEach(x => anchorCenter += (Vector2)x);
        anchorCenter /= AnchorPointsOnScreen.Count;

        var screenSpaceCenter = (Vector2)targetScreenSpace.position;
        var delta = (screenSpaceCenter - anchorCenter) / PixelsPerUnit;


        // Screen X maps to world X and screen Y to world Z.
        targetCamera.transform.position = targetCamera.transform.position.SetX(targetCamera.transform.position.x - delta.x);
        targetCamera.transform.position = targetCamera.transform.position.SetZ(targetCamera.transform.position.z - delta.y);
    }

    private void OnBannerStateChange(bool isEnabled)
    {
        // Banner height scaled to full screen width, e.g. 320×50 on a 1080 px screen gives 168.75
        // px, then divided by the canvas Y scale into canvas units.
        var height = Ad.BannerSize.y * ((float)Screen.width / Ad.BannerSize.x);
        saveArea.offsetMin = new Vector2(0f, isEnabled ? height / targetCanvas.transform.localScale.y : 0f);

        Debug.Log($"BannerSize = {Ad.BannerSize}; OffsetMin = {saveArea.offsetMin}; State = {isEnabled}");
        StartCoroutine(CoroutineUtils.Delay(new WaitForSeconds(0.25f), ScreenCalibrate));
    }   
}
