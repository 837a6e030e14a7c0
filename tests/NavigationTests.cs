/*
 * Runs the agent navigation systems in an ECS world of their own. It checks update order, walking
 * to a destination, separation of overlapping agents, crossing a link and tank steering. xUnit
 * builds a new class instance per test, so each test gets a fresh world. Agents come from the
 * AddWalker, AddAgent and AddTank helpers, Update advances the world a given number of times, and
 * results are read back as positions and AgentBody data.
 */
using System;
using System.Linq;
using Example;
using ProjectDawn.Navigation;
using Unity.Entities;
using Unity.Mathematics;
using Unity.Transforms;
using Xunit;

namespace Tests
{
    public class NavigationTests
    {
        private readonly World _world = DefaultWorldInitialization.Initialize("Test");
        private EntityManager Manager => _world.EntityManager;

        private void Update(int steps)
        {
            for (int i = 0; i < steps; i++) _world.Update();
        }

        /// <summary>
        /// Length of the agent body's velocity vector.
        /// </summary>
        private float Speed(Entity entity) => math.length(Manager.GetComponentData<AgentBody>(entity).Velocity);

        [Fact]
        public void Groups_UpdateInTheOrderOfTheirAttributes_WithDeprecatedGroupsInsideTheirs()
        {
            var order = _world.UpdateOrder.ToList();
            var expected = new[]
            {
                typeof(AgentSpatialSystemGroup), typeof(AgentSpatialPartitioningSystem), typeof(AgentActionSystemGroup),
                typeof(AgentSeekingSystemGroup), typeof(AgentSeekingSystem), typeof(AgentSteeringSystemGroup),
                typeof(AgentPathingSystemGroup), typeof(LinkTraversalSeekSystem), typeof(AgentForceSystemGroup),
                typeof(AgentLocomotionSystemGroup), typeof(AgentLocomotionSystem), typeof(AgentTransformSystemGroup),
                typeof(AgentDisplacementSystemGroup), typeof(AgentColliderSystem), typeof(AgentPositionSystemGroup),
            };
            // Only the listed types are kept from the full order, so other systems may sit between
            // them, but these must keep this relative order.
            Assert.Equal(expected, order.Where(expected.Contains));
            Assert.True(order.IndexOf(typeof(AgentSystemGroup)) < order.IndexOf(typeof(AgentSpatialSystemGroup)));
        }

        [Fact]
        public void AgentLocomotion_MovesToTheDestination_SlowsNearIt_AndStopsWithinStoppingDistance()
        {
            var walker = Manager.AddWalker(float3.zero, new float3(6, 0, 0));
            Update(60);
            var cruising = Speed(walker);
            Assert.Equal(AgentLocomotion.Default.Speed, cruising, 1);
            while (Manager.Position(walker).x < 5.5f) Update(1);
            // Stepped on until it is within 0.5 of x = 6, the walker must have slowed below 80% of
            // its cruising speed.
            Assert.True(Speed(walker) < cruising * 0.8f);

            Update(60);
            var body = Manager.GetComponentData<AgentBody>(walker);
            Assert.True(body.IsStopped);
            Assert.Equal(0, Speed(walker));
            // After 60 more updates it has stopped short of x = 6 by no more than the stopping
            // distance, with 0.001 of slack.
            Assert.InRange(6 - Manager.Position(walker).x, 0, AgentLocomotion.Default.StoppingDistance + 0.001f);
        }

        [Fact]
        public void AgentCollider_PushesOverlappingAgentsApart_CylindersInXz_CirclesInXy_OnSharedLayers()
        {
            var cylinderA = Manager.AddAgent(new float3(0, 0, 0), ShapeType.Cylinder);
            var cylinderB = Manager.AddAgent(new float3(0.3f, 0, 0.4f), ShapeType.Cylinder);
            var circleA = Manager.AddAgent(new float3(10, 0, 3), ShapeType.Circle);
            var circleB = Manager.AddAgent(new float3(10, 0.5f, 3), ShapeType.Circle);
            var ground = Manager.AddAgent(new float3(20, 0, 0), ShapeType.Cylinder, layers: NavigationLayers.Ground);
            var water = Manager.AddAgent(new float3(20.5f, 0, 0), ShapeType.Cylinder, layers: NavigationLayers.Water);
            // The cylinders start 0.5 apart in xz, √(0.3² + 0.4²), and the circles 0.5 apart in y.
            // After ten updates each pair is 1 apart in its own plane while the remaining axis
            // stays put. The ground and water agents share no layer and stay 0.5 apart.
            Update(10);

            var cylinders = Manager.Position(cylinderB) - Manager.Position(cylinderA);
            Assert.Equal(1, math.length(cylinders.xz), 2);
            Assert.Equal(0, cylinders.y);
            var circles = Manager.Position(circleB) - Manager.Position(circleA);
            Assert.Equal(1, math.length(circles.xy), 2);
            Assert.Equal(3, Manager.Position(circleA).z);
            Assert.Equal(0.5f, Manager.Position(water).x - Manager.Position(ground).x);
        }

