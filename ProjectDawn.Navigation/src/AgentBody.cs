using Unity.Entities;
using Unity.Mathematics;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// The agent's movement state: where it heads, how it moves there and whether it has stopped.
    /// </summary>
    public struct AgentBody : IComponentData
    {
        /// <summary>
        /// The position the agent seeks.
        /// </summary>
        public float3 Destination;

        /// <summary>
        /// The desired direction of movement; locomotion shortens it to unit length.
        /// </summary>
        public float3 Force;

        /// <summary>
        /// The current velocity in world units per second.
        /// </summary>
        public float3 Velocity;

        /// <summary>
        /// The distance left to the destination.
        /// </summary>
        public float RemainingDistance;

        /// <summary>
        /// Whether the agent has stopped; seeking and locomotion leave a stopped agent alone.
        /// </summary>
        public bool IsStopped;
    }
}
