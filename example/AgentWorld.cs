/*
 * Builds agent entities directly from components. AddAgent attaches what AgentSeekingJob and
 * CopyAgentsJob read, plus a collider layer. AddWalker and AddTank call it and then add a
 * locomotion component, and Position reads an entity's transform back.
 */
using ProjectDawn.Navigation;
using ProjectDawn.Navigation.Sample.Scenarios;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;

namespace Example
{
    /// <summary>
    /// Makes agent entities as the navigation's authoring components would bake them. The tests
    /// make them too.
    /// </summary>
    public static class AgentWorld
    {
        /// <summary>
        /// An agent at position; with a destination it is sent there, else it stands stopped.
        /// </summary>
        public static Entity AddAgent(this EntityManager manager, float3 position, ShapeType type, float3? destination = null,
            NavigationLayers layers = NavigationLayers.Default)
        {
            var entity = manager.CreateEntity();
            manager.AddComponentData(entity, new Agent());
            // With no destination the agent's destination is its own position and it is stopped,
            // so AgentSeekingJob returns early and its Force and RemainingDistance stay zero.
            manager.AddComponentData(entity, new AgentBody { Destination = destination ?? position, IsStopped = destination == null });
            manager.AddComponentData(entity, new AgentShape { Radius = 0.5f, Height = 2, Type = type });
            // CopyAgentsJob records these layers, and a spatial query skips the agent if they
            // share no bit with the query's layers.
            manager.AddComponentData(entity, new AgentCollider { Layers = layers });
            manager.AddComponentData(entity, new LocalTransform { Position = position, Rotation = quaternion.identity, Scale = 1 });
            return entity;
        }

        public static Entity AddWalker(this EntityManager manager, float3 position, float3 destination, ShapeType type = ShapeType.Cylinder)
        {
            var entity = manager.AddAgent(position, type, destination);
            manager.AddComponentData(entity, AgentLocomotion.Default);
            return entity;
        }

        public static Entity AddTank(this EntityManager manager, float3 position, float3 destination)
        {
            // The tank's collider is on Ground only, so a query asking for Default alone never
            // finds it, and a Ground-only query never finds Default agents.
            var entity = manager.AddAgent(position, ShapeType.Cylinder, destination, NavigationLayers.Ground);
            manager.AddComponentData(entity, new TankLocomotion
            {
                Speed = 3,
                StoppingDistance = 0.5f,
                AutoBreaking = true,
                Acceleration = 4,
                AngularSpeed = 3,
                Layers = NavigationLayers.Ground,
            });
            return entity;
        }

        public static float3 Position(this EntityManager manager, Entity entity) => manager.GetComponentData<LocalTransform>(entity).Position;
    }
}
