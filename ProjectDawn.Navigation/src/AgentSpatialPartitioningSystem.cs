using Unity.Burst;
using Unity.Collections;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Each update hashes every agent's shape into cells and publishes them in its Singleton, whose
    /// queries find the agents near a shape.
    /// </summary>
    [BurstCompile]
    [UpdateInGroup(typeof(AgentSpatialSystemGroup))]
    public partial struct AgentSpatialPartitioningSystem : ISystem
    {
        private static readonly float3 CellSize = new float3(1, 1, 1);
        private const int QueryCapacity = 32;

        private NativeParallelMultiHashMap<int3, int> m_Map;
        private NativeList<AgentData> m_Agents;

        public void OnCreate(ref SystemState state)
        {
            m_Map = new NativeParallelMultiHashMap<int3, int>(1024, Allocator.Persistent);
            m_Agents = new NativeList<AgentData>(1024, Allocator.Persistent);
            state.EntityManager.CreateSingleton(new Singleton());
        }

        [BurstCompile]
        public void OnUpdate(ref SystemState state)
        {
            m_Map.Clear();
            state.Dependency = new HashShapeJob
            {
                Map = m_Map.AsParallelWriter(),
                CellSize = CellSize,
            }.ScheduleParallel(state.Dependency);

            // Same query as the hash job, added on one thread in query order, so the hashed
            // indices point into this list.
            m_Agents.Clear();
            state.Dependency = new CopyAgentsJob
            {
                Agents = m_Agents,
                Colliders = state.GetComponentLookup<AgentCollider>(true),
            }.Schedule(state.Dependency);

            SystemAPI.SetSingleton(new Singleton
            {
                m_Map = m_Map,
                m_Agents = m_Agents,
                m_CellSize = CellSize,
                m_QueryCapacity = QueryCapacity,
            });
        }

        internal struct AgentData
        {
            public Entity Entity;
            public AgentBody Body;
            public AgentShape Shape;
            public LocalTransform Transform;
            public NavigationLayers Layers;
        }

        [BurstCompile]
        partial struct CopyAgentsJob : IJobEntity
        {
            public NativeList<AgentData> Agents;
            [ReadOnly]
            public ComponentLookup<AgentCollider> Colliders;

            void Execute(Entity entity, in Agent agent, in AgentBody body, in AgentShape shape, in LocalTransform transform)
            {
                // An agent without a collider is on no layer, so queries never meet it.
                Agents.Add(new AgentData
                {
                    Entity = entity,
                    Body = body,
                    Shape = shape,
                    Transform = transform,
                    Layers = Colliders.HasComponent(entity) ? Colliders[entity].Layers : NavigationLayers.None,
                });
            }
        }

        /// <summary>
        /// The agents as hashed in the last update.
        /// </summary>
        public struct Singleton : IComponentData
        {
            internal NativeParallelMultiHashMap<int3, int> m_Map;
            internal NativeList<AgentData> m_Agents;
            internal float3 m_CellSize;
            internal int m_QueryCapacity;

            /// <summary>
            /// Calls action for each agent, at most capacity of them, in the cells that a cylinder
            /// standing on position covers, if its layers meet the layers given.
            /// </summary>
            public void QueryCylinder<T>(float3 position, float radius, float height, int capacity, ref T action, NavigationLayers layers)
                where T : struct, ISpatialQueryEntity
            {
                Query(position - new float3(radius, 0, radius), position + new float3(radius, height, radius), capacity, ref action, layers);
            }

            /// <summary>
            /// The same for a circle in the xy plane, in its one z layer of cells.
            /// </summary>
            public void QueryCircle<T>(float3 position, float radius, int capacity, ref T action, NavigationLayers layers)
                where T : struct, ISpatialQueryEntity
            {
                Query(new float3(position.xy - radius, position.z), new float3(position.xy + radius, position.z), capacity, ref action, layers);
            }

            private void Query<T>(float3 min, float3 max, int capacity, ref T action, NavigationLayers layers)
                where T : struct, ISpatialQueryEntity
            {
                // Rounded as HashShapeJob rounds, so the cells are those that agents were hashed into.
                var start = (int3)math.round(min / m_CellSize);
                var end = (int3)math.round(max / m_CellSize) + 1;
                using var seen = new NativeHashSet<int>(capacity, Allocator.Temp);
                var count = 0;
                for (int x = start.x; x < end.x; ++x)
                for (int y = start.y; y < end.y; ++y)
                for (int z = start.z; z < end.z; ++z)
                {
                    foreach (var index in m_Map.GetValuesForKey(new int3(x, y, z)))
                    {
                        if (count == capacity)
                            return;
                        // An agent in several cells is found once.
                        if (!seen.Add(index))
                            continue;
                        var agent = m_Agents[index];
                        if ((agent.Layers & layers) == 0)
                            continue;
                        action.Execute(agent.Entity, agent.Body, agent.Shape, agent.Transform);
                        count++;
                    }
                }
            }
        }
    }
}
