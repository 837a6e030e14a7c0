/*
 * Contract for something that can be sent toward a world position or stopped.
 */
using UnityEngine;

namespace Enemies.EnemyAi
{
    public interface IPathMover
    {
        void SetDestination(Vector3 destination);
        void StopDestination();
    }
}
