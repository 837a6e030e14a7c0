/*
 * Settings and state for one weave-point search, serializable for the Inspector. It draws a gizmo
 * sphere coloured by state: blue for initial, yellow for running, green for completed and red for
 * failed.
 */
using System;
using Enemies.EnemyAi;
using UnityEngine;

namespace Enemies.Runtime
{
    [Serializable]
    public class WeaveRequest
    {
        public PathRequestState State;

        public float Angle = 45f;

        public float DistanceMin = 4f;
        public float DistanceMax = 8f;
        public float NavMeshSampleRadius = 1f;

        public Vector3 Point;

        public void DrawGizmos()
        {
            Gizmos.color = GetGizmoColor(State);
            Gizmos.DrawSphere(Point, 1f);
        }
        
        private Color GetGizmoColor(PathRequestState state)
        {
            return state switch
            {
                PathRequestState.Initial => Color.blue,
                PathRequestState.Running => Color.yellow,
                PathRequestState.Completed => Color.green,
                PathRequestState.Failed => Color.red,
                _ => throw new ArgumentOutOfRangeException (nameof(state), state, null)
            };
        }
    }
}
