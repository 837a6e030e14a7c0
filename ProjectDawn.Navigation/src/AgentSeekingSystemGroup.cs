/*
 * Holds systems run inside AgentSystemGroup after the action group; the pathing group is ordered
 * after this one.
 */
using Unity.Entities;
using UnityEngine.Scripting;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Seeking system.
    /// </summary>
    [UpdateInGroup(typeof(AgentSystemGroup))]
    [UpdateAfter(typeof(AgentActionSystemGroup))]
    public class AgentSeekingSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Preserve keeps this constructor through code stripping.
        /// </summary>
        [Preserve]
        public AgentSeekingSystemGroup()
        {
        }
    }
}
