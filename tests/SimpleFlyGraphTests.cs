/*
 * Checks the node graph that FlyScene generates, the path search over linked nodes, and the path
 * object agents follow. It also covers the choke point that shuts its nodes' links, the tracking
 * of nodes moved in the editor, and the agent type's flight and placement checks. Most tests build
 * the scene and read the graph's SimpleFlyNode children, split into sampled nodes and the three
 * nodes named with Door that belong to the choke point. Editor commands run through
 * Engine.RunCommand on scene.Reference. Frames are stepped so that moves between them get noticed,
 * and logged warnings are read by redirecting Console.Out.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Enemies.NavigationSimpleFly;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SimpleFlyGraphTests : SceneTest
    {
        private static SimpleFlyNode[] Nodes(FlyScene scene) => scene.Graph.GetComponentsInChildren<SimpleFlyNode>();
        /// <summary>
        /// Sampled drops every node whose name starts with Door. Choke throws unless exactly one
        /// node has the given name.
        /// </summary>
        private static SimpleFlyNode[] Sampled(FlyScene scene) => Nodes(scene).Where(n => !n.name.StartsWith("Door")).ToArray();
        private static SimpleFlyNode Choke(FlyScene scene, string name) => Nodes(scene).Single(n => n.name == name);

        /// <summary>
        /// Collects waypoints by calling TryGetNextWaypoint until it returns false, which leaves
        /// the path consumed.
        /// </summary>
        private static List<INode> Waypoints(SimpleFlyPath path)
        {
            var waypoints = new List<INode>();
            while (path.TryGetNextWaypoint(out var waypoint)) waypoints.Add(waypoint);
            return waypoints;
        }

        private static List<INode> PathWestToEast(FlyScene scene)
        {
            // Each call builds a fresh path over the current graph, so the result reflects whether
            // the choke is open at that moment.
            var path = new SimpleFlyPath(scene.Graph);
            path.Calculate(FlyScene.West, FlyScene.East);
            return Waypoints(path);
        }

        [Fact]
        public void GenerateGraph_PlacesNodesOverTheGroundApartAndOutsideTheWall_LinkedWhereFlyable()
        {
            var scene = FlyScene.Build();
            var sampled = Sampled(scene);
            // The graph's node list must hold exactly the sampled nodes plus the three Door nodes.
            Assert.InRange(sampled.Length, 10, 40);
            Assert.Equal(sampled.Length + 3, scene.Graph.Nodes.Count);
            foreach (var node in sampled)
            {
                // Each sampled node needs ground within 20 units below, a valid position, and a
                // trigger sphere collider. It must also be more than 5 units from every other
                // sampled node and have links that are flyable both ways.
                Assert.True(Physics.Raycast(node.Position, Vector3.down, out var hit, 20, LayerMask.GetMask("Ground")));
                Assert.True(scene.AgentType.IsValidPosition(node.Position));
                Assert.True(node.GetComponent<SphereCollider>().isTrigger);
                Assert.All(sampled.Where(other => other != node), other => Assert.True(Vector3.Distance(node.Position, other.Position) > 5));
                Assert.All(node.ConnectedNodes, other => Assert.True(scene.AgentType.IsFlyable(node, other, true) && scene.AgentType.IsFlyable(other, node, true)));
            }
            // A total link count above the node count rules out a graph that is almost unlinked.
            Assert.True(sampled.Sum(n => n.ConnectedNodes.Count) > sampled.Length);

            // Once the choke is open, each outer Door node links only to the middle node, and the
            // middle node links to both.
            scene.Choke.Open();
            var middle = Choke(scene, "Door.middle");
            Assert.Equal(new INode[] { middle }, Choke(scene, "Door.1").ConnectedNodes);
            Assert.Equal(new INode[] { middle }, Choke(scene, "Door.2").ConnectedNodes);
            Assert.Equal(2, middle.ConnectedNodes.Count);
        }

        [Fact]
        public void GenerateGraph_AgainKeepsKeptNodes_AndRefreshConnectionsRelinks()
        {
            var scene = FlyScene.Build();
            // A frame runs both before and after the move, so the change is seen between frames
            // and the node is marked DoKeep.
            Engine.Frame();
            var kept = Sampled(scene)[0];
            kept.transform.position += new Vector3(0, 0.5f, 0);
            Engine.Frame();
            Assert.True(kept.DoKeep);
            var others = Sampled(scene).Where(n => n != kept).ToList();

            // Refresh Graph destroys the other sampled nodes, since a destroyed Unity object
            // compares false. It keeps the moved node in Nodes, still linked.
            Engine.RunCommand(scene.Reference, "Refresh Graph");
            Assert.True(kept);
            Assert.Contains(kept, scene.Graph.Nodes);
            Assert.All(others, node => Assert.False(node));
            Assert.NotEmpty(kept.ConnectedNodes);

            // Refresh Connections restores the cleared links without regenerating the nodes.
            kept.ClearConnections();
            Assert.Empty(kept.ConnectedNodes);
            Engine.RunCommand(scene.Reference, "Refresh Connections");
            Assert.NotEmpty(kept.ConnectedNodes);
        }

        [Fact]
        public void FindPath_GivesTheShortestRoute_OrNoneWhenThereIsNone()
        {
            new GameObject("Graph").AddComponent<SimpleFlyGraph>();
            SimpleFlyNode Node(float x, float y)
            {
                var node = new GameObject($"{x},{y}").AddComponent<SimpleFlyNode>();
                node.transform.position = new Vector3(x, y, 0);
                return node;
            }
            var start = Node(0, 0);
            var goal = Node(10, 0);
            // The bend is first reached the dear way round the far node, then cheaper by the near
            // one while it is still queued; the detour is shorter than the dear way, longer than
            // the cheap one.
            var far = Node(8, 0);
            var near = Node(2.5f, 2);
            var bend = Node(5, 3);
            var detour = Node(5, -6);
            var island = Node(50, 50);
            // Each pair links one way only, from the first node to the second.
            foreach (var (from, to) in new[] { (start, far), (far, bend), (start, near), (near, bend), (bend, goal), (start, detour), (detour, goal) })
                from.AddLockedConnection(to);

            // With straight-line costs, the route via far is 8 + 4.24 + 5.83 = 18.07, via near is
            // 3.20 + 2.69 + 5.83 = 11.72, and via detour is 7.81 + 7.81 = 15.62, so the near route
            // wins.
            Assert.Equal(new INode[] { start, near, bend, goal }, SimpleFly.FindPath(start, goal));
            // An unlinked goal and a null start both give an empty, non-null result.
            Assert.Empty(SimpleFly.FindPath(start, island));
            Assert.Empty(SimpleFly.FindPath(null, goal));
        }

        [Fact]
        public void SimpleFlyPath_FliesDirectWhenClear_AroundTheWallWhenNot_AndKeepsARunningPath()
        {
            var scene = FlyScene.Build();
            var path = new SimpleFlyPath(scene.Graph);
            var nearby = FlyScene.West + new Vector3(0, 0, 5);
            // A clear straight flight gives a single waypoint at the destination itself.
            path.Calculate(FlyScene.West, nearby);
            Assert.Equal(new[] { nearby }, Waypoints(path).Select(w => w.Position));

            path.Calculate(FlyScene.West, FlyScene.East);
            Assert.True(path.TryGetNextWaypoint(out var first));
            // West to East cannot be flown straight, so the first waypoint lies out past z = ±12,
            // beside the wall.
            Assert.True(first.Position.z < -12 || first.Position.z > 12);

            // Recalculating from nearby endpoints keeps the very same first waypoint object. The
            // route still ends at East rather than at the shifted target.
            path.Calculate(FlyScene.West + new Vector3(0.5f, 0, 0), FlyScene.East + new Vector3(0, 0, 1));
            var rest = Waypoints(path);
            Assert.Same(first, rest[0]);
            Assert.Equal(FlyScene.East, rest.Last().Position);
        }

        [Fact]
        public void SimpleFlyPathTest_DrawsTheTestPathUntilCleared()
        {
            var scene = FlyScene.Build();
            var tester = new GameObject("PathTest").AddComponent<SimpleFlyPathTest>();
            var origin = new GameObject("Origin").transform;
            origin.position = FlyScene.West;
            var destination = new GameObject("Destination").transform;
            destination.position = FlyScene.East;
            // Private fields are set by name to give the tester its agent type and its two end
            // transforms.
            Engine.Set(tester, "_agentType", scene.AgentType);
            Engine.Set(tester, "_testOrigin", origin);
            Engine.Set(tester, "_testDestination", destination);

            tester.CalculateTestPath();
            // Drawn is cleared after the calculation, so only this gizmo pass is checked. A gray
            // ray must start at West.
            Engine.Drawn.Clear();
            Engine.DrawGizmos();
            var rays = Engine.Drawn.Where(d => d.Kind == "Ray" && d.Color == Color.gray).ToList();
            Assert.Contains(rays, r => r.From == FlyScene.West);

            tester.ClearPath();
            Engine.Drawn.Clear();
            Engine.DrawGizmos();
            // After ClearPath no ray starts at West any more.
            Assert.DoesNotContain(Engine.Drawn, d => d.Kind == "Ray" && d.From == FlyScene.West);
        }

        [Fact]
        public void ChokePoint_ShutKeepsPathsOffItsLinks_OpenOpensThemAndRaisesOnOpen()
        {
            var scene = FlyScene.Build();
            var chokeNodes = Nodes(scene).Where(n => n.name.StartsWith("Door")).ToList();
            // While the choke is shut, the West to East path uses no Door node.
            Assert.DoesNotContain(PathWestToEast(scene), w => chokeNodes.Contains(w));

            var opened = 0;
            scene.Choke.OnOpen.AddListener(() => opened++);
            scene.Choke.Open();
            scene.Choke.Open();
            // A second Open raises OnOpen no more, and the path then goes through a Door node.
            Assert.Equal(1, opened);
            Assert.Contains(PathWestToEast(scene), w => chokeNodes.Contains(w));

            // With _isShut set back directly, every Door node reports no links, both at once and
            // after Refresh Graph.
            Engine.Set(scene.Choke, "_isShut", true);
            Assert.All(chokeNodes, n => Assert.Empty(n.ConnectedNodes));
            Engine.RunCommand(scene.Reference, "Refresh Graph");
            Assert.All(Nodes(scene).Where(n => n.name.StartsWith("Door")), n => Assert.Empty(n.ConnectedNodes));
        }

        [Fact]
        public void TrackEditorPositionChange_LocksChokeNodes_KeepsMovedNodes_AndMovesChokeNodesWithTheirPoint()
        {
            var scene = FlyScene.Build();
            Engine.Frame();
            // Console output is captured to count the warnings about moving a choke node by hand.
            // The previous writer is restored before the asserts.
            var output = new StringWriter();
            var console = Console.Out;
            Console.SetOut(output);
            var outer = Choke(scene, "Door.1");
            var rotation = outer.transform.rotation;
            outer.transform.position += Vector3.up;
            Engine.Frame();
            outer.transform.rotation = Quaternion.Euler(0, 45, 0);
            Engine.Frame(3);
            Console.SetOut(console);
            // After the frames, the outer node is back at (-3, 1.5, 7.5) with its earlier
            // rotation, and the warning text appears exactly twice.
            Assert.Equal(new Vector3(-3, 1.5f, 7.5f), outer.Position);
            Assert.Equal(rotation, outer.transform.rotation);
            Assert.Equal(2, Regex.Matches(output.ToString(), "cannot be moved manually").Count);

            // A sampled node that was moved is marked DoKeep and gets its cleared links back
            // within one frame.
            var moved = Sampled(scene)[0];
            moved.ClearConnections();
            moved.transform.position += new Vector3(0.5f, 0, 0);
            Engine.Frame();
            Assert.True(moved.DoKeep);
            Assert.NotEmpty(moved.ConnectedNodes);

            // Raising the choke object by 2 carries its Door nodes with it: y goes from 1.5 to 3.5
            // while x and z stay the same.
            var door = scene.Choke.transform;
            door.position += new Vector3(0, 2, 0);
            Engine.Frame();
            Assert.Equal(new Vector3(-3, 3.5f, 7.5f), outer.Position);
            Assert.Equal(new Vector3(0, 3.5f, 7.5f), Choke(scene, "Door.middle").Position);
        }

        [Fact]
        public void SimpleFlyAgentType_ChecksFlightsAndPlacesNodes()
        {
            var scene = FlyScene.Build();
            var type = scene.AgentType;
            // The obstacle mask has every layer set except the node layer, so rays using it pass
            // through node colliders.
            Assert.Equal(~(1 << FlyScene.NodeLayer), (int)type.ObstacleLayerMask);

            Assert.False(type.IsFlyable(FlyScene.West, FlyScene.East));
            Assert.True(type.IsFlyable(FlyScene.West, FlyScene.West + new Vector3(0, 0, 5)));
            // RaycastDown returns (5, 1, 5) for a start at (5, -40, 5) and Vector3.zero for (50,
            // 0, 50).
            Assert.Equal(new Vector3(5, 1, 5), type.RaycastDown(new Vector3(5, -40, 5)));
            Assert.Equal(Vector3.zero, type.RaycastDown(new Vector3(50, 0, 50)));
            // MoveUp lifts a point at height 1 by 2.25 to 3.25.
            Assert.Equal(new Vector3(5, 3.25f, 5), type.MoveUp(new Vector3(5, 1, 5)));
            Assert.False(type.IsValidPosition(new Vector3(1, 3, 0)));
            Assert.True(type.IsValidPosition(new Vector3(5, 3, 0)));

            var middle = Choke(scene, "Door.middle");
            var hits = new RaycastHit[5];
            // FlyableTest between the two outer Door nodes returns 3 when given a five-slot hit
            // buffer.
            Assert.Equal(3, type.FlyableTest(Choke(scene, "Door.1"), Choke(scene, "Door.2"), hits));

            Engine.Drawn.Clear();
            // DrawGizmo draws nothing at (5, 3, 0), shown valid above, but draws a red sphere at
            // (0, 3, 0).
            type.DrawGizmo(new Vector3(5, 3, 0), Color.red);
            Assert.Empty(Engine.Drawn);
            type.DrawGizmo(new Vector3(0, 3, 0), Color.red);
            Assert.Contains(Engine.Drawn, d => d.Kind == "Sphere" && d.Color == Color.red);
        }
    }
}