        [Fact]
        public void AgentCollider_AveragesEachNeighbourOnce_ThoughItIsFoundInSeveralCells()
        {
            // The neighbour on the right lies in all 4 cells of the query, the one below in 2 of them.
            var agent = Manager.AddAgent(new float3(0.2f, 0.2f, 0), ShapeType.Circle);
            Manager.AddAgent(new float3(0.8f, 0.2f, 0), ShapeType.Circle);
            Manager.AddAgent(new float3(0.2f, -0.1f, 0), ShapeType.Circle);
            Update(1);

            // Pushes (-0.2, 0) and (0, 0.35), averaged.
            Assert.Equal(0.1f, Manager.Position(agent).x, 3);
            // Averaged over the two neighbours, this gives 0.2 − 0.2/2 = 0.1 and 0.2 + 0.35/2 =
            // 0.375. Counting every cell's copy, four and two of them, would give x ≈ 0.067 and y
            // ≈ 0.317 instead.
            Assert.Equal(0.375f, Manager.Position(agent).y, 3);
        }

        [Fact]
        public void LinkTraversal_SteersToTheExitPortalAndEndsThere_AndHoldsAnAgentWithNoExit()
        {
            var crossing = Manager.AddWalker(float3.zero, new float3(0, 0, 10));
            Manager.AddComponentData(crossing, new LinkTraversal());
            Manager.AddComponentData(crossing, new LinkTraversalSeek { End = new Portal { Left = new float3(4, 0, 4), Right = new float3(4, 0, 6) } });
            var held = Manager.AddWalker(new float3(10, 0, 0), new float3(10, 0, 10));
            Manager.AddComponentData(held, new LinkTraversal());

            // The loop is bounded at 300 steps, so a crossing that never ends fails the next
            // assertion instead of looping forever.
            for (int step = 0; step < 300 && Manager.IsComponentEnabled<LinkTraversal>(crossing); step++) Update(1);
            Assert.False(Manager.IsComponentEnabled<LinkTraversal>(crossing));
            // Within 0.1 of the portal's closest point when the crossing ended, and one step on since.
            Assert.InRange(math.length(Manager.Position(crossing) - new float3(4, 0, 4)), 0, 0.1f + 0.06f);
            // The held agent has a LinkTraversal but no seek target, and it has not moved at all.
            Assert.Equal(new[] { 10f, 0f, 0f }, new[] { Manager.Position(held).x, Manager.Position(held).y, Manager.Position(held).z });

            Update(300);
            // Three hundred more updates bring the crossing agent to a stop, while the held one is
            // still traversing.
            Assert.True(Manager.GetComponentData<AgentBody>(crossing).IsStopped);
            Assert.True(Manager.IsComponentEnabled<LinkTraversal>(held));
        }

        [Fact]
        public void Tank_TurnsTowardItsTargetAndDrivesThere()
        {
            var tank = Manager.AddTank(float3.zero, new float3(8, 0, 0));
            Update(10);
            // Forward is +z turned by the tank's rotation. After ten updates the tank has moved
            // less than 0.5 along x but has already turned toward its target on +x.
            Assert.True(Manager.Position(tank).x < 0.5f);
            var heading = math.mul(Manager.GetComponentData<LocalTransform>(tank).Rotation, new float3(0, 0, 1));
            Assert.True(heading.x > 0.1f);

            Update(600);
            var body = Manager.GetComponentData<AgentBody>(tank);
            Assert.True(body.IsStopped);
            Assert.InRange(8 - Manager.Position(tank).x, 0, 0.501f);
            heading = math.mul(Manager.GetComponentData<LocalTransform>(tank).Rotation, new float3(0, 0, 1));
            // The tank has stopped within 0.501 of x = 8 and faces along +x to two decimals.
            Assert.Equal(1, heading.x, 2);
        }
    }
}
