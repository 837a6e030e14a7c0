using System;
using Unity.Entities;
using UnityEngine.Scripting;

namespace ProjectDawn.Navigation
{
    /// <summary>
    /// Steering system. Calculate local steering in order to move agent away from obstacles.
    /// </summary>
    [UpdateInGroup(typeof(AgentSeekingSystemGroup))]
    [Obsolete("AgentSteeringSystemGroup is deprecated, please use AgentSeekingSystemGroup!", false)]
    public class AgentSteeringSystemGroup : ComponentSystemGroup
    {
        /// <summary>
        /// This deprecated alias sits inside the seeking stage, so older systems keep their place.
        /// Obsolete with false only warns and does not fail builds.
        /// </summary>
        [Preserve]
        public AgentSteeringSystemGroup()
        {
        }
    }
}
