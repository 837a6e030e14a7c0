using Unity.Burst;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Points each moving agent at its destination: the force toward it and the distance left.
    /// </summary>
    [BurstCompile]
    [RequireMatchingQueriesForUpdate]
    [UpdateInGroup(typeof(AgentSeekingSystemGroup))]
    public partial struct AgentSeekingSystem : ISystem
    {
        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            state.Dependency = new AgentSeekingJob().ScheduleParallel(state.Dependency);
        }

        [BurstCompile]
        [WithAll(typeof(Agent))]
        partial struct AgentSeekingJob : IJobEntity
        {
            public void Execute(ref AgentBody body, in LocalTransform transform)
            {
                // A stopped agent keeps what it has until it is sent on again.
                if (body.IsStopped)
                    return;

                var toDestination = body.Destination - transform.Position;
                body.RemainingDistance = math.length(toDestination);
                body.Force = math.normalizesafe(toDestination);
            }
        }
    }
}
