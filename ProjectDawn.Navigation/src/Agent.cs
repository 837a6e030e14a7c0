using Unity.Entities;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Marks an entity as a navigation agent.
    /// </summary>
    public struct Agent : IComponentData
    {
    }
}
