using System;
using System.Collections.Generic;
using System.Linq;
using Doors.Runtime;
using Enemies.EnemyAi;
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
        public float Power { get; set; }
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
        }

        private static void Debugging()
        {
            Console.WriteLine("== Debugging tools");
            var mover = new GameObject("Mover");
            var trail = mover.AddComponent<TrailGizmo>();
            Engine.Set(trail, "_gradient", new Gradient { colorKeys = new[] { new GradientColorKey(Color.green, 0), new GradientColorKey(Color.red, 1) } });
            Engine.Set(mover.AddComponent<FrameTrailGizmo>(), "_maxLength", 20);
            var fps = new GameObject("Fps");
            fps.AddComponent<FpsDisplay>().textFps = fps.AddComponent<TextMeshProUGUI>();
            Engine.Set(new GameObject("SlowMotion").AddComponent<ChangeTimeScale>(), "_isActive", true);

            for (int frame = 0; frame < 100; frame++)
            {
                mover.transform.position = new Vector3(frame * 0.05f, 0, 0);
                Engine.Frame(1, 1f / 60);
            }
            Console.WriteLine($"time scale {Time.timeScale}, fps shown {fps.GetComponent<TMP_Text>().text}");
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
            slider.transform.parent = bar.transform;
            bar.AddComponent<UiPowerLevelSlider>();

            var grunt = new EnemyStats { Power = 250 };
            var boss = new EnemyStats { Power = 1200.25f };
            foreach (var stats in new[] { grunt, grunt, boss })
            {
                PowerLevelManager.Instance.Register(stats);
                Engine.Frame();
                Console.WriteLine($"registered {stats.Power}: text {label.text}, slider {slider.value}/{slider.maxValue}");
            }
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
                Console.WriteLine($"{step}: open {string.Join(",", graph.Areas.Where(a => a.IsOpen).Select(a => a.Id))}");
            Show("five areas");
            graph.Connect(1, 2);
            Show("1-2 linked");
            graph.Connect(0, 1);
            Show("0-1 linked");
            graph.Connect(new List<int> { 2, 3 });
            Show("2-3 linked");
        }
    }
}
