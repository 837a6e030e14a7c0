/*
 * Deprecated group nested inside AgentLocomotionSystemGroup, so its systems update during
 * locomotion; the false flag makes use a warning, not an error.
 */
using System;
using Unity.Entities;
using UnityEngine.Scripting;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Agent transform system group.
    /// </summary>
    [UpdateInGroup(typeof(AgentLocomotionSystemGroup))]
    [Obsolete("AgentTransformSystemGroup is deprecated, please use AgentLocomotionSystemGroup!", false)]
    public class AgentTransformSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// Preserve keeps this constructor through code stripping for reflective creation.
        /// </summary>
        [Preserve]
        public AgentTransformSystemGroup()
        {
        }
    }
}
