/*
 * Holds the systems that run inside AgentSystemGroup once the locomotion group has finished.
 */
using Unity.Entities;
using UnityEngine.Scripting;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Agent positioning system group.
    /// </summary>
    [UpdateInGroup(typeof(AgentSystemGroup))]
    [UpdateAfter(typeof(AgentLocomotionSystemGroup))]
    public class AgentDisplacementSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Preserve keeps this constructor from being stripped, since the world creates groups by
        /// reflection.
        /// </summary>
        [Preserve]
        public AgentDisplacementSystemGroup()
        {
        }
    }
}
