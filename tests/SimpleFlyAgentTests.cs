/*
 * Exercises the fly agent, its touch sensors, steering, random point finder, roam point tester and
 * weave request against the scene that FlyScene builds. Each test steps Engine frames and then
 * checks positions, headings, or the shapes recorded in Engine.Drawn by matching their kind,
 * colour and start point. SceneTest clears the scene and seeds Random with 1 before every test,
 * which keeps the random finder's results repeatable.
 */
using System.Linq;
using Enemies.EnemyAi;
using Enemies.NavigationSimpleFly;
using Enemies.Runtime;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SimpleFlyAgentTests : SceneTest
    {
        /// <summary>
        /// Gives the yaw of the forward vector in degrees, measured from +z toward +x, because
        /// Atan2 takes x first and z second: facing +z gives 0 and facing +x gives 90.
        /// </summary>
        private static float Heading(Transform transform) => Mathf.Rad2Deg * (float)System.Math.Atan2(transform.forward.x, transform.forward.z);

        [Fact]
        public void SimpleFlyAgent_FliesAroundTheWallToItsDestinationAndStops()
        {
            var scene = FlyScene.Build();
            var agent = scene.AddFlyer();
            IPathMover mover = agent;
            // The destination is set through IPathMover, so the agent is also checked when it is
            // driven as a generic path mover.
            mover.SetDestination(FlyScene.East);

            float lowestZ = 0, highestY = 0;
            // The loop ends early once the agent is within 0.2 units of East. The 750-frame cap
            // makes a stuck agent fail the assert below instead of looping forever.
            for (int frame = 0; frame < 750 && Vector3.Distance(agent.transform.position, FlyScene.East) > 0.2f; frame++)
            {
                Engine.Frame();
                lowestZ = Mathf.Min(lowestZ, agent.transform.position.z);
                highestY = Mathf.Max(highestY, agent.transform.position.y);
            }
            Assert.True(Vector3.Distance(agent.transform.position, FlyScene.East) <= 0.2f);
            // The recorded extremes show the route went out past z = -12 and climbed more than one
            // unit above East's height.
            Assert.True(lowestZ < -12);
            Assert.True(highestY > FlyScene.East.y + 1);

            // After five frames to settle, fifty more frames must leave the position exactly
            // equal, so the agent has to stop rather than drift or hover.
            Engine.Frame(5);
            var arrived = agent.transform.position;
            Engine.Frame(50);
            Assert.Equal(arrived, agent.transform.position);
        }

        [Fact]
        public void SimpleFlyAgent_StopDestinationStopsAtOnce_AndItsGizmosDrawThePathAndSteering()
        {
            // With no graph in the scene the agent has no path, and stays put.
            var alone = new FlyScene { AgentType = ScriptableObject.CreateInstance<SimpleFlyAgentType>() }.AddFlyer();
            alone.SetDestination(FlyScene.East);
            Engine.Frame();
            alone.StopDestination();
            // One frame and a stop leave the agent exactly at its spawn point West, so nothing
            // moved it.
            Assert.Equal(FlyScene.West, alone.transform.position);
            Object.Destroy(alone.gameObject);

            var scene = FlyScene.Build();
            // With graph gizmos off, every shape matched below comes from the agent and its path,
            // not from the node graph.
            scene.Graph.DoDrawGizmos = false;
            var agent = scene.AddFlyer();
            agent.SetDestination(FlyScene.East);
            Engine.Frame(25);
            Engine.DrawGizmos();
            // Expects a gray ray, plus yellow and green lines that start at the agent's current
            // position.
            Assert.Contains(Engine.Drawn, d => d.Kind == "Ray" && d.Color == Color.gray);
            Assert.Contains(Engine.Drawn, d => d.Kind == "Line" && d.Color == Color.yellow && d.From == agent.transform.position);
            Assert.Contains(Engine.Drawn, d => d.Kind == "Line" && d.Color == Color.green && d.From == agent.transform.position);

            // After stopping, 25 frames must not move the agent, and a fresh gizmo pass must draw
            // nothing at all.
            agent.StopDestination();
            var stoppedAt = agent.transform.position;
            Engine.Frame(25);
            Assert.Equal(stoppedAt, agent.transform.position);
            Engine.Drawn.Clear();
            Engine.DrawGizmos();
            Assert.Empty(Engine.Drawn);
        }

        [Fact]
        public void SimpleFlyGrope_GivesTheTouchingSensorsAvoidDirection_AndTheSteeringTurnsAwayForItsDuration()
        {
            var scene = FlyScene.Build();
            var agent = scene.AddFlyer();
            var grope = agent.GetComponent<SimpleFlyGrope>();
            var position = agent.transform.position;
            var mask = scene.AgentType.ObstacleLayerMask;
            // A thin box 1.3 units straight ahead is not felt, so TryFindAvoidDirection returns
            // false. The box is then destroyed so it cannot touch the later checks.
            var ahead = FlyScene.Box("Ahead", position + new Vector3(0, 0, 1.3f), new Vector3(0.2f, 1, 0.2f), 0);
            Assert.False(grope.TryFindAvoidDirection(out _, out _, mask));
            Object.Destroy(ahead);

            // Flying toward +z for ten frames sets the heading and position that the next box is
            // placed relative to.
            agent.SetDestination(position + new Vector3(0, 0, 8));
            Engine.Frame(10);
            position = agent.transform.position;
            // This box is centred ahead of the agent and to its left. The touching sensors should
            // report Vector3.right with a 0.5 duration.
            FlyScene.Box("Ahead and left", position + new Vector3(-0.625f, 0, 1.175f), new Vector3(1.15f, 1, 0.65f), 0);
            Assert.True(grope.TryFindAvoidDirection(out var direction, out var duration, mask));
            Assert.Equal(Vector3.right, direction);
            Assert.Equal(0.5f, duration);

            // After one frame the heading is 90 degrees (facing +x) and it holds 20 frames later.
            // After 20 more frames the avoid turn has ended and the heading swings back under 80,
            // toward the +z destination.
            Engine.Frame();
            Assert.Equal(90, Heading(agent.transform), 0);
            Engine.Frame(20);
            Assert.Equal(90, Heading(agent.transform), 0);
            Engine.Frame(20);
            Assert.True(Heading(agent.transform) < 80);
        }

        [Fact]
        public void SimpleFlySteering_ASideCollisionStartsAnAvoidTurn_AndAClimbWhenNothingIsOverhead()
        {
            var scene = FlyScene.Build();
            var agent = scene.AddFlyer();
            // Above its preferred height over the ground it flies level, to a destination over 10 units away.
            agent.transform.position += new Vector3(0, 13, 0);
            agent.SetDestination(agent.transform.position + new Vector3(0, 0, 20));
            Engine.Frame(10);
            var position = agent.transform.position;
            // Low, so that the sensors at the agent's centre do not feel it but the controller hits it.
            FlyScene.Box("Low", position + new Vector3(0, -0.75f, 1), new Vector3(2, 0.5f, 0.8f), 0);
            Engine.Frame(3);
            // Three frames after the hit, the heading lies between 55 and 125 degrees, turned
            // roughly toward +x away from the +z course.
            Assert.InRange(Heading(agent.transform), 55, 125);
            Engine.Frame(20);
            // Twenty frames later the agent is more than half a unit higher, because nothing lies
            // overhead.
            Assert.True(agent.transform.position.y > position.y + 0.5f);
        }

        [Fact]
        public void SimpleFlyRandomFinder_GivesRoamAndWeavePointsWithinItsLimits()
        {
            var scene = FlyScene.Build();
            var agent = scene.AddFlyer();
            var finder = agent.gameObject.AddComponent<SimpleFlyRandomFinder>();
            // Engine.Set assigns the private _agentType field by name, so the finder uses the
            // scene's agent type.
            Engine.Set(finder, "_agentType", scene.AgentType);
            var request = new RoamRequest { RoamCenter = FlyScene.West, CurrentPosition = FlyScene.West, DistanceThreshold = 2, RoamRadius = 5 };

            // With limits 4 and 1.5, the point found must be within RoamRadius 5 of West, at a
            // height from 1.5 to 4, and reachable by the controller without a blocked path.
            finder.SetLimits(4, 1.5f);
            Vector3 point = default;
            // Assert.Contains with a predicate stops at the first true call, so up to 100 tries
            // are made and point keeps the successful result.
            Assert.Contains(Enumerable.Range(0, 100), _ => finder.TryGetRoamPoint(request, out point));
            Assert.InRange(Vector3.Distance(point, FlyScene.West), 0, 5);
            Assert.InRange(point.y, 1.5f, 4);
            Assert.False(agent.GetComponent<CharacterController>().IsPathBlockedTo(point, scene.AgentType.ObstacleLayerMask));

            // Limits -1 and 0 give an empty height range, so all fifty tries fail. Once
            // CurrentPosition is East, beyond DistanceThreshold 2 from RoamCenter, the finder
            // succeeds and returns RoamCenter itself.
            finder.SetLimits(-1, 0);
            Assert.DoesNotContain(Enumerable.Range(0, 50), _ => finder.TryGetRoamPoint(request, out point));
            request.CurrentPosition = FlyScene.East;
            Assert.True(finder.TryGetRoamPoint(request, out point));
            Assert.Equal(FlyScene.West, point);

            // Limits 50 and -50 let a weave point from West complete, 4 to 8 units away.
            finder.SetLimits(50, -50);
            var weave = new WeaveRequest();
            Assert.Equal(PathRequestState.Completed, finder.TryGetWeavePoint(weave, out point));
            var offset = point - FlyScene.West;
            Assert.InRange(offset.magnitude, 4, 8);
            // Acos of the dot product with Vector3.forward gives the angle between the offset and
            // +z, which must be 45 within one degree.
            Assert.Equal(45, Mathf.Rad2Deg * (float)System.Math.Acos(Vector3.Dot(offset.normalized, Vector3.forward)), 1);

            // Moved to this spot and turned to face +x, the agent gets no weave point. The call
            // returns Failed and also stores Failed on the request.
            agent.transform.position = new Vector3(-2, 2, -4);
            agent.transform.rotation = Quaternion.LookRotation(Vector3.right);
            Assert.Equal(PathRequestState.Failed, finder.TryGetWeavePoint(weave, out point));
            Assert.Equal(PathRequestState.Failed, weave.State);
        }

        [Fact]
        public void RoamPointTester_RetriesEachUpdateUntilFound_ThenDrawsIt_AndStopTryingStops()
        {
            var scene = FlyScene.Build();
            scene.Graph.DoDrawGizmos = false;
            var agent = scene.AddFlyer();
            var finder = agent.gameObject.AddComponent<SimpleFlyRandomFinder>();
            Engine.Set(finder, "_agentType", scene.AgentType);
            var tester = agent.gameObject.AddComponent<RoamPointTester>();

            // The first search cannot succeed and is stopped at once. Widening the limits and
            // running a frame then draws nothing, so the tester has stopped retrying.
            finder.SetLimits(-1, 0);
            tester.TryFindRoamPoint();
            tester.StopTrying();
            finder.SetLimits(50, -50);
            Engine.Frame();
            Engine.DrawGizmos();
            Assert.Empty(Engine.Drawn);

            // This time the search keeps failing for five frames and succeeds after the limits
            // widen. Exactly one green sphere and a debug line from the agent are drawn.
            finder.SetLimits(-1, 0);
            tester.TryFindRoamPoint();
            Engine.Frame(5);
            finder.SetLimits(50, -50);
            Engine.Frame(20);
            Engine.DrawGizmos();
            Assert.Single(Engine.Drawn, d => d.Kind == "Sphere" && d.Color == Color.green);
            Assert.Contains(Engine.Drawn, d => d.Kind == "DebugLine" && d.From == agent.transform.position);
        }

        [Fact]
        public void WeaveRequest_ColoursItsPointByState()
        {
            // Each state draws one shape. The colours in order map Initial to blue, Running to
            // yellow, Completed to green and Failed to red.
            var request = new WeaveRequest();
            var expected = new[] { Color.blue, Color.yellow, Color.green, Color.red };
            foreach (var state in new[] { PathRequestState.Initial, PathRequestState.Running, PathRequestState.Completed, PathRequestState.Failed })
            {
                request.State = state;
                request.DrawGizmos();
            }
            Assert.Equal(expected, Engine.Drawn.Select(d => d.Color));
        }
    }
}
