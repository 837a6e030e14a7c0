/*
 * Holds systems run inside AgentSystemGroup after the seeking group; the force group is ordered
 * after this one.
 */
using Unity.Entities;
using UnityEngine.Scripting;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Agent seeking action system.
    /// </summary>
    [UpdateInGroup(typeof(AgentSystemGroup))]
    [UpdateAfter(typeof(AgentSeekingSystemGroup))]
    public class AgentPathingSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Preserve keeps this constructor through code stripping for reflective creation.
        /// </summary>
        [Preserve]
        public AgentPathingSystemGroup()
        {
        }
    }
}
