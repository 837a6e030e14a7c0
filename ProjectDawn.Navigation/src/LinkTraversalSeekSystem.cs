/*
 * Steers agents with an enabled LinkTraversal toward the nearest point of their seek target's end
 * portal, and clears the force of link-traversing agents that have no seek component. Both jobs
 * chain on the system dependency, so the stop job runs after the seek job.
 */
using Unity.Burst;
using Unity.Entities;
using Unity.Transforms;
using Unity.Mathematics;
using Unity.Collections;
using Unity.Burst.Intrinsics;

namespace ProjectDawn.Navigation
{
    [BurstCompile]
    [UpdateInGroup(typeof(AgentPathingSystemGroup))]
    [RequireMatchingQueriesForUpdate]
    public partial struct LinkTraversalSeekSystem : ISystem
    {
        /// <summary>
        /// Requested read-write (false) so the seek job can toggle the enableable LinkTraversal
        /// component.
        /// </summary>
        private ComponentLookup<LinkTraversal> m_OnLinkTraversalLookup;

        public void OnCreate(ref SystemState state)
        {
            m_OnLinkTraversalLookup = state.GetComponentLookup<LinkTraversal>(false);
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            // The lookup must be refreshed every update before it is handed to a job.
            m_OnLinkTraversalLookup.Update(ref state);

            state.Dependency = new SeekLinkTraversalJob
            {
                OnLinkTraversalLookup = m_OnLinkTraversalLookup
            }.ScheduleParallel(state.Dependency);

            state.Dependency = new StopLinkTraversalJob
            {
            }.ScheduleParallel(state.Dependency);
        }

        [BurstCompile]
        [WithAll(typeof(LinkTraversal))]
        private partial struct SeekLinkTraversalJob : IJobEntity
        {
            /// <summary>
            /// Each entity only writes its own LinkTraversal, so parallel writes never overlap.
            /// </summary>
            [NativeDisableParallelForRestriction]
            public ComponentLookup<LinkTraversal> OnLinkTraversalLookup;

            public void Execute(Entity entity, ref AgentBody body, in LocalTransform transform, in LinkTraversalSeek seekLinkTraversal)
            {
                float3 point = seekLinkTraversal.End.GetClosestPortalPoint(transform.Position);
                // Squared threshold 1e-2 means a distance under 0.1. For example, 0.09 away gives
                // 0.0081, which ends the traversal.
                if (math.distancesq(point, transform.Position) < 1e-2f)
                {
                    OnLinkTraversalLookup.SetComponentEnabled(entity, false);
                    return;
                }

                // Unit direction only. normalizesafe yields zero rather than NaN for a zero
                // vector.
                body.Force = math.normalizesafe(point - transform.Position);
            }
        }

        [BurstCompile]
        [WithAll(typeof(LinkTraversal))]
        [WithNone(typeof(LinkTraversalSeek))]
        private partial struct StopLinkTraversalJob : IJobEntity
        {
            public void Execute(ref AgentBody body, in LocalTransform transform)
            {
                // Without a seek target the agent would otherwise keep its last force.
                body.Force = float3.zero;
            }
        }
    }
}
