/*
 * Carries the input and output of one roam-point search: the positions, radius, length limit and
 * threshold, plus the request state and the result point.
 */
using Enemies.EnemyAi;
using UnityEngine;

namespace Enemies.Runtime
{
    public class RoamRequest
    {
        public PathRequestState State;
        
        public Vector3 CurrentPosition;
        public Vector3 RoamCenter;

        public float DistanceThreshold;
        public float RoamRadius;
        public float MaxLength;

        public Vector3 Result;

        /// <summary>
        /// True when the current position is within DistanceThreshold of the roam center, bound
        /// included.
        /// </summary>
        public bool IsInRange()
        {
            return CurrentPosition.IsInRange(RoamCenter, DistanceThreshold);
        }
    }
}
