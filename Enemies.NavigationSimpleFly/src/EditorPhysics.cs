#nullable enable
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
    /// <summary>
    /// Wait steps the physics by step, so that queries see colliders just created or moved in the
    /// editor, where physics does not run by itself. Simulate steps only in Script mode, so the
    /// mode is switched for the step and put back.
    /// </summary>
    public static class EditorPhysics
    {
        public static void Wait(float step = 0.5f)
        {
            var mode = Physics.simulationMode;
            Physics.simulationMode = SimulationMode.Script;
            Physics.Simulate(step);
            Physics.simulationMode = mode;
        }
    }
}
