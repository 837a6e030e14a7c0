using Unity.Entities;

namespace ProjectDawn.Navigation.Sample.Scenarios
{
    /// <summary>
    /// Tank locomotion used for demostration of custom locomotion with agents.
    /// </summary>
    public struct TankLocomotion : IComponentData
    {
        /// <summary>
        /// Agent speed in meters/second.
        /// </summary>
        public float Speed;

        /// <summary>
        /// Agent stopping distance.
        /// The agent will try to stop at maximum StoppingDistance away from the target.
        /// Increasing this value can help preventing some close calls with other agents.
        /// </summary>
        public float StoppingDistance;

        /// <summary>
        /// Agent should break when near to target.
        /// </summary>
        public bool AutoBreaking;

        /// <summary>
        /// Speed at which agent accelerates and deccelerates.
        /// </summary>
        public float Acceleration;

        /// <summary>
        /// Speed at which agent rotates in radians per second.
        /// </summary>
        public float AngularSpeed;

        /// <summary>
        /// Any combination of <see cref="NavigationLayers.Ground"/>, <see cref="NavigationLayers.Water"/> etc.
        /// </summary>
        public NavigationLayers Layers;
    }
}
