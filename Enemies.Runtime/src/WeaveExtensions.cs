/*
 * Picks random side-step points ahead of a transform.
 */
using UnityEngine;

namespace Enemies.Runtime
{
    public static class WeaveExtensions
    {
        public static Vector3 GetRandomWeavePoint(this Transform transform, float angle, float minDistance, float maxDistance)
        {
            // The forward direction is turned by exactly plus or minus angle about the up axis;
            // angle 45 gives -45 or +45, never a value between.
            var signedAngle = RandomSign() * angle;
            var distance = Random.Range(minDistance, maxDistance);
            var offset = Quaternion.AngleAxis(signedAngle, Vector3.up) * transform.forward * distance;
            
            return transform.position + offset;
        }

        public static int RandomSign()
        {
            // The integer overload of Range excludes its upper bound, so it yields 0 or 1, which
            // maps to -1 or 1.
            return Random.Range(0, 2) * 2 - 1;
        }
    }
}
