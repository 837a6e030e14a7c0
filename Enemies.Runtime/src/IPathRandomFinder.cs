/*
 * Finds random roam points with a success flag and weave points with a request state that may
 * still be running.
 */
using UnityEngine;

namespace Enemies.Runtime
{
    public interface IPathRandomFinder
    {
        bool TryGetRoamPoint(RoamRequest request, out Vector3 point);
        PathRequestState TryGetWeavePoint(WeaveRequest request, out Vector3 point);
    }
}
