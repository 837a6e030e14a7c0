using Unity.Entities;
using UnityEngine.Scripting;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Agent steering action system. Calculate destinations required for steering.
    /// </summary>
    [UpdateInGroup(typeof(AgentSystemGroup))]
    [UpdateAfter(typeof(AgentSpatialSystemGroup))]
    public class AgentActionSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Preserve keeps this constructor from being stripped, since the world creates groups by
        /// reflection. This stage runs after spatial queries.
        /// </summary>
        [Preserve]
        public AgentActionSystemGroup()
        {
        }
    }
}
