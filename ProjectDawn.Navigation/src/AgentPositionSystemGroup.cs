/*
 * Deprecated group nested inside AgentDisplacementSystemGroup, so its systems update during
 * displacement; the false flag makes use a warning, not an error.
 */
using System;
using Unity.Entities;
using UnityEngine.Scripting;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Agent positioning system group.
    /// </summary>
    [UpdateInGroup(typeof(AgentDisplacementSystemGroup))]
    [Obsolete("AgentPositionSystemGroup is deprecated, please use AgentDisplacementSystemGroup!", false)]
    public class AgentPositionSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Preserve keeps this constructor through code stripping.
        /// </summary>
        [Preserve]
        public AgentPositionSystemGroup()
        {
        }
    }
}
