#nullable enable
using UnityEngine;

namespace Enemies.NavigationSimpleFly
{
    /// <summary>
    /// Wait steps the physics by step, so that queries see colliders just created or moved in the
    /// editor, where physics does not run by itself.
    /// </summary>
    public static class EditorPhysics
    {
        public static void Wait(float step = 0.5f)
        {
            Physics.Simulate(step);
        }
    }
}
