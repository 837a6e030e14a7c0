/*
 * Runs the same square-root loop twice per frame, inside two named profiler samples, so their
 * costs can be compared in the Unity Profiler.
 */
using UnityEngine;
using UnityEngine.Profiling;

namespace Enemies.Runtime
{
    public class ProfilerTest : MonoBehaviour
    {
        private void Update()
        {
            // Each BeginSample must be matched by an EndSample in the same frame.
            Profiler.BeginSample("HeavyCalculation first");
            HeavyCalculation();
            Profiler.EndSample();
            Profiler.BeginSample("HeavyCalculation second");
            HeavyCalculation();
            Profiler.EndSample();
        }

        private void HeavyCalculation()
        {
            for (int i = 0; i < 10000; i++)
            {
                // The result is discarded; only the time spent counts.
                Mathf.Sqrt(i);
            }
        }
    }
}
