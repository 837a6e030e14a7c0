/*
 * Distance checks between positions, transforms, targets and behaviours. Every overload ends in a
 * straight-line Vector3.Distance comparison where a distance equal to the maximum still counts as
 * in range. A target at positive infinity is out of range.
 */
using UnityEngine;

namespace Enemies.Runtime
{
    public static class RangeExtensions
    {
        public static bool IsInRange(this Vector3 fromPosition, Vector3 toPosition, float maxDistance, out float actualDistance)
        {
            // Stays at float.MaxValue for the infinity case, so a caller reading it gets a huge
            // distance instead of a stale one.
            actualDistance = float.MaxValue;
            
            // A position of positive infinity is treated as no target and is never in range. Equals
            // compares exactly; the approximate == is false for infinities.
            if (toPosition.Equals(Vector3.positiveInfinity))
                return false;
            
            // The measured distance is handed out even when the check fails.
            actualDistance = Vector3.Distance(fromPosition, toPosition);
            
            // The bound is inclusive: 10 units apart with maxDistance 10 is in range, while 10.01
            // is not.
            if (actualDistance > maxDistance)
                return false;
            
            return true;
        }
        
        public static bool IsInRange(this Vector3 fromPosition, Vector3 toPosition, float maxDistance)
        {
            if (toPosition.Equals(Vector3.positiveInfinity))
                return false;
            
            if (Vector3.Distance(fromPosition, toPosition) > maxDistance)
                return false;
            
            return true;
        }
        
        public static bool IsInRange(this Transform fromTransform, Transform toTransform, float maxDistance)
        {
            return IsInRange(fromTransform.position, toTransform.position, maxDistance);
        }

        public static bool IsInRange(this Transform fromTransform, ITargetable targetable, float maxDistance)
        {
            // Measures to the target's Position, not HitPosition or the raw variants.
            return IsInRange(fromTransform.position, targetable.Position, maxDistance);
        }

        public static bool IsInRange(this Transform fromTransform, Vector3 position, float maxDistance)
        {
            return IsInRange(fromTransform.position, position, maxDistance);
        }

        public static bool IsInRange(this MonoBehaviour fromBehaviour, Transform toTransform, float maxDistance)
        {
            return IsInRange(fromBehaviour.transform.position, toTransform.position, maxDistance);
        }
    }
}
