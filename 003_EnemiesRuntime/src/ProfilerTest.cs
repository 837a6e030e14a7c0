using UnityEngine;
using UnityEngine.Profiling;

namespace Enemies.Runtime
{
    /// <summary>
    /// Burns CPU every frame with two identical loops so they show up as separate samples in the
    /// profiler.
    /// </summary>
    public class ProfilerTest : MonoBehaviour
    {
        private void Update()
        {
            HeavyCalculation();
            HeavyCalculation();
        }

        private void HeavyCalculation()
        {
            for (int i = 0; i < 10000; i++)
            {
                Mathf.Sqrt(i);
            }
        }
    }
}
