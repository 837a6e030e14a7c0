/*
 * A target that exposes normal and raw positions and hit positions, plus an update event that
 * passes the target itself.
 */
using System;
using UnityEngine;

namespace Enemies.Runtime
{
    public interface ITargetable
    {
        Vector3 Position { get; }
        Vector3 PositionRaw { get; }
        Vector3 HitPosition { get; }
        Vector3 HitPositionRaw { get; }
        
        event Action<ITargetable> OnTargetUpdate;
    }
}
