using Unity.Entities;
using Unity.Transforms;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Called by a spatial query for each agent found inside it.
    /// </summary>
    public interface ISpatialQueryEntity
    {
        void Execute(Entity entity, AgentBody body, AgentShape shape, LocalTransform transform);
    }
}
