// Stand-in for DOTween (Demigiant's tweening library), written for this project: rotation paths.
using UnityEngine;

namespace DG.Tweening.Plugins.Options
{
    public struct RotateOptions
    {
        public RotateMode rotateMode;

        // Fast turns each Euler angle the short way round; FastBeyond360 goes as written.
        public Vector3 Lerp(Vector3 from, Vector3 to, float t)
        {
            Vector3 change = to - from;
            if (rotateMode == RotateMode.Fast)
            {
                change = new Vector3(Shortest(change.x), Shortest(change.y), Shortest(change.z));
            }
            return from + change * t;
        }

        private static float Shortest(float angle)
        {
            return angle - 360f * System.MathF.Floor((angle + 180f) / 360f);
        }
    }
}
