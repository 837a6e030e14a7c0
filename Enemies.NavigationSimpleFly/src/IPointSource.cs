/*
 * Contract for anything that can try to supply a world point.
 */
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
    public interface IPointSource
    {
        bool TryGetPoint(out Vector3 point);
    }
}
