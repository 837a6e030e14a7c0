/*
 * Picks a random weave point around the transform and reports whether the agent type can fly
 * straight to it. The point is set even when the check fails.
 */
using Enemies.Runtime;
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
    internal static class TransformExtensions
    {
        internal static bool TryGetWeavePointByAngle(this Transform transform, float angle, float minDistance, float maxDistance, SimpleFlyAgentType agentType, out Vector3 point)
        {
            point = transform.GetRandomWeavePoint(angle, minDistance, maxDistance);
            return agentType.IsFlyable(transform.position, point, false);
        }
    }
}
