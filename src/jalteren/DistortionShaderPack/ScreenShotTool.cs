/*
 * Saves a screenshot to 4KScreenshot.png whenever S is pressed, and each capture overwrites the
 * previous file.
 */
namespace jalteren.DistortionShaderPack
{
    public class ScreenShotTool : UnityEngine.MonoBehaviour
    {
        void Update()
        {
            if (UnityEngine.Input.GetKeyDown(UnityEngine.KeyCode.S))
                UnityEngine.ScreenCapture.CaptureScreenshot("4KScreenshot.png");
        }


        private void OnGUI()
        {
        }
    }
}
