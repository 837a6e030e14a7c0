using Unity.Entities;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// The agent's shape, used for spatial queries and collisions.
    /// </summary>
    public struct AgentShape : IComponentData
    {
        public float Radius;

        /// <summary>
        /// The cylinder's height, upward from the agent's position; circles have none.
        /// </summary>
        public float Height;

        public ShapeType Type;
    }

    /// <summary>
    /// Circles lie in the xy plane, cylinders stand in the xz plane.
    /// </summary>
    public enum ShapeType
    {
        Circle,
        Cylinder,
    }
}
