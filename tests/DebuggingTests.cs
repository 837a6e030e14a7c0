/*
 * Drives the debugging helpers through the test engine and checks what they leave behind. Each
 * test adds the component under test to a GameObject and advances time with Engine.Frame, then
 * reads the result from Time.timeScale, captured console output, a text component or Engine.Drawn,
 * the list of recorded drawings. The drawing tests read strokes by index, so they depend on the
 * order each helper draws in, and they clear Engine.Drawn between calls so each check sees only
 * the latest call.
 */
using System;
using System.IO;
using System.Linq;
using General.Debugging;
using TMPro;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class DebuggingTests : SceneTest
    {
        /// <summary>
        /// Keeps only the drawings of one kind, such as "Line", "Ray" or "Label", in the order they
        /// were drawn.
        /// </summary>
        private static Drawing[] Drawn(string kind) => Engine.Drawn.Where(d => d.Kind == kind).ToArray();

        [Fact]
        public void ChangeTimeScale_SetsTheScaleWhileActiveAndRestoresItAfter()
        {
            var change = new GameObject("Slow").AddComponent<ChangeTimeScale>();
            // The private _isActive flag is set by name, and the scale follows on the next frame:
            // 0.5 while active, 1 again once inactive.
            Engine.Set(change, "_isActive", true);
            Engine.Frame();
            Assert.Equal(0.5f, Time.timeScale);

            Engine.Set(change, "_isActive", false);
            Engine.Frame();
            Assert.Equal(1f, Time.timeScale);
        }

        [Fact]
        public void MyDebug_ForwardsEachCallToTheEngineLog()
        {
            var output = new StringWriter();
            var console = Console.Out;
            // Console.Out is swapped for a StringWriter to catch what the log writes, and it is
            // put back before any assertion runs.
            Console.SetOut(output);
            var context = new GameObject("Context");
            MyDebug.Log("one");
            MyDebug.Log("two", context);
            MyDebug.LogWarning("three");
            MyDebug.LogWarning("four", context);
            Console.SetOut(console);

            // There is one line per call: a context adds its name in parentheses, warnings get a
            // "Warning: " prefix, and the empty entry after the final newline is dropped.
            Assert.Equal(new[] { "one", "two (Context)", "Warning: three", "Warning: four (Context)" },
                output.ToString().Split(Environment.NewLine, StringSplitOptions.RemoveEmptyEntries));
        }

        [Fact]
        public void DrawChevronArrow_DrawsTwoStrokesBackFromTheEnd_AlsoVertically()
        {
            Draw.DrawChevronArrow(Vector3.zero, new Vector3(0, 0, 2), Color.red, Draw.DrawMode.Gizmos, 1, 0.2f, 0.5f);
            var strokes = Drawn("Line");
            Assert.Equal(2, strokes.Length);
            // The first stroke runs from (−0.2, 0, 1.5) to the tip (0, 0, 2) and the second ends
            // at (0.2, 0, 1.5), which is 0.5 back from the end and 0.2 to each side.
            Assert.Equal(new Vector3(-0.2f, 0, 1.5f), strokes[0].From);
            Assert.Equal(new Vector3(0, 0, 2), strokes[0].To);
            Assert.Equal(new Vector3(0.2f, 0, 1.5f), strokes[1].To);

            Engine.Drawn.Clear();
            Draw.DrawChevronArrow(Vector3.up, Vector3.zero, Color.red, Draw.DrawMode.GizmosDrawRay, 1, 0.3f, 0.3f);
            var rays = Drawn("Ray");
            Assert.Equal(2, rays.Length);
            // On a vertical line each ray must still be 0.3·√2 ≈ 0.424 long; had the sideways
            // offset collapsed, it would be only 0.3.
            Assert.All(rays, r => Assert.Equal(0.3f * Mathf.Sqrt(2), Vector3.Distance(r.From, r.To), 4));

            Engine.Drawn.Clear();
            Draw.DrawChevronArrowStart(Vector3.zero, Vector3.up, Color.red, Draw.DrawMode.Gizmos);
            Assert.Equal(4, Drawn("Line").Count(l => Vector3.Distance(l.From, l.To) > 0.1f));
        }

        [Fact]
        public void ArrowedLines_HalveOnlyUntilShorterThanTheCallersLength()
        {
            Draw.DrawArrowedLine(Vector3.zero, new Vector3(4, 0, 0), Color.red, Draw.DrawMode.Gizmos, 1, 0.1f, 20, 3);
            // Strokes are counted two per arrow: three arrows along the 4-unit line here, and two
            // with the chevron variant's arguments.
            Assert.Equal(2 * 3, Drawn("Line").Length);

            Engine.Drawn.Clear();
            Draw.DrawChevronArrowedLine(Vector3.zero, new Vector3(4, 0, 0), Color.red, Draw.DrawMode.Gizmos, 1, 0.2f, 0.15f, 3);
            Assert.Equal(2 * 2, Drawn("Line").Length);
        }

        [Fact]
        public void Capsules_AreOutlinedAndFilledAlongTheirAxis()
        {
            Draw.DrawWireCapsule(new Vector3(0, 1, 0), Quaternion.identity, 0.5f, 2, Color.green);
            // Radius 0.5 and height 2 about y = 1 put the end spheres at 1 ± (2/2 − 0.5), so at
            // 0.5 and 1.5, joined by side lines such as the one at x = 0.5.
            Assert.Equal(new[] { new Vector3(0, 0.5f, 0), new Vector3(0, 1.5f, 0) }, Drawn("WireSphere").Select(s => s.From));
            Assert.Contains(Drawn("Line"), l => l.From == new Vector3(0.5f, 0.5f, 0) && l.To == new Vector3(0.5f, 1.5f, 0));
            Assert.All(Engine.Drawn, d => Assert.Equal(Color.green, d.Color));

            Engine.Drawn.Clear();
            Draw.DrawSolidCapsule(Vector3.zero, Quaternion.AngleAxis(90, Vector3.forward), 0.5f, 3, Color.red);
            var spheres = Drawn("Sphere");
            // Rotating 90° about z turns the capsule's up axis into −x. With a half segment of 3/2
            // − 0.5 = 1, the first sphere lies at (1, 0, 0) and the last at (−1, 0, 0).
            Assert.True(spheres.First().From == new Vector3(1, 0, 0));
            Assert.True(spheres.Last().From == new Vector3(-1, 0, 0));
        }

        [Fact]
        public void TrailGizmo_LabelsItsSpeedMarkersOnAlternateSides()
        {
            var mover = new GameObject("Mover");
            mover.AddComponent<TrailGizmo>();
            // Each frame moves 0.1 in 0.02 s, a speed of 5, which the labels show as "5.0".
            for (int frame = 1; frame <= 12; frame++)
            {
                mover.transform.position = new Vector3(frame * 0.1f, 0, 0);
                Engine.Frame(1, 0.02f);
            }
            Engine.DrawGizmos();

            var labels = Drawn("Label");
            Assert.Equal(2, labels.Length);
            Assert.All(labels, l => Assert.Equal("5.0", l.Text));
            // Markers at x 0.6 and 1.1, labelled to the right and then to the left.
            Assert.Equal(0.6f + 1, labels[0].From.x, 3);
            Assert.Equal(1.1f - 1, labels[1].From.x, 3);
        }

        [Fact]
        public void FrameTrailGizmo_DrawsTheNewestPositionsAsAPath()
        {
            var mover = new GameObject("Mover");
            Engine.Set(mover.AddComponent<FrameTrailGizmo>(), "_maxLength", 3);
            for (int frame = 1; frame <= 5; frame++)
            {
                mover.transform.position = new Vector3(frame, 0, 0);
                Engine.Frame();
            }
            Engine.DrawGizmos();

            Assert.Equal(new[] { 3f, 4f }, Drawn("Line").Select(l => l.From.x));
            Assert.Equal(5f, Drawn("Line").Last().To.x);
        }

        [Fact]
        public void FpsDisplay_ShowsTheFrameRateOnceASecond()
        {
            var display = new GameObject("Fps");
            var text = display.AddComponent<TextMeshProUGUI>();
            display.AddComponent<FpsDisplay>().textFps = text;
            Engine.Frame(20, 0.02f);
            // 1/0.02 s is 50 frames per second and 1/0.04 s is 25. The text stays null until the
            // first update and keeps its old value between updates.
            Assert.Null(text.text);
            Engine.Frame(10, 0.02f);
            Assert.Equal("50", text.text);
            Engine.Frame(20, 0.04f);
            Assert.Equal("50", text.text);
            Engine.Frame(5, 0.04f);
            Assert.Equal("25", text.text);
        }
    }
}
