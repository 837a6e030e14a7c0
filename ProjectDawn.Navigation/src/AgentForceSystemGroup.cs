using Unity.Entities;
using UnityEngine.Scripting;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// The agent reciprocal and repusle force system.
    /// </summary>
    [UpdateInGroup(typeof(AgentSystemGroup))]
    [UpdateAfter(typeof(AgentPathingSystemGroup))]
    public class AgentForceSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Forces run after pathing, so avoidance works on the path-derived direction. Preserve
        /// keeps the constructor from being stripped.
        /// </summary>
        [Preserve]
        public AgentForceSystemGroup()
        {
        }
    }
}
