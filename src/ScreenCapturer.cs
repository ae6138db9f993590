/*
 * Copies the rendered screen into a UI texture: Capture only sets a flag, and OnPostRender, which
 * runs after the camera has rendered, reads the finished frame.
 */
using UnityEngine;

public class ScreenCapturer : MonoBehaviourEx
{
    public UITexture screenShot;

    public void Capture()
    {
        waitingForScreenShot = true;
    }

    public void CleanUp()
    {
        Destroy(screenShot.mainTexture);
    }

    protected bool waitingForScreenShot = false;
    private void OnPostRender()
    {
        if (waitingForScreenShot)
        {
            waitingForScreenShot = false;
            Texture2D snap = new Texture2D(Screen.width, Screen.height);
            snap.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
            snap.Apply();

            screenShot.mainTexture = snap;
            screenShot.MakePixelPerfect();
            UIRoot root = NGUITools.FindInParents<UIRoot>(this.gameObject);
            // Flexible roots clamp the height to the root's range and scale the width to keep the
            // aspect ratio, e.g. 2048×1536 with a maximum of 1080 gives 1440×1080; otherwise the
            // pixel-perfect size is divided by the retina scale.
            if (root.scalingStyle == UIRoot.Scaling.Flexible)
            {
                screenShot.height = Mathf.Clamp(Screen.height, root.minimumHeight, root.maximumHeight);
                screenShot.width = (int) Mathf.Ceil(Screen.width * (screenShot.height / (float) Screen.height));
            }
            else
            {
                screenShot.width = (int) Mathf.Ceil(screenShot.width / Platformer.CurRetinaScale);
                screenShot.height = (int) Mathf.Ceil(screenShot.height / Platformer.CurRetinaScale);
            }
        }
    }
}
