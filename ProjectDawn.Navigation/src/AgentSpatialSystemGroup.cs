/*
 * Runs inside AgentSystemGroup with no ordering of its own; the action group orders itself after
 * this one.
 */
using Unity.Entities;
using UnityEngine.Scripting;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Agent spatial query system.
    /// </summary>
    [UpdateInGroup(typeof(AgentSystemGroup))]
    public class AgentSpatialSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Preserve keeps this constructor through code stripping.
        /// </summary>
        [Preserve]
        public AgentSpatialSystemGroup()
        {
        }
    }
}
