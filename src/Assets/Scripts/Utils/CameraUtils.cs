/*
 * Extension methods that give an orthographic camera's visible height and width in world units,
 * width being height times aspect.
 */
using UnityEngine;

namespace Assets.Scripts.Utils
{
    public static class CameraUtils
    {
        public static float GetCameraHeightInUnits(this Camera camera)
        {
            // orthographicSize is half the vertical extent, so size 5 gives a height of 10 units.
            return 2.0f * camera.orthographicSize;
        }

        public static float GetCameraWidthInUnits(this Camera camera)
        {
            return camera.GetCameraHeightInUnits() * camera.aspect;
        }
    }
}
