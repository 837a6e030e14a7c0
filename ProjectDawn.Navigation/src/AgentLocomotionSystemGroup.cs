/*
 * Holds systems run inside AgentSystemGroup after the force group; the displacement group is
 * ordered after this one.
 */
using Unity.Entities;
using UnityEngine.Scripting;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Steering system.
    /// </summary>
    [UpdateInGroup(typeof(AgentSystemGroup))]
    [UpdateAfter(typeof(AgentForceSystemGroup))]
    public class AgentLocomotionSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Preserve keeps this constructor through code stripping for reflective creation.
        /// </summary>
        [Preserve]
        public AgentLocomotionSystemGroup()
        {
        }
    }
}
