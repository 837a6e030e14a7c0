using Unity.Entities;
using Unity.Mathematics;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Configure steering parameters for movement.
    /// </summary>
    public struct AgentLocomotion : IComponentData
    {
        /// <summary>
        /// Gets or sets the maximum agent's movement speed in world units per second.
        /// </summary>
        public float Speed;

        /// <summary>
        /// Gets or sets the rate of change of the agent's movement speed in world units per second squared.
        /// </summary>
        public float Acceleration;

        /// <summary>
        /// Gets or sets the maximum angular speed of the agent in radians per second.
        /// </summary>
        public float AngularSpeed;

        /// <summary>
        /// Gets or sets the distance between the agent and the target at which the agent should stop.
        /// </summary>
        public float StoppingDistance;

        /// <summary>
        /// Gets or sets whether the agent should automatically slow down when being close to target.
        /// </summary>
        public bool AutoBreaking;

        /// <summary>
        /// Gets agent locomotion defaults. Speed=3.5, Acceleration=8, AngularSpeed=120 degrees, StoppingDistance=0.1. AutoBreaking=true.
        /// </summary>
        public static AgentLocomotion Default => new()
        {
            Speed = 3.5f,
            Acceleration = 8.0f,
            AngularSpeed = math.radians(120),
            StoppingDistance = 0.1f,
            AutoBreaking = true,
        };
    }
}
