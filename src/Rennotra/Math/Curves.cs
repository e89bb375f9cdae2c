using UnityEngine;

namespace Rennotra.Math
{
    public static class Curves
    {
        /// <summary>
        /// Eases in and out from (0,0) to (1,1).
        /// </summary>
        public static AnimationCurve CreateSmoothCurve()
        {
            return new AnimationCurve(new Keyframe(0, 0, 0, 0), new Keyframe(1, 1, 0, 0));
        }
    }
}
