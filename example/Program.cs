/*
 * Runs seven demos in a fixed order. Each one builds its objects or entities in code, drives them
 * through Engine frames or world updates, and prints what the scripts produced. Most demos end
 * with Engine.UnloadScene, so the next one starts from an empty scene; FlyingGraph and FlyingAgent
 * each call FlyScene.Build for their own copy. EnemyStats and Term are minimal implementations of
 * the game's interfaces, so the demos can register stats and attach power terms.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Doors.Runtime;
using Enemies.EnemyAi;
using Enemies.NavigationSimpleFly;
using ProjectDawn.Navigation;
using Unity.Entities;
using Unity.Mathematics;
using General.Debugging;
using Enemies.Runtime;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// Plays the enemy code that registers its stats with the power level manager.
    /// </summary>
    internal class EnemyStats : IEnemyStats
    {
        /// <summary>
        /// Settable, so each demo picks the power that PowerItem.Power later reads through Stats.
        /// </summary>
        public float Power { get; set; }
    }

    /// <summary>
    /// Plays a component of the game that adds to an object's power level.
    /// </summary>
    internal class Term : MonoBehaviour, IPowerLevelTerm
    {
    }

    /// <summary>
    /// Does the engine's part: builds each scene in code, runs frames and prints what the scripts did.
    /// </summary>
    internal static class Program
    {
        private static void Main()
        {
            Debugging();
            PowerLevel();
            Doors();
            EnemyHelpers();
            FlyingGraph();
            FlyingAgent();
            AgentNavigation();
        }

        private static void FlyingGraph()
        {
            Console.WriteLine("== Flying navigation: graph");
            // The timing includes all of FlyScene.Build, which ends by refreshing the graph.
            var watch = System.Diagnostics.Stopwatch.StartNew();
            var scene = FlyScene.Build();
            var nodes = scene.Graph.Nodes;
            // The link count sums each node's own connection list.
            Console.WriteLine($"generated {nodes.Count} nodes with {nodes.Sum(n => n.ConnectedNodes.Count)} links in {watch.ElapsedMilliseconds} ms");
            // Choke nodes are picked out of the graph's children by the name prefix "Door".
            Console.WriteLine($"choke nodes: {string.Join(", ", scene.Graph.GetComponentsInChildren<SimpleFlyNode>().Where(n => n.name.StartsWith("Door")).Select(n => $"{n.name} at {n.Position}"))}");

            void ShowPath(string title)
            {
                // A new path on each call, so the second call is computed on the graph as it is
                // after Open.
                var path = new SimpleFlyPath(scene.Graph);
                path.Calculate(FlyScene.West, FlyScene.East);
                var waypoints = new List<string>();
                // Waypoints are taken until none are left; graph nodes print their name and
                // position, and other waypoints print only their position.
                while (path.TryGetNextWaypoint(out var waypoint))
                    waypoints.Add(waypoint is SimpleFlyNode node ? $"{node.name}{node.Position}" : waypoint.Position.ToString());
                Console.WriteLine($"{title}: {FlyScene.West} -> {string.Join(" -> ", waypoints)}");
            }
            ShowPath("door shut");
            // Build already added a listener that destroys the door leaf, so Open runs that first
            // and then this print.
            scene.Choke.OnOpen.AddListener(() => Console.WriteLine("door opened"));
            scene.Choke.Open();
            ShowPath("door open");
            Engine.UnloadScene();
        }

        private static void Debugging()
        {
            Console.WriteLine("== Debugging tools");
            var mover = new GameObject("Mover");
            // The mover gets both trail components and moves 0.05 along x per frame, from 0 to
            // 4.95 over the 100 frames.
            var trail = mover.AddComponent<TrailGizmo>();
            Engine.Set(trail, "_gradient", new Gradient { colorKeys = new[] { new GradientColorKey(Color.green, 0), new GradientColorKey(Color.red, 1) } });
            Engine.Set(mover.AddComponent<FrameTrailGizmo>(), "_maxLength", 20);
            var fps = new GameObject("Fps");
            fps.AddComponent<FpsDisplay>().textFps = fps.AddComponent<TextMeshProUGUI>();
            Engine.Set(new GameObject("SlowMotion").AddComponent<ChangeTimeScale>(), "_isActive", true);

            for (int frame = 0; frame < 100; frame++)
            {
                mover.transform.position = new Vector3(frame * 0.05f, 0, 0);
                // One frame of 1/60 s per step.
                Engine.Frame(1, 1f / 60);
            }
            Console.WriteLine($"time scale {Time.timeScale}, fps shown {fps.GetComponent<TMP_Text>().text}");
            // Gizmos are drawn once, after all frames, so the trails show every position they
            // recorded; the output groups the drawn items by kind.
            Engine.DrawGizmos();
            var drawn = Engine.Drawn.GroupBy(d => d.Kind).Select(g => $"{g.Count()} {g.Key}");
            Console.WriteLine($"trails drew {string.Join(", ", drawn)}");
            Console.WriteLine($"speed labels {string.Join(" ", Engine.Drawn.Where(d => d.Kind == "Label").Select(d => d.Text))}");
            MyDebug.Log("MyDebug forwards to the engine's log", mover);
            Engine.UnloadScene();
        }

        private static void PowerLevel()
        {
            Console.WriteLine("== Power level");
            new GameObject("PowerLevelManager").AddComponent<PowerLevelManager>();
            var text = new GameObject("PowerLevelText");
            var label = text.AddComponent<TextMeshProUGUI>();
            text.AddComponent<UiPowerLevelText>();
            var bar = new GameObject("PowerLevelBar");
            var slider = new GameObject("Slider").AddComponent<Slider>();
            // The slider sits as a child of the bar that holds UiPowerLevelSlider.
            slider.transform.parent = bar.transform;
            bar.AddComponent<UiPowerLevelSlider>();

            var grunt = new EnemyStats { Power = 250 };
            var boss = new EnemyStats { Power = 1200.25f };
            // The same grunt object is registered twice, so the output shows how a duplicate
            // registration counts.
            foreach (var stats in new[] { grunt, grunt, boss })
            {
                PowerLevelManager.Instance.Register(stats);
                // A frame runs before each print, so the text and slider show their state after an
                // update.
                Engine.Frame();
                Console.WriteLine($"registered {stats.Power}: text {label.text}, slider {slider.value}/{slider.maxValue}");
            }
            // Only the boss is removed; both grunt registrations stay.
            PowerLevelManager.Instance.Unregister(boss);
            Engine.Frame();
            Console.WriteLine($"boss gone: text {label.text}, slider {slider.value}/{slider.maxValue}");
            Engine.UnloadScene();
        }

        private static void Doors()
        {
            Console.WriteLine("== Door graph");
            var graph = DoorGraph.Create(AgentType.HumanoidNormal, Vector3.zero);
            graph.SetSize(5);
            void Show(string step) =>
                Console.WriteLine($"{step}: areas {string.Join(",", graph.Areas.Select(a => a.Id))}, open {string.Join(",", graph.Areas.Where(a => a.IsOpen).Select(a => a.Id))}");
            Show("five areas");
            graph.Connect(1, 2);
            Show("1-2 linked");
            graph.Connect(3, 4);
            // After linking 3 with 4, area 3 is merged into 2; Show prints which ids remain.
            graph.TryMerge(2, 3);
            Show("3-4 linked, 3 merged into 2");
            graph.Connect(0, 4);
            Show("0-4 linked");
            // Setting the size to five again after the merge adds areas, and 0-5 is then linked
            // through the list overload.
            graph.SetSize(5);
            Show("grown back to five");
            graph.Connect(new List<int> { 0, 5 });
            Show("0-5 linked");

            var far = new Vector3(20, 0, 0);
            // The test passes only for samples within 1 unit of far.
            bool NearFar(Vector3 sample) => Vector3.Distance(sample, far) < 1;
            var area = graph.GetOrCreateDoorArea(far, NearFar);
            // Asking twice with the same point and test shows whether the second call returns the
            // existing area's id.
            Console.WriteLine($"area at {far}: {area.Id}, asked again: {graph.GetOrCreateDoorArea(far, NearFar).Id}");
            graph.OpenArea(area.Id);
            Show($"area {area.Id} opened");
        }

        private static void EnemyHelpers()
        {
            Console.WriteLine("== Enemy helpers");
            var profiled = new GameObject("Profiled").AddComponent<ProfilerTest>();
            Engine.Frame();
            Console.WriteLine($"profiler samples: {string.Join(", ", Engine.ProfilerSamples)}");

            var weapon = new GameObject("WeaponData_Rifle_TEST");
            new GameObject("Barrel").transform.parent = weapon.transform;
            var scope = new GameObject("Scope");
            scope.AddComponent<Term>();
            scope.transform.parent = weapon.transform;
            // Only Scope carries a term; Barrel has none.
            Console.WriteLine($"{weapon.name.NiceWeaponName()} has {weapon.GetTermsInChildren().Count()} power term(s); " +
                              $"{"SurvivorFeatures_Damage".NiceName()} is the nice name of SurvivorFeatures_Damage");

            var target = new Vector3(3, 0, 4);
            // (3,0,4) is exactly 5 from the origin, so range 5 tests the boundary and range 4
            // falls short; the last call uses an infinite target and an infinite range.
            Console.WriteLine($"target 5 away in range 5: {Vector3.zero.IsInRange(target, 5)}, in range 4: {Vector3.zero.IsInRange(target, 4)}, " +
                              $"no target: {Vector3.zero.IsInRange(Vector3.positiveInfinity, float.PositiveInfinity)}");
            Engine.UnloadScene();
        }

        private static void FlyingAgent()
        {
            Console.WriteLine("== Flying navigation: agent");
            var scene = FlyScene.Build();
            scene.Graph.DoDrawGizmos = false;
            var agent = scene.AddFlyer();
            // Destinations are set through IPathMover rather than the agent's own type.
            IPathMover mover = agent;
            mover.SetDestination(FlyScene.East);
            for (int second = 1; second <= 20; second++)
            {
                // Fifty frames are printed as one second, and the loop stops early once the flyer
                // is within 0.5 of East.
                Engine.Frame(50);
                Console.WriteLine($"{second} s: at {agent.transform.position}");
                if (second == 2)
                {
                    // Drawn is cleared first, so the counts cover only this one gizmo pass.
                    Engine.Drawn.Clear();
                    Engine.DrawGizmos();
                    Console.WriteLine($"its gizmos: {Engine.Drawn.Count(d => d.Kind == "Ray")} path rays, {Engine.Drawn.Count(d => d.Kind == "Line")} steering lines");
                }
                if (Vector3.Distance(agent.transform.position, FlyScene.East) < 0.5f) break;
            }
            Engine.Frame(50);
            Console.WriteLine($"a second after arrival: at {agent.transform.position}");

            // The flyer flies west for 25 frames and is then stopped; 25 more frames should leave
            // it where it was stopped.
            mover.SetDestination(FlyScene.West);
            Engine.Frame(25);
            mover.StopDestination();
            var stoppedAt = agent.transform.position;
            Engine.Frame(25);
            Console.WriteLine($"sent back west, stopped after half a second at {stoppedAt}, still at {agent.transform.position}");

            var finder = agent.gameObject.AddComponent<SimpleFlyRandomFinder>();
            Engine.Set(finder, "_agentType", scene.AgentType);
            finder.SetLimits(8, 1.5f);
            var tester = agent.gameObject.AddComponent<RoamPointTester>();
            tester.TryFindRoamPoint();
            Engine.Frame();
            Engine.Drawn.Clear();
            Engine.DrawGizmos();
            // The roam point is read from the first green sphere drawn after the tester's frame.
            var roamPoint = Engine.Drawn.First(d => d.Kind == "Sphere" && d.Color == Color.green).From;
            Console.WriteLine($"roam point {roamPoint}, {Vector3.Distance(roamPoint, agent.transform.position):F1} from the agent");

            var weave = new WeaveRequest();
            // The weave point is written into the request's own Point field, and then its State is
            // printed.
            finder.TryGetWeavePoint(weave, out weave.Point);
            Console.WriteLine($"weave point {weave.Point}: {weave.State}");
            Engine.UnloadScene();
        }

        private static void AgentNavigation()
        {
            Console.WriteLine("== Agent navigation");
            var world = DefaultWorldInitialization.Initialize("Default");
            // Lists the system groups in update order, with the "SystemGroup" suffix removed.
            Console.WriteLine($"groups: {string.Join(" > ", world.UpdateOrder.Where(t => t.Name.EndsWith("Group")).Select(t => t.Name.Replace("SystemGroup", "")))}");
            var manager = world.EntityManager;
            var walker = manager.AddWalker(new float3(0, 0, 0), new float3(6, 0, 0));
            // Both cylinders are stopped, with centres 0.4 apart, less than the sum of their radii
            // (1); the printed x range shows how far they have been pushed apart.
            var cylinders = (manager.AddAgent(new float3(0, 0, 20), ShapeType.Cylinder), manager.AddAgent(new float3(0.4f, 0, 20), ShapeType.Cylinder));
            // Circles lie in the xy plane, so these two overlap along y: 0.6 apart against a
            // radius sum of 1.
            var circles = (manager.AddAgent(new float3(0, 20, 5), ShapeType.Circle), manager.AddAgent(new float3(0, 20.6f, 5), ShapeType.Circle));
            var crossing = manager.AddWalker(new float3(-20, 0, 0), new float3(-20, 0, 10));
            manager.AddComponentData(crossing, new LinkTraversal());
            // From the start (-20,0,0), GetClosestPortalPoint gives Left, because
            // dot((-5,0,-4),(0,0,2)) = -8 and t = saturate(-8/4) = 0.
            manager.AddComponentData(crossing, new LinkTraversalSeek { End = new Portal { Left = new float3(-15, 0, 4), Right = new float3(-15, 0, 6) } });
            var held = manager.AddWalker(new float3(-30, 0, 0), new float3(-30, 0, 10));
            // Like crossing, this agent is on a link, but it has no LinkTraversalSeek, so the two
            // can be compared.
            manager.AddComponentData(held, new LinkTraversal());
            var tank = manager.AddTank(new float3(20, 0, 0), new float3(28, 0, 0));

            // 301 updates; printing runs before each update, every 60 steps, so step 0 shows the
            // start and the last line is labelled 5 s.
            for (int step = 0; step <= 300; step++)
            {
                if (step % 60 == 0)
                {
                    Console.WriteLine($"{step / 60} s: walker {manager.Position(walker)}, cylinders {manager.Position(cylinders.Item1).x:F2}..{manager.Position(cylinders.Item2).x:F2}, " +
                                      $"circles y {manager.Position(circles.Item1).y:F2}..{manager.Position(circles.Item2).y:F2}");
                    Console.WriteLine($"     crossing {manager.Position(crossing)} on link {manager.IsComponentEnabled<LinkTraversal>(crossing)}, held {manager.Position(held)}, tank {manager.Position(tank)} heading {Heading(manager, tank):F0}");
                }
                world.Update();
            }
            // Turns the entity's forward (+z) by its rotation and returns the yaw in degrees:
            // facing +z gives 0, and facing +x gives atan2(1,0) = 90.
            static float Heading(EntityManager manager, Entity entity)
            {
                var forward = math.mul(manager.GetComponentData<Unity.Transforms.LocalTransform>(entity).Rotation, new float3(0, 0, 1));
                return math.atan2(forward.x, forward.z) * 180 / (float)Math.PI;
            }
            // Shows whether the walker and the tank ended up stopped after their runs.
            Console.WriteLine($"walker stopped: {manager.GetComponentData<AgentBody>(walker).IsStopped}, tank stopped: {manager.GetComponentData<AgentBody>(tank).IsStopped}");
        }
    }
}
