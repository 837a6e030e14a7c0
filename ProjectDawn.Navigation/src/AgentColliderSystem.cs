using Unity.Burst;
using Unity.Entities;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Pushes overlapping agents apart, using the agents that the spatial system published.
    /// </summary>
    [BurstCompile]
    [RequireMatchingQueriesForUpdate]
    [UpdateInGroup(typeof(AgentDisplacementSystemGroup))]
    public partial struct AgentColliderSystem : ISystem
    {
        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            state.Dependency = new AgentColliderJob
            {
                Spatial = SystemAPI.GetSingleton<AgentSpatialPartitioningSystem.Singleton>(),
                // Both agents of an overlapping pair move, so each resolves half of the overlap.
                ResolveFactor = 0.5f,
            }.ScheduleParallel(state.Dependency);
        }
    }
}
