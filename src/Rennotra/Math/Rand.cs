/*
 * Generates a weighted coin flip and uniform random points in boxes, either rotated or placed in a
 * Transform's local unit cube.
 */
using UnityEngine;

namespace Rennotra.Math
{
    public class Rand
    {
        public static bool Bool(float trueChance = 0.5f)
        {
            return Random.value < trueChance;
        }

        public static Vector3 RandomInsideTransform(Transform trans)
        {
            Vector3 localPoint = RandomInsideBox(Vector3.one);
            return trans.TransformPoint(localPoint);
        }

        public static Vector3 RandomInsideBox(Vector3 size)
        {
            // Each axis spans minus half to plus half the size, e.g. size (2,4,6) gives x in
            // [-1,1] and z in [-3,3].
            return new Vector3(Random.Range(-size.x, size.x), Random.Range(-size.y, size.y), Random.Range(-size.z, size.z)) * 0.5f;
        }

        public static Vector3 RandomInsideBox(Vector3 size, Quaternion rot)
        {
            Vector3 p = RandomInsideBox(size);
            return rot * p;
        }
    }
}
