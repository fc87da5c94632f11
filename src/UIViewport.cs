using UnityEngine;

[ExecuteInEditMode]
[RequireComponent(typeof(Camera))]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public Transform topLeft;           // Transform marking the top-left corner of the rectangle
    public Transform bottomRight;       // Transform marking the bottom-right corner of the rectangle

    public float fullSize = 1f;         // Height of the camera when the viewport is at its largest

    Camera mCam;

    void Start ()
    {
        mCam = GetComponent<Camera>();
        if (sourceCamera == null) sourceCamera = Camera.main;
    }

    void LateUpdate ()
    {
        // If either corner is unset, the camera is left as it is; if topLeft is inactive, the
        // camera is disabled.
        if (topLeft != null && bottomRight != null)
        {
            if (topLeft.gameObject.activeInHierarchy)
            {
                Vector3 v0 = sourceCamera.WorldToScreenPoint(topLeft.position);
                Vector3 v1 = sourceCamera.WorldToScreenPoint(bottomRight.position);

                // Create the rect from the viewport
                Rect rect = new Rect(v0.x / Screen.width, v1.y / Screen.height,
                    (v1.x - v0.x) / Screen.width, (v0.y - v1.y) / Screen.height);

                // On a 1000x800 screen with corners at (100,700) and (500,300), the rect is (0.1,
                // 0.375, 0.4, 0.5) and orthoSize is half of fullSize.
                float orthoSize = fullSize * rect.height;
                // Camera properties are only assigned when the value changes.
                if (rect != mCam.rect) mCam.rect = rect;
                if (mCam.orthographicSize != orthoSize) mCam.orthographicSize = orthoSize;
                mCam.enabled = true;
            }
            else mCam.enabled = false;
        }
    }
}
